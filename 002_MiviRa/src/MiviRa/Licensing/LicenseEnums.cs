/// <summary>
/// Value sets for licence checks, activation, sessions, features, editions, error codes and related
/// settings. ActivationState, SessionMode, EntryPolicyKind and ActivationResult give some values
/// more than one name. Aliased members are equal at run time, a switch may list only one of them
/// per value, and Enum.ToString may return any of the names for such a value. None of the enums
/// carries the Flags attribute.
/// </summary>
public enum LicenseCheckResult
{
	Unknown = 0,
	Valid = 1,
	Expired = 2,
	Invalid = 3,
}

public enum ActivationState
{
	Pending = 0,
	Active = 1,
	Revoked = 2,
	/// <summary>
	/// Healthy, Informational and Activated all equal Pending (0), Warning and GracePeriod equal
	/// Active (1), and Dead and Critical equal Revoked (2). A test for Healthy therefore also
	/// passes for a Pending state.
	/// </summary>
	Healthy = Pending,
	Informational = Pending,
	Activated = Pending,
	Warning = Active,
	GracePeriod = Active,
	Dead = Revoked,
	Critical = Revoked,
}

public enum SessionMode
{
	Offline = 0,
	Online = 1,
	Hybrid = 2,
	Stopped = Offline,
	Running = Online,
	/// <summary>
	/// Unknown is the same value as Hybrid (2), not a separate value.
	/// </summary>
	Unknown = Hybrid,
}

public enum LicenseFeature
{
	FeatureFreeLicense = 0,
	FeatureBuyLicense = 1,
	Basic = 2,
	Standard = 3,
	Professional = 4,
	Enterprise = 5,
	Premium = 6,
	Cloud = 7,
	Edu = 8,
	Government = 9,
	Partner = 10,
	Internal = 11,
	Evaluation = 12,
}

public enum FeatureLimitType
{
	None = 0,
	Count = 1,
	Duration = 2,
}

public enum FeatureState
{
	Disabled = 0,
	Enabled = 1,
}

public enum ProductEdition
{
	Edition1 = 1,
	Edition2 = 2,
	Edition3 = 3,
	Edition5 = 5,
	Edition12 = 12,
	Edition15 = 15,
	Edition31 = 31,
	/// <summary>
	/// Professional and Enterprise here are 100 and 101, but LicenseFeature's Professional and
	/// Enterprise are 4 and 5. Casting between the two enums by number therefore does not keep the
	/// name.
	/// </summary>
	Professional = 100,
	Enterprise = 101,
	Unlimited = 102,
}

public enum LicenseErrorCode
{
	NoError = 0,
	/// <summary>
	/// -32768 is short.MinValue, the next two members follow it, and the largest member is 99, so
	/// every value of this enum fits in a short.
	/// </summary>
	MinValue = -32768,
	NearMinValue = -32767,
	NearMinValuePlus = -32766,
	Error1 = 1,
	Error2 = 2,
	Error3 = 3,
	Error4 = 4,
	Error6 = 6,
	Error7 = 7,
	Error10 = 10,
	Error11 = 11,
	Error14 = 14,
	Error15 = 15,
	Error16 = 16,
	Error20 = 20,
	Error99 = 99,
}

public enum LicenseFlag
{
	Flag0 = 0,
	Flag1 = 1,
	Flag2 = 2,
	Flag3 = 3,
	Flag4 = 4,
	Flag5 = 5,
	Flag6 = 6,
	Flag7 = 7,
	Flag8 = 8,
	Flag9 = 9,
	Flag10 = 10,
	Flag11 = 11,
	Flag12 = 12,
	Flag13 = 13,
	Flag31 = 31,
}

public enum LicenseBits
{
	/// <summary>
	/// Each value is a power of two, but without the Flags attribute a combination such as Bit1 |
	/// Bit4 (5) has no named member, and ToString prints it as 5.
	/// </summary>
	Bit1 = 1,
	Bit4 = 4,
	Bit8 = 8,
	Bit16 = 16,
	Bit64 = 64,
	Bit128 = 128,
	Bit256 = 256,
	Bit512 = 512,
}

public enum LicenseRole
{
	None = 0,
	User = 1,
	Administrator = 2,
}

public enum LicenseEventCode
{
	Created = 0,
	Updated = 1,
	Deleted = 2,
	Activated = 3,
	Deactivated = 4,
	Renewed = 5,
	Expired = 6,
	Suspended = 7,
	Resumed = 8,
	Transferred = 9,
	Upgraded = 10,
	Downgraded = 11,
}

public enum LicenseVisibility
{
	Visible = 0,
	IsDisabled = 1,
}

public enum LicenseLevel
{
	Level0 = 0,
	Level1 = 1,
	Level2 = 2,
	Level3 = 3,
}

public enum UnitType
{
	Standalone = 0,
	Networked = 1,
}

public enum ResourceMode
{
	ModeNone = 0,
	ModeRead = 1,
	ModeWrite = 2,
}

public enum RuleCode
{
	Rule0 = 0,
	Rule1 = 1,
	Rule2 = 2,
	Rule3 = 3,
	Rule4 = 4,
	Rule5 = 5,
	Rule6 = 6,
	Rule7 = 7,
	Rule8 = 8,
}

public enum EntryPolicyKind
{
	PolicyNone = 0,
	PolicyLimited = 1,
	PolicyFull = 2,
	/// <summary>
	/// Exclusive is another name for PolicyLimited (1).
	/// </summary>
	Exclusive = PolicyLimited,
}

public enum ProductCode
{
	Code1 = 1,
	Code2 = 2,
}

public enum ProductCodeExtra
{
	Code1Extra = 1,
}

/// <summary>
/// Result of the activation wizard: the wizard's result file gives Failed (2) or Success (3);
/// the main view model reads the same values as Abort, Delay and KeyActivated.
/// </summary>
public enum ActivationResult
{
	/// <summary>
	/// No member has the value 1, so a cast from 1 gives a value that has no name.
	/// </summary>
	None = 0,
	Abort = None,
	Failed = 2,
	Delay = Failed,
	Success = 3,
	KeyActivated = Success,
}
