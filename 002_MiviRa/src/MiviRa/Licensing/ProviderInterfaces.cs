/*
 * Contracts for licence hosts and the products they carry. An ILicenseHost bundles the
 * collaborators it works with: configuration, lock provider, session and lease registries, rule
 * and tailoring sources, event transport, clock and logger. It lists its products as
 * ILicenseCarrier items, and each carrier points back to its host through Host. ILicenseProvider
 * extends ILicenseCarrier with licence consumption. ServerContextBase extends it with sessions,
 * check-out, check-in and change events. ILicenseHostSource hands out hosts, and the tailoring and
 * rule sources each pair an InitializeFromFile method with a per-licence or per-product lookup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Extensions.Logging;

public interface ILicenseHost
{
	string ProviderId { get; }
	PellaRix.ILicenseProviderConfiguration Configuration { get; }
	ILockProvider Locks { get; }
	ISessionRegistry Registry { get; }
	ILeaseRegistry Reporter { get; }
	ILicenseHostAware Catalog { get; }
	ILicenseRequester RuleSource { get; }
	ILicenseEvents Transport { get; }
	ILicenseFileLoader Rules { get; }
	ILicenseTailoringProvider Tailorings { get; }
	IExpirable Clock { get; }
	ILicenseTimed Host { get; }
	ILogger Logger { get; }
	IEnumerable<ILicenseCarrier> Products { get; }
	/// <summary>
	/// IsStarting is the only settable member of the host, so code outside the host can change it.
	/// </summary>
	bool IsStarting { get; set; }
	bool IsTolerancePeriodExtended { get; }
	
	ProductGroup BuildReport(bool argFilterEnabled, bool argAllowTolerance, bool argAllowGrace);
	void LogStatus();
	void Initialize();
	void CompleteCheck(bool argForce);
	void RequestCheck();
	void Shutdown();
	/// <summary>
	/// argIncludeProducts defaults to false. Defaults are compiled into each call site, so a
	/// changed default reaches callers only after they are rebuilt.
	/// </summary>
	ILicenseGroup Describe(bool argIncludeProducts = false);
	void OnCheckStarting();
	void OnCheckCompleted();
}

public interface ILicenseGroup
{
	string Label { get; }
	IEnumerable<ILicenseStatus> Entries { get; }
}

public interface ILicenseHostSource
{
	IEnumerable<ILicenseHost> GetItems();
}

/// <summary>
/// Settings of the dongle licence providers, by provider id
/// </summary>
public interface ProviderSettingsStorage
{
	/// <summary>
	/// CreateSettingsSnapshot takes no provider id, unlike GetSettings and SaveSettings, which
	/// select settings by licenseProviderID.
	/// </summary>
	PellaRix.ILicenseProviderSettings CreateSettingsSnapshot();
	PellaRix.ILicenseProviderSettings GetSettings(string licenseProviderID);
	void SaveSettings(string licenseProviderID, PellaRix.ILicenseProviderSettings providerSettings);
	/// <summary>Deletes the stored settings of the configured provider: reads fall back to the configuration.</summary>
	void Save();
}

public interface ILicenseCarrier
{
	string ResourceName { get; }
	ILicenseHost Host { get; }
	PellaRix.LicenseResourceType ResourceKind { get; }
	LicenseInfo4 Info { get; }
	ILicenseInfo Policy { get; }
	ActivationRecord License { get; }
	Edition SessionCache { get; }
	
	/// <summary>
	/// CreateSession takes the same two flags as GetStatus but without defaults, so each caller
	/// must pass both.
	/// </summary>
	LicenseResource3 CreateSession(bool includeConsumedLicenses, bool acquireLock);
	void Activate();
	void Apply(LicenseBase3 license);
	void SetOffline(bool offline);
	void Deactivate();
	ILicenseStatus GetStatus(bool includeConsumedLicenses = false, bool acquireLock = false);
	void Reset();
	void Release();
}

public interface ILicenseProvider : ILicenseCarrier
{
	bool TryConsume(LicenseDetails details);
	/// <summary>
	/// remaining is an out parameter, so the implementation must assign it on every normal return,
	/// and callers must supply a variable or a discard.
	/// </summary>
	void ConsumeLicense(LicenseRecord record, out int remaining);
}

public interface ILicenseStatus
{
	string Name { get; }
	PellaRix.LicenseResourceType ResourceType { get; }
	LicenseInfo4 Owner { get; }
	ILicenseInfo Key { get; }
	ActivationRecord Policy { get; }
	IEnumerable<ILicenseSessionState> Features { get; }
	int[] Codes { get; }
	int[] Ids { get; }
	DateTime Expiry { get; }
}

public interface ServerContextBase : ILicenseCarrier
{
	/// <summary>
	/// GetSessions and SessionGroups reach sessions by an integer position, while Sessions keys
	/// them by string.
	/// </summary>
	IEnumerable<ILicenseSession> GetSessions(int index);
	IEnumerable<ILicenseSession>[] SessionGroups { get; }
	Dictionary<string, ILicenseSession> Sessions { get; }
	bool RequiresCheckIn { get; }
	
	/// <summary>
	/// Each event has its own delegate type, so a handler's second parameter must match it. That is
	/// ProductEventArgs for LicenseRequested, ActivationEventArgs for LicenseReturned,
	/// SessionEventArgs for LicenseChanged, ReportEventArgs for LicenseReleased and
	/// LicenseOptionsEventArgs for ServerEvent.
	/// </summary>
	event LicenseChangedHandler LicenseRequested;
	event LicenseUpdatedHandler LicenseReturned;
	event LicenseRenewedHandler LicenseChanged;
	event LicenseRevokedHandler LicenseReleased;
	event LicenseEventHandler ServerEvent;
	
	JsonModel25 GetProduct(string key, bool acquire);
	bool CanCheckOut(LicenseResource2 request);
	int GetPriority(LicenseResource2 request);
	ActivationRequest CheckOut(LicenseResource2 request);
	/// <summary>
	/// CheckOutLicense, CheckIn, UpdateTimestamp and SetProperty take the session alongside the
	/// request, while CheckOut takes only the request.
	/// </summary>
	ActivationRequest CheckOutLicense(LicenseRequest request, ILicenseSession session);
	int CheckIn(ProductRequest request, ILicenseSession session);
	void UpdateTimestamp(JsonModel24 request, ILicenseSession session);
	void SetProperty(ClientInfo request, ILicenseSession session);
	bool TryAcquire(ILicenseSession session, LicenseResource2 request);
	bool IsAllowed(LicenseResource2 request);
	bool IsOverLimit(int count);
	void ImportCounters(IEnumerable<SlotItem> records);
}

/// <summary>
/// Every delegate here has the usual event shape of an object sender followed by one argument
/// object.
/// </summary>
public delegate void LicenseChangedHandler(object sender, ProductEventArgs e);
public delegate void LicenseUpdatedHandler(object sender, ActivationEventArgs e);
public delegate void LicenseRenewedHandler(object sender, SessionEventArgs e);
public delegate void LicenseRevokedHandler(object sender, ReportEventArgs e);
public delegate void LicenseEventHandler(object sender, LicenseOptionsEventArgs e);

public interface ILicenseTailoring
{
	string LicenseID { get; }
	
	/// <summary>
	/// Each getter takes a fallback of its own return type (TimeSpan, int or bool), so the default
	/// is chosen at the call site, not inside the tailoring.
	/// </summary>
	TimeSpan GetPrinterOverUseGracePeriod(TimeSpan defaultValue);
	TimeSpan GetPrinterOverUseCompliantPeriod(TimeSpan defaultValue);
	TimeSpan GetEOutputOverUseGracePeriod(TimeSpan defaultValue);
	TimeSpan GetEOutputOverUseCompliantPeriod(TimeSpan defaultValue);
	int GetEOutputMaxConsumptionMultiplier(int defaultValue);
	bool GetClientTolerancePeriodExtended(bool defaultValue);
	TimeSpan GetInactiveUserThreshold(TimeSpan defaultValue);
	bool IsFlexibleLicenseStorageIntegrity(bool defaultValue);
}

public interface ILicenseTailoringProvider
{
	bool InitializeFromFile(string path);
	ILicenseTailoring GetLicenseTailoring(string licenseId);
}

public interface ILicenseRequester
{
	void Initialize();
	/// <summary>
	/// The five strings are told apart only by their position, so argument order at each call site
	/// is what ties a value to its meaning.
	/// </summary>
	ILicenseInfo Request(string first, string second, string third, string fourth, string fifth);
}

public interface ILicenseInfo
{
	string Setting01 { get; }
	string Setting02 { get; }
	string Setting03 { get; }
	string Setting04 { get; }
	string Setting05 { get; }
	string Setting06 { get; }
	string Setting07 { get; }
	string Setting08 { get; }
	string Setting09 { get; }
	string Setting10 { get; }
	string Setting11 { get; }
	string Setting12 { get; }
	string Setting13 { get; }
	string Setting14 { get; }
	string Setting15 { get; }
	string Setting16 { get; }
	string Setting17 { get; }
	string Setting18 { get; }
	string Setting19 { get; }
	string Setting20 { get; }
	string Setting21 { get; }
	string Setting22 { get; }
	string Setting23 { get; }
	string Setting24 { get; }
	string Setting25 { get; }
	string Setting26 { get; }
	string Setting27 { get; }
	string Setting28 { get; }
	string Setting29 { get; }
	string Setting30 { get; }
	string Setting31 { get; }
	
	void Reset();
}

public interface IProductRules
{
	/// <summary>
	/// Each member maps a value to another of the same type (TimeSpan, int or bool), so a result
	/// can be used wherever the input was.
	/// </summary>
	TimeSpan ScaleSpanA(TimeSpan value);
	TimeSpan ScaleSpanB(TimeSpan value);
	TimeSpan ScaleSpanC(TimeSpan value);
	TimeSpan ScaleSpanD(TimeSpan value);
	int ScaleIntA(int value);
	bool ScaleFlag(bool value);
	TimeSpan ScaleSpanE(TimeSpan value);
	bool ScaleFlagB(bool value);
	int ScaleIntB(int value);
}

public interface ILicenseFileLoader
{
	/// <summary>
	/// Like the tailoring provider's method of the same name, this reports its outcome as a bool.
	/// </summary>
	bool InitializeFromFile(string filePath, string section, string productName, string productVersion);
	IProductRules GetProductRules(int productId);
}

public interface ILicenseEvents
{
	bool IsConnected { get; }
	
	void Notify(string message);
	/// <summary>
	/// Passing an enum value binds to the Enum overload and boxes it, while a plain int binds to
	/// the int overload.
	/// </summary>
	bool IsEnabled(int id, Enum flag);
	bool IsEnabled(int id, int flag);
}

public interface IExpirable
{
	/// <summary>
	/// Exposed to hosts through ILicenseHost.Clock, so reads of the current time go through this
	/// contract.
	/// </summary>
	DateTime CurrentTime { get; }
}
