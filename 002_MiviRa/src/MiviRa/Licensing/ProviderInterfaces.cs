using System;
using System.Collections;
using System.Collections.Generic;

public interface ILicenseProvider
{
	string ProviderId { get; }
	PellaRix.ILicenseProviderConfiguration ProviderConfiguration { get; }
	ILicenseLock ProviderManager { get; }
	ILicenseIndex ProviderStore { get; }
	ILicenseStorage ProviderStorage { get; }
	IProviderRegistry ProviderSettings { get; }
	ILicenseProviderFactory ProviderTransport { get; }
	ILicenseGuard ProviderPolicy { get; }
	IProductRuleLoader ProviderRules { get; }
	ILicenseTailoringLoader ProviderLimits { get; }
	ILicenseExpiry ProviderCatalog { get; }
	ILicenseTimer ProviderTimers { get; }
	IEnumerable<ILicenseResource> ProviderUnits { get; }
	bool IsProviderEnabled { get; set; }
	bool IsProviderReadOnly { get; }
	
	ItemList CreateSession(bool includeUnits, bool includeEntries, bool includeDisabled);
	void StartProvider();
	void StopProvider();
	void SetProviderMode(bool readOnly);
	void RefreshProvider();
	void ResetProvider();
	IProviderSnapshot GetProviderSnapshot(bool includeDisabled = false);
	void FlushProvider();
	void CloseProvider();
}

public interface IProviderSnapshot
{
	string SnapshotName { get; }
	IEnumerable<IResourceSnapshot> SnapshotUnits { get; }
}

public interface IProviderCollection
{
	IEnumerable<ILicenseProvider> GetProviders();
}

public interface ILicenseProviderSettingsStore
{
	PellaRix.ILicenseProviderSettings CreateProviderSettings();
	PellaRix.ILicenseProviderSettings LoadSettings(string providerId);
	void SaveSettings(string providerId, PellaRix.ILicenseProviderSettings settings);
	void DeleteSettings();
}

public interface ILicenseResource
{
	string ResourceName { get; }
	ILicenseProvider ResourceProvider { get; }
	PellaRix.LicenseResourceType ResourceType { get; }
	VersionInfo ResourceScope { get; }
	ILicenseProviderInfo ResourceLimits { get; }
	ILicenseLimits ResourceUnitLimits { get; }
	ResourceMode ResourceView { get; }
	
	LicenseDetails CreateResourceUsage(bool includeEntries, bool includeDisabled);
	void OpenResource();
	void ApplyResourcePolicy(ResourcePolicy policy);
	void SetResourceEnabled(bool enabled);
	void CloseResource();
	IResourceSnapshot GetResourceSnapshot(bool includeEntries = false, bool includeDisabled = false);
	void ReloadResource();
	void ResetResource();
}

public interface ICountedLicenseResource : ILicenseResource
{
	bool SupportsResource(LicenseResource resource);
	void TryGetResourceCount(LicenseRecord3 record, out int count);
}

public interface IResourceSnapshot
{
	string SnapshotResourceName { get; }
	PellaRix.LicenseResourceType SnapshotResourceType { get; }
	VersionInfo SnapshotScope { get; }
	ILicenseProviderInfo SnapshotLimits { get; }
	ILicenseLimits SnapshotUnitLimits { get; }
	IEnumerable<IEntryUnit> SnapshotEntries { get; }
	int[] SnapshotValues { get; }
	int[] SnapshotFlags { get; }
	DateTime SnapshotTimestamp { get; }
}

public interface IEntryResource : ILicenseResource
{
	IEnumerable<ILicenseEntry> GetEntriesByIndex(int index);
	IEnumerable<ILicenseEntry>[] EntryGroups { get; }
	Dictionary<string, ILicenseEntry> EntryIndex { get; }
	bool IsIndexed { get; }
	
	event LicenseChangedHandler OnEventA;
	event LicenseUpdatedHandler OnEventB;
	event LicenseRenewedHandler OnEventC;
	event LicenseRevokedHandler OnEventD;
	event LicenseEventHandler OnEventE;
	
