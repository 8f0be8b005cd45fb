using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

public interface IServerContext : IDisposable
{
	PellaRix.ILicenseLegacyServerConfigurationEffective ServerConfiguration { get; }
	ILicenseLock LicenseManager { get; }
	ILicenseBlobStore LicenseRepository { get; }
	IEntryResource LicenseCatalog { get; }
	
	void Attach(ILicenseServerResolver server, IEntryResource catalog);
	void Detach();
	void Synchronize();
	void Flush();
}

public interface ILicenseServerSettingsStore
{
	PellaRix.ILicenseLegacyServerSettings CreateSettings();
	PellaRix.ILicenseLegacyServerSettings LoadSettings();
	void SaveSettings(PellaRix.ILicenseLegacyServerSettings settings);
	void DeleteSettings();
}

public interface ILicenseBlobStore
{
	ILicenseRegistry BlobTable { get; }
	
	byte[] GetBlob();
	void SetBlob(byte[] blob);
	IEnumerable<(string, byte[])> EnumerateBlobs();
	void PutNamedBlob(string name, byte[] blob);
	void ClearBlobs();
}

public interface ILicenseRegistry
{
	void WriteTree(string path, IEnumerable<(string, Func<IEnumerable<(string, string, string)>>)> entries);
	IEnumerable<string> GetKeyNames(string path, string key);
	IEnumerable<(string, string)> GetValuePairs(string path);
	IEnumerable<(string, string)> GetNamedPairs(string path, string key);
	IEnumerable<(string, string, string)> GetTripleEntries(string path);
	void SetValue(string path, string key, string name, string value);
	string GetValue(string path, string key, string name, Func<string> defaultValue);
	void DeleteValue(string path, string key, string name);
	void DeleteKey(string path, string key);
	void DeleteTree(string path);
	void SaveSnapshot(ISnapshot snapshot);
	void PurgeSnapshotsBefore(DateTime date);
}

public interface IProviderRegistry
{
	ILicenseRegistry RegistryStore { get; }
	
	string ReadRegistry(string key);
	void WriteRegistry(string key, string value);
	void DeleteRegistry(string key);
}

public interface ILicenseServer : IDisposable
{
	PellaRix.ILicenseServerConfiguration ServerConfig { get; }
	ILicenseLock ServerLicenseManager { get; }
	ILicenseIndex ServerStore { get; }
	ILicenseStorage ServerStorage { get; }
	IServerCache ServerSettings { get; }
	ILicenseProviderFactory ServerTransport { get; }
	IEnumerable<ILicenseProvider> ServerProviders { get; }
	
	void StartServer();
	void StopServer();
	LicenseBundle2 CreateLicenseSession(bool includeProviders, bool includeUnits, bool includeEntries, bool includeDisabled);
	ItemList CreateProviderEntry(string providerId, bool includeUnits, bool includeEntries, bool includeDisabled);
	LicenseDetails CreateUnitEntry(string unitId, bool includeEntries, bool includeDisabled);
	CacheItem CreateResourceEntry(string resourceName, string entryKey, bool includeDisabled);
	IEnumerable<ItemList> EnumerateProviderEntries(bool includeUnits, bool includeEntries, bool includeDisabled);
	IEnumerable<LicenseDetails> EnumerateUnitEntries(bool includeEntries, bool includeDisabled);
	IEnumerable<CacheItem> EnumerateResourceEntries(string resourceName, int index, bool includeDisabled);
	bool IsScopeAllowed(VersionInfo scope);
	LicenseEnvelope GetEntry(LicenseRecord2 record);
	LicenseEnvelope GetEntryByKey(LicenseResource2 resource);
	int GetEntryCount(LicenseEntry entry);
	void RenameEntry(string oldName, string newName);
	void AttachLicense(LicenseReference license);
	void AttachProduct(LicenseAssignment assignment);
	bool IsFeatureAllowed(LicenseResource resource);
	void TryGetLimit(LicenseRecord3 record, out int limit);
	void Refresh();
	bool SetReadOnly(bool readOnly);
	void Restore();
	void Compact();
	void Verify();
	void Rebuild();
}

public interface ILicenseServerResolver : ILicenseServer, IDisposable
{
	LicenseBundle ResolveEntry(LicenseRecord2 record);
	LicenseBundle ResolveEntryByKey(LicenseResource2 resource);
	LicenseCategoryInfo ResolveCount(LicenseEntry entry);
	LicenseEventCode ResolveNamed(string resourceName, string entryKey);
	LicenseEventCode ResolveLicense(LicenseReference license);
	LicenseEventCode ResolveProduct(LicenseAssignment assignment);
	LicenseSettings ResolveFeature(LicenseResource resource);
	SessionState ResolveLimit(LicenseRecord3 record);
}

public interface ILicenseServerConfigStore
{
	PellaRix.ILicenseServerSettings CreateConfig();
	PellaRix.ILicenseServerSettings LoadSettings();
	void SaveSettings(PellaRix.ILicenseServerSettings settings);
	void DeleteSettings();
}

public interface IServerCache
{
	ILicenseRegistry ServerCacheRegistry { get; }
}

public interface ILicenseTag
{
	string TagName { get; }
	string TagValue { get; }
	string TagGroup { get; }
	IEnumerable<ITagRange> TagRanges { get; }
}

public interface ITagRange
{
	int? RangeStart { get; }
	int? RangeEnd { get; }
	int? RangeStep { get; }
	string RangeLabel { get; }
}

public interface ILicenseCache
{
	ILicenseRegistry CacheRegistry { get; }
	
	IEnumerable<ILicenseTag> GetTags();
	ILicenseTag FindTag(string name);
	ILicenseTag FindTag(JObject tag);
	void SaveTag(ILicenseTag tag);
	DateTime GetCachedDate(string key, Func<DateTime> defaultValue);
	void SetCachedDate(string key, DateTime date);
}

public interface ILicenseIndex
{
	int IndexCount { get; }
	IEnumerable<string> IndexKeys { get; }
	
	void AddIndex(string key, ILicenseEntry entry);
	void RemoveIndex(string key);
	bool TryGetIndex(string key, out ILicenseEntry entry);
	bool HasIndexKey(string key);
}

public interface ILicenseLock : IDisposable
{
	bool IsReadLocked { get; }
	bool IsWriteLocked { get; }
	bool IsUpgradeLocked { get; }
	
	IDisposable AcquireReadLock();
	IDisposable AcquireWriteLock();
	IDisposable AcquireUpgradeLock();
}

public interface ISnapshot
{
	DateTime SnapshotDate { get; }
	int SnapshotRevision { get; }
	string SnapshotLabel { get; }
}

public interface ILicenseFlagStore
{
	bool SetFlag(string name, bool value = true);
	bool SetFlag(int index, bool value = true);
	void ClearFlag(string name);
	void ClearFlag(int index);
}

public interface ILicenseTimer
{
	bool TimerEnabled { get; }
	TimeSpan TimerInterval { get; }
}

public interface ILicenseStorage
{
	void SaveRecord(string key, LicenseRecord record);
	bool TryLoadRecord(string key, ProductCode code, out LicenseRecord record);
	bool HasRecordSince(DateTime date);
	void PurgeBefore(DateTime date);
}
