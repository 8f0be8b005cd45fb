/*
 * Declares client-side licensing contracts that carry no behaviour of their own. They cover a
 * key-to-string lookup, a manager for a Windows service and its licensing session, a licence
 * document read and written through getter and setter pairs, a licence key record whose Initialize
 * takes product, host, machine and four-part version data, and three read-only views of limits,
 * counters and details. The service manager, the document and the key record are IDisposable, so
 * whoever holds one must dispose it. Their members use enums such as SessionMode, LicenseFeature
 * and FeatureState.
 */
using System;
using System.Globalization;
using System.ServiceProcess;
using JaldeVik;

public interface IStringResolver
{
	string GetString(string key);
}

public interface ILicenseServiceManager : IDisposable
{
	/// <summary>
	/// ServiceControllerStatus is the System.ServiceProcess enum (Stopped, StartPending, Running
	/// and so on), so this reports the state of a Windows service.
	/// </summary>
	ServiceControllerStatus ServiceStatus { get; }
	/// <summary>
	/// SessionMode gives each value two names (Offline and Stopped, Online and Running, Hybrid and
	/// Unknown), so a value read here compares equal under either name.
	/// </summary>
	SessionMode SessionLicense { get; }
	/// <summary>
	/// The key is exposed as a Func rather than a string, so a caller gets a delegate and receives
	/// a string only when it invokes that delegate.
	/// </summary>
	Func<string> GetSessionKey { get; }
	bool IsSessionValid { get; }
	string SessionId { get; }
	
	void Refresh();
	/// <summary>
	/// TryStart and TryStop report their outcome as a bool.
	/// </summary>
	bool TryStart();
	bool TryStop();
	void RefreshViewStatus();
}

public interface ILicenseDocument : IDisposable
{
	void SetCustomerName(string customerName);
	bool HasExpiry();
	string GetProductName();
	void SetProductName(string productName);
	string GetLicenseKey();
	void SetLicenseKey(string licenseKey);
	void SetSeatCount(int seatCount);
	KeyType GetKeyType();
	void SetKeyType(KeyType keyType);
	string GetVendorName();
	void SetVendorName(string vendorName);
	string GetIssuer();
	void SetIssuer(string issuer);
	int GetSeatLimit();
	void SetSeatLimit(int seatLimit);
	int GetVersion();
	void SetVersion(int version);
	bool IsTrial();
	void SetTrial(bool isTrial);
	long GetExpiryTicks();
	void SetExpiryTicks(long expiryTicks);
	bool HasFeature(LicenseFeature feature);
	/// <summary>
	/// Despite the Try prefix this returns void, and the results come only through name and value,
	/// which the language requires to be assigned before a normal return. The context default of
	/// null is compiled into each call site, so callers pick up a changed default only after they
	/// are rebuilt.
	/// </summary>
	void TryGetFeatureInfo(LicenseFeature feature, out string name, out string value, string context = null);
	string GetFeatureName(LicenseFeature feature, string context = null);
	FeatureState GetFeatureState(LicenseFeature feature);
	string GetFeatureLimit(LicenseFeature feature, FeatureLimitType limitType, string context = null);
	/// <summary>
	/// nint is a native-sized integer: 32 bits in a 32-bit process and 64 bits in a 64-bit one. The
	/// windowHandle parameter of ILicenseInfo.Initialize has the same type.
	/// </summary>
	bool CheckFeatureKey(LicenseFeature feature, nint key, string context = null);
	bool IsFeatureEnabled(LicenseFeature feature, string context = null);
}