	CacheItem CreateEntry(string entryKey, bool includeDisabled);
	bool RemoveEntry(LicenseRecord2 record);
	int CountEntries(LicenseRecord2 record);
	LicenseEnvelope FindEntry(LicenseRecord2 record);
	LicenseEnvelope MatchEntryByKey(LicenseResource2 resource, ILicenseEntry entry);
	int IndexEntry(LicenseEntry entry, ILicenseEntry target);
	void BindLicense(LicenseReference license, ILicenseEntry entry);
	void BindProduct(LicenseAssignment assignment, ILicenseEntry entry);
	bool MatchEntry(ILicenseEntry entry, LicenseRecord2 record);
	bool HasEntry(LicenseRecord2 record);
	bool HasIndex(int index);
	void ImportCounters(IEnumerable<ILicenseCounters> counters);
}

public delegate void LicenseChangedHandler(object sender, ProductEventArgs e);
public delegate void LicenseUpdatedHandler(object sender, ActivationEventArgs e);
public delegate void LicenseRenewedHandler(object sender, SessionEventArgs e);
public delegate void LicenseRevokedHandler(object sender, ReportEventArgs e);
public delegate void LicenseEventHandler(object sender, LicenseOptionsEventArgs e);

public interface ILicenseTailoring
{
	string LicenseID { get; }
	
	TimeSpan GetPrinterOverUseGracePeriod(TimeSpan defaultValue);
	TimeSpan GetPrinterOverUseCompliantPeriod(TimeSpan defaultValue);
	TimeSpan GetEOutputOverUseGracePeriod(TimeSpan defaultValue);
	TimeSpan GetEOutputOverUseCompliantPeriod(TimeSpan defaultValue);
	int GetEOutputMaxConsumptionMultiplier(int defaultValue);
	bool GetClientTolerancePeriodExtended(bool defaultValue);
	TimeSpan GetInactiveUserThreshold(TimeSpan defaultValue);
	bool IsFlexibleLicenseStorageIntegrity(bool defaultValue);
}

public interface ILicenseTailoringLoader
{
	bool InitializeFromFile(string path);
	ILicenseTailoring GetLicenseTailoring(string licenseId);
}

public interface ILicenseProviderFactory
{
	void ResetFactory();
	ILicenseProviderInfo CreateProviderInfo(string name, string author, string version, string vendor, string contact);
}

public interface ILicenseProviderInfo
{
	string ProviderName { get; }
	string ProviderAuthor { get; }
	string ProviderVersion { get; }
	string ProviderVendor { get; }
	string ProviderContact { get; }
	string ProviderHomepage { get; }
	string ProviderLicenseText { get; }
	string ProviderCopyright { get; }
	string ProviderNotes { get; }
	string ProviderCategory { get; }
	string ProviderTags { get; }
	string ProviderLocale { get; }
	string ProviderRegion { get; }
	string ProviderTimezone { get; }
	string ProviderCurrency { get; }
	string ProviderPriceText { get; }
	string ProviderSupportUrl { get; }
	string ProviderSupportEmail { get; }
	string ProviderSupportPhone { get; }
	string ProviderDocUrl { get; }
	string ProviderApiUrl { get; }
	string ProviderSourceUrl { get; }
	string ProviderIssueUrl { get; }
	string ProviderChangelogUrl { get; }
	string ProviderReleaseDate { get; }
	string ProviderBuildId { get; }
	string ProviderSignature { get; }
	string ProviderHash { get; }
	string ProviderSalt { get; }
	string ProviderToken { get; }
	string ProviderSecret { get; }
	
	void ReloadProviderInfo();
}

public interface IProductRules
{
	TimeSpan GetRuleSpanA(TimeSpan defaultValue);
	TimeSpan GetRuleSpanB(TimeSpan defaultValue);
	TimeSpan GetRuleSpanC(TimeSpan defaultValue);
	TimeSpan GetRuleSpanD(TimeSpan defaultValue);
	int GetRuleLimit(int defaultValue);
	bool GetRuleFlag(bool defaultValue);
	TimeSpan GetRuleSpanE(TimeSpan defaultValue);
	bool GetRuleFlagB(bool defaultValue);
	int GetRuleIndex(int defaultValue);
}

public interface IProductRuleLoader
{
	bool InitializeFromFile(string path, string productName, string version, string edition);
	IProductRules GetProductRules(int productId);
}

public interface ILicenseGuard
{
	bool IsGuardActive { get; }
	
	void Guard(string reason);
	bool IsGuarded(int productId, Enum value);
	bool IsGuarded(int productId, int value);
}

public interface ILicenseExpiry
{
	DateTime ExpiryDate { get; }
}
