/*
 * Contracts for the licence server side: a legacy service, the server host and its request-facing
 * contract, settings stores, a table-and-log store, notification rules, and the registries, locks
 * and clocks they use. ConfigStore is the shared storage contract, and ConfigCommitter,
 * ILicenseHostAware, ILicenseServerStorage and IServiceConfigurationStore each expose one.
 * IServerContract extends IDisposableHost, adding request and response methods to the host's
 * check-out, check-in, search and background-thread operations. The legacy service receives its
 * IServerContract and ServerContextBase through Start, beside Resume, Pause and Shutdown.
 */
using System;
using System.Collections.Generic;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;

public interface ILegacyLicenseService : IDisposable
{
	PellaRix.ILicenseLegacyServerConfigurationEffective ServerConfiguration { get; }
	ILockProvider LockProvider { get; }
	ConfigCommitter LicenseModel { get; }
	ServerContextBase Catalog { get; }
	
	void Start(IServerContract contract, ServerContextBase context);
	void Resume();
	void Pause();
	void Shutdown();
}

/// <summary>
/// Settings of the legacy (file channel) server.
/// </summary>
public interface ILicenseSettingsStore
{
	/// <summary>
	/// All three methods use PellaRix.ILicenseLegacyServerSettings, so a created or loaded object
	/// can be passed straight back to SaveSettings.
	/// </summary>
	PellaRix.ILicenseLegacyServerSettings CreateSnapshot();
	PellaRix.ILicenseLegacyServerSettings LoadSettings();
	void SaveSettings(PellaRix.ILicenseLegacyServerSettings settings);
	/// <summary>Deletes the stored settings: reads fall back to the configuration.</summary>
	void Save();
}

/// <summary>
/// Backup hashes of the legacy licence files, kept in the server's store
/// </summary>
public interface ConfigCommitter
{
	ConfigStore Context { get; }
	
	/// <summary>
	/// ReadBytes and WriteBytes handle a single array, ReadAllEntries and WriteEntry handle one
	/// array per key, and ClearStorage takes no key.
	/// </summary>
	byte[] ReadBytes();
	void WriteBytes(byte[] hashBase16);
	IEnumerable<(string, byte[])> ReadAllEntries();
	void WriteEntry(string key, byte[] hashBase16);
	void ClearStorage();
}

/// <summary>
/// Store of the server's settings (tables of scope, name and value rows) and of its log.
/// </summary>
public interface ConfigStore
{
	/// <summary>
	/// Each table action pairs a table name with a Func that builds its initial rows of internal
	/// name, public name and position. The rows exist only once that Func is invoked.
	/// </summary>
	void Register(string componentName, IEnumerable<(string tableName, Func<IEnumerable<(string internalName, string publicName, string position)>> buildInitialValuesList)> tableActions);
	IEnumerable<string> ListNames(string type, string filterValue);
	IEnumerable<(string name, string value)> ReadPairs(string type);
	/// <summary>
	/// The two GetAll overloads return different tuple shapes. With a filterValue they yield name
	/// and value, and with only a type they yield position, key and value.
	/// </summary>
	IEnumerable<(string name, string value)> GetAll(string type, string filterValue);
	IEnumerable<(string position, string key, string value)> GetAll(string type);
	void TryAdd(string type, string attribute, string key, string value);
	/// <summary>
	/// The initial value comes as a Func, so it costs nothing unless the implementation invokes it.
	/// </summary>
	string Get(string type, string attribute, string key, Func<string> buildInitialValue);
	void SaveEntry(string type, string key, string value);
	void Delete(string type, string attribute);
	void Delete(string type);
	/// <summary>
	/// minLogLevel is Microsoft.Extensions.Logging.LogLevel, which runs from Trace (0) to Critical
	/// (5), with None (6) above them.
	/// </summary>
	IEnumerable<ITimestamped> ReadLogs(DateTime afterTimestamp, LogLevel minLogLevel);
	void WriteLogEntry(ITimestamped log);
	/// <summary>
	/// DateTime comparisons ignore Kind, so a cutoff and the stored timestamps must both be UTC or
	/// both local for an older-than test to mean the same instant.
	/// </summary>
	void RemoveOlderThan(DateTime beforeTimestamp);
}