public interface ILicenseInfo : IDisposable
{
	/// <summary>
	/// The version arrives as four shorts (major, minor, build, revision), and the matching getters
	/// return int, which holds every short value unchanged.
	/// </summary>
	void Initialize(string productName, string hostName, string machineId, bool offline, int productId, short majorVersion, short minorVersion, short buildNumber, short revision, int timeout, int flags, bool secure, nint windowHandle);
	bool CheckOnline(bool force);
	bool IsLocked();
	KeyStatus GetStatus();
	string GetMachineId();
	string GetHostName();
	int GetMajorVersion();
	int GetMinorVersion();
	int GetBuildNumber();
	int GetRevision();
	int GetFlags(int index);
	int GetServerPort();
	string GetServerAddress();
	string GetProxyUrl();
	KeyType GetLicenseType();
	string GetLocale();
	bool IsRegistered();
	bool IsActivated();
	bool IsDebugBuild();
	int GetTimeout();
	int GetRetryCount();
	bool IsSecure();
	int GetSeatsUsed();
	int GetSeatsFree();
	int GetGraceDays();
	string GetSerialNumber();
	bool ValidateChecksum(uint checksum, ushort seed, bool strict);
	void SetOfflineMode(bool offline);
	void Clear();
	int GetErrorCode();
	/// <summary>
	/// A short holds -32768 to 32767. LicenseErrorCode's MinValue member sits at the bottom of that
	/// range.
	/// </summary>
	short GetShortCode();
}

public interface ILicenseLimits
{
	int MaxUsers { get; }
	int MaxDevices { get; }
	int MaxSessions { get; }
	int MaxFeatures { get; }
	int MaxRegions { get; }
	int MaxNodes { get; }
	int MaxStorageMb { get; }
	int[] LimitValues { get; }
	int MinVersion { get; }
	int MaxVersion { get; }
	string LimitName { get; }
	string LimitLabel { get; }
	KeyStatus LimitStatus { get; }
	TimeSpan LimitPeriod { get; }
	DateTime LimitStart { get; }
	bool LimitEnabled { get; }
	KeyType LimitKeyType { get; }
	string LimitNote { get; }
	int LimitPriority { get; }
	
	void Reload();
}

public interface ILicenseCounters
{
	int CounterA { get; }
	int CounterB { get; }
	string LabelA { get; }
	string LabelB { get; }
	string LabelC { get; }
}

public interface ILicenseDetails
{
	int DetailCode1 { get; }
	int DetailCode2 { get; }
	int DetailCode3 { get; }
	int DetailCode4 { get; }
	int DetailCode5 { get; }
	int DetailCode6 { get; }
	bool IsDetailFlagged { get; }
	int DetailCode7 { get; }
	int[] DetailValues { get; }
	int DetailCode8 { get; }
	int DetailCode9 { get; }
	int DetailCode10 { get; }
	bool IsDetailActive { get; }
	bool IsOnlineLicense { get; }
	KeyType DetailKeyType { get; }
	string DetailText1 { get; }
	string DetailText2 { get; }
	string DetailText3 { get; }
	string DetailText4 { get; }
	KeyStatus DetailStatus { get; }
	string DetailText5 { get; }
	TimeSpan DetailSpan { get; }
	DateTime DetailDate { get; }
	int DetailCode11 { get; }
	bool IsDetailEnabled { get; }
	bool IsDetailLocked { get; }
	int DetailCode12 { get; }
	int DetailCode13 { get; }
	int DetailCode14 { get; }
	int DetailCode15 { get; }
	int DetailCode16 { get; }
	bool IsFlagA { get; }
	bool IsFlagB { get; }
	bool IsFlagC { get; }
	bool IsFlagD { get; }
	bool IsFlagE { get; }
	bool IsFlagF { get; }
	bool IsFlagG { get; }
	bool IsFlagH { get; }
	
	/// <summary>
	/// Each of the five text methods takes the culture as an argument, so one instance can answer
	/// callers that use different cultures.
	/// </summary>
	string GetDetailTextForCulture(CultureInfo culture);
	string GetDetailLabelForCulture(CultureInfo culture);
	string GetDetailDescriptionForCulture(CultureInfo culture);
	string GetDetailTitleForCulture(CultureInfo culture);
	string GetDetailSummaryForCulture(CultureInfo culture);
}