public interface ILicenseHostAware
{
	ConfigStore RegistryStore { get; }
	
	string GetResourceState(string key);
	void SetResourceState(string key, string value);
	void Reload(string key);
}

public interface IDisposableHost : IDisposable
{
	PellaRix.ILicenseServerConfiguration Configuration { get; }
	ILockProvider Database { get; }
	ISessionRegistry ResourceIndexAccess { get; }
	ILeaseRegistry LicenseCacheAccess { get; }
	ILicenseServerStorage ArchiveAccess { get; }
	ILicenseRequester LoaderAccess { get; }
	IEnumerable<ILicenseHost> Modules { get; }
	
	void Start();
	void Stop();
	ProductCatalog GetServerInfo(bool includeLicensed, bool includeUnlicensed, bool includeExpired, bool includeHidden);
	ProductGroup FindLicenseByName(string name, bool includeUnlicensed, bool includeExpired, bool includeHidden);
	LicenseResource3 FindResourceByName(string resourceName, bool includeExpired, bool includeHidden);
	JsonModel25 FindProduct(string productName, string key, bool acquire);
	IEnumerable<ProductGroup> ListLicenses(bool includeAll, bool expired, bool hidden);
	IEnumerable<LicenseResource3> ListResources(bool enabled, bool visible);
	IEnumerable<JsonModel25> SearchResources(string name, int count, bool visible);
	bool HasResource(LicenseInfo4 request);
	ActivationRequest CheckOut(LicenseResource2 checkOutRequest);
	ActivationRequest CheckOutLicense(LicenseRequest request);
	int CheckIn(ProductRequest request);
	void ForceCheckIn(string resourceKey, string sessionKey);
	void UpdateTimestamp(JsonModel24 request);
	void SetProperty(ClientInfo info);
	bool CheckOutByType(LicenseDetails target);
	void GetCount(LicenseRecord resourceRequest, out int count);
	void StartBackgroundThread();
	bool RunProcessing(bool forceCleanup);
	void PurgeExpiredEntries();
	void StopBackgroundThread();
	void SignalBackgroundWork();
	void BeforeOperation();
}

/// <summary>
/// IDisposable already comes through IDisposableHost, so an implementer has one Dispose for both.
/// </summary>
public interface IServerContract : IDisposableHost, IDisposable
{
	ClientRequest RequestLicense(LicenseResource2 request);
	ClientRequest CheckLicense(LicenseRequest request);
	HostInfo QueryServerInfo(ProductRequest request);
	/// <summary>
	/// RegisterEntry, RemoveEntry and ReleaseLicense answer with a LicenseErrorKind, while the
	/// other contract methods return a response object.
	/// </summary>
	LicenseErrorKind RegisterEntry(string s, string jsonStr);
	LicenseErrorKind RemoveEntry(JsonModel24 entry);
	LicenseErrorKind ReleaseLicense(ClientInfo clientInfo);
	ClientSettings ListProducts(LicenseDetails request);
	ActivationInfo CountLicenses(LicenseRecord request);
}

/// <summary>
/// Settings of the web server (port, https, certificate)
/// </summary>
public interface ISettingsStorage
{
	PellaRix.ILicenseServerSettings CreateSettings();
	PellaRix.ILicenseServerSettings LoadSettings();
	void SaveSettings(PellaRix.ILicenseServerSettings settings);
	/// <summary>Deletes the stored settings: reads fall back to the configuration.</summary>
	void Save();
}

/// <summary>
/// Access to the server's store (log entries)
/// </summary>
public interface ILicenseServerStorage
{
	ConfigStore Store { get; }
}

/// <summary>
/// A notification rule as the rule store and the notification logger see it
/// </summary>
public interface LicenseInfo
{
	string Name { get; }
	string Code { get; }
	string Title { get; }
	IEnumerable<ILogCondition> Conditions { get; }
	string Path { get; }
	
	/// <summary>
	/// IsMatch takes the same four arguments as ILogCondition.Matches, so a rule can pass them
	/// unchanged to each of its Conditions.
	/// </summary>
	bool IsMatch(LogLevel eventType, int eventId, DateTime timestamp, DateTime cutoff);
	void Notify(LogLevel eventType, int eventId, string logMessage);
}

/// <summary>
/// Condition of a notification rule on the level, the event id and the time of a log entry
/// </summary>
public interface ILogCondition
{
	/// <summary>
	/// LogLevel, EventId and TimeOffset are int? and can each be null. Comparing LogLevel with a
	/// Microsoft.Extensions.Logging.LogLevel needs a cast, for example Warning is 3.
	/// </summary>
	int? LogLevel { get; }
	int? EventId { get; }
	int? TimeOffset { get; }
	string TimeUnit { get; }
	
	bool Matches(LogLevel eventType, int id, DateTime timestamp, DateTime cutoff);
}

/// <summary>
/// Notification rules of the server and the time each was last executed
/// </summary>
public interface IServiceConfigurationStore
{
	ConfigStore Host { get; }
	
	IEnumerable<LicenseInfo> LoadRules();
	LicenseInfo ParseRule(string key);
	LicenseInfo ParseRule(JObject data);
	void SaveRule(LicenseInfo action);
	/// <summary>
	/// As in ConfigStore.Get, the fallback time is a Func and is produced only when invoked.
	/// </summary>
	DateTime GetLastExecuted(string key, Func<DateTime> getDefaultValue);
	void SetLastExecuted(string key, DateTime lastExecuted);
}

public interface ISessionRegistry
{
	int Count { get; }
	IEnumerable<string> Keys { get; }
	
	void Register(string instanceId, ILicenseSession instanceData);
	void Unregister(string instanceId);
	/// <summary>
	/// Follows the Try pattern: the bool tells whether the id was found, and instanceData must be
	/// assigned on every normal return either way.
	/// </summary>
	bool TryGetSession(string instanceId, out ILicenseSession instanceData);
	bool ContainsKey(string instanceId);
}

public interface ILockProvider : IDisposable
{
	/// <summary>
	/// The three Held properties and three acquire methods mirror the read, write and
	/// upgradeable-read modes of ReaderWriterLockSlim. Each acquire returns an IDisposable, which
	/// suits a using block.
	/// </summary>
	bool IsReadLockHeld { get; }
	bool IsWriteLockHeld { get; }
	bool IsUpgradeableReadLockHeld { get; }
	
	IDisposable ReadLock();
	IDisposable WriteLock();
	IDisposable UpgradeableReadLock();
}

public interface ITimestamped
{
	DateTime Timestamp { get; }
	LogLevel Level { get; }
	int EventId { get; }
	string Message { get; }
}

public interface ILicenseChecker
{
	/// <summary>
	/// update defaults to true, so a call that passes only the key or id also passes true.
	/// </summary>
	bool IsNewDay(string key, bool update = true);
	bool IsNewDay(int id, bool update = true);
	void MarkToday(string key);
	void MarkToday(int id);
}

public interface ILicenseTimed
{
	bool IsSuspended { get; }
	TimeSpan RemainingTime { get; }
}

public interface ILeaseRegistry
{
	void Report(string key, LicenseEvent licenseEvent);
	/// <summary>
	/// The kind is a LicenseFlag, so one key can be looked up under different flags.
	/// </summary>
	bool TryGetEvent(string key, LicenseFlag kind, out LicenseEvent licenseEvent);
	bool HasExpired(DateTime cutoff);
	void PurgeExpired(DateTime cutoff);
}
