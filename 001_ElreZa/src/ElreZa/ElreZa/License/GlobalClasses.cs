/*
 * Shared vocabulary of the license component, declared in the global namespace. It holds enums for
 * modes, statuses, sources, check-in reasons, editions, comparison results and error codes,
 * constant classes for role names, role values and numbered timeout and default entries, and
 * abstract record shapes for activation data and legacy key records. Only two members hold logic:
 * GetStatusCode maps a LicenseErrorKind to an HTTP status number and falls back to 500, and
 * LicenseBase.ReadDuration picks the longer of a period and the client tolerance period. Several
 * enums give more than one name to a value, so those names are interchangeable in comparisons.
 */
using System;
using System.Collections.Generic;
using Microsoft.Extensions.Logging;

/// <summary>
/// Explicit values 0 to 2; an unset LicenseMode field reads as Standard.
/// </summary>
public enum LicenseMode
{
    Standard = 0,
    Single = 1,
    Shared = 2,
}

/// <summary>
/// Each constant lies inside the range given in the Entry attribute, starting at its lower bound
/// and stepping by 10.
/// </summary>
[Entry(1040000000, 1040999999)]
public static class LicenseTimeouts
{
    public const int ClientTimeoutMs = 1040000000;
    public const int ServerTimeoutMs = 1040000010;
    public const int CleanupTimeoutMs = 1040000020;
    public const int CheckTimeoutMs = 1040000030;
}

/// <summary>
/// Both constants fall within this class's Entry range, 10 and 20 above its lower bound.
/// </summary>
[Entry(1001000000, 1001999999)]
public static class LicenseDefaults
{
    public const int DefaultPortA = 1001000010;
    public const int DefaultPortB = 1001000020;
}

/// <summary>
/// No member has value 0, so a default or unset LicenseFlag equals neither Enabled nor Disabled;
/// the same holds for LicenseOption, ErrorCode2, LicenseSource, ExceptionCode and ErrorCode.
/// </summary>
public enum LicenseFlag
{
    Enabled = 1,
    Disabled = 2,
}

public enum LicenseOption
{
    Default = 1,
}

/// <summary>
/// Values run without gaps from 1 to 248 and are followed by four alias names.
/// </summary>
public enum ErrorCode2
{
    Code1 = 1,
    Code2 = 2,
    Code3 = 3,
    Code4 = 4,
    Code5 = 5,
    Code6 = 6,
    Code7 = 7,
    Code8 = 8,
    Code9 = 9,
    Code10 = 10,
    Code11 = 11,
    Code12 = 12,
    Code13 = 13,
    Code14 = 14,
    Code15 = 15,
    Code16 = 16,
    Code17 = 17,
    Code18 = 18,
    Code19 = 19,
    Code20 = 20,
    Code21 = 21,
    Code22 = 22,
    Code23 = 23,
    Code24 = 24,
    Code25 = 25,
    Code26 = 26,
    Code27 = 27,
    Code28 = 28,
    Code29 = 29,
    Code30 = 30,
    Code31 = 31,
    Code32 = 32,
    Code33 = 33,
    Code34 = 34,
    Code35 = 35,
    Code36 = 36,
    Code37 = 37,
    Code38 = 38,
    Code39 = 39,
    Code40 = 40,
    Code41 = 41,
    Code42 = 42,
    Code43 = 43,
    Code44 = 44,
    Code45 = 45,
    Code46 = 46,
    Code47 = 47,
    Code48 = 48,
    Code49 = 49,
    Code50 = 50,
    Code51 = 51,
    Code52 = 52,
    Code53 = 53,
    Code54 = 54,
    Code55 = 55,
    Code56 = 56,
    Code57 = 57,
    Code58 = 58,
    Code59 = 59,
    Code60 = 60,
    Code61 = 61,
    Code62 = 62,
    Code63 = 63,
    Code64 = 64,
    Code65 = 65,
    Code66 = 66,
    Code67 = 67,
    Code68 = 68,
    Code69 = 69,
    Code70 = 70,
    Code71 = 71,
    Code72 = 72,
    Code73 = 73,
    Code74 = 74,
    Code75 = 75,
    Code76 = 76,
    Code77 = 77,
    Code78 = 78,
    Code79 = 79,
    Code80 = 80,
    Code81 = 81,
    Code82 = 82,
    Code83 = 83,
    Code84 = 84,
    Code85 = 85,
    Code86 = 86,
    Code87 = 87,
    Code88 = 88,
    Code89 = 89,
    Code90 = 90,
    Code91 = 91,
    Code92 = 92,
    Code93 = 93,
    Code94 = 94,
    Code95 = 95,
    Code96 = 96,
    Code97 = 97,
    Code98 = 98,
    Code99 = 99,
    Code100 = 100,
    Code101 = 101,
    Code102 = 102,
    Code103 = 103,
    Code104 = 104,
    Code105 = 105,
    Code106 = 106,
    Code107 = 107,
    Code108 = 108,
    Code109 = 109,
    Code110 = 110,
    Code111 = 111,
    Code112 = 112,
    Code113 = 113,
    Code114 = 114,
    Code115 = 115,
    Code116 = 116,
    Code117 = 117,
    Code118 = 118,
    Code119 = 119,
    Code120 = 120,
    Code121 = 121,
    Code122 = 122,
    Code123 = 123,
    Code124 = 124,
    Code125 = 125,
    Code126 = 126,
    Code127 = 127,
    Code128 = 128,
    Code129 = 129,
    Code130 = 130,
    Code131 = 131,
    Code132 = 132,
    Code133 = 133,
    Code134 = 134,
    Code135 = 135,
    Code136 = 136,
    Code137 = 137,
    Code138 = 138,
    Code139 = 139,
    Code140 = 140,
    Code141 = 141,
    Code142 = 142,
    Code143 = 143,
    Code144 = 144,
    Code145 = 145,
    Code146 = 146,
    Code147 = 147,
    Code148 = 148,
    Code149 = 149,
    Code150 = 150,
    Code151 = 151,
    Code152 = 152,
    Code153 = 153,
    Code154 = 154,
    Code155 = 155,
    Code156 = 156,
    Code157 = 157,
    Code158 = 158,
    Code159 = 159,
    Code160 = 160,
    Code161 = 161,
    Code162 = 162,
    Code163 = 163,
    Code164 = 164,
    Code165 = 165,
    Code166 = 166,
    Code167 = 167,
    Code168 = 168,
    Code169 = 169,
    Code170 = 170,
    Code171 = 171,
    Code172 = 172,
    Code173 = 173,
    Code174 = 174,
    Code175 = 175,
    Code176 = 176,
    Code177 = 177,
    Code178 = 178,
    Code179 = 179,
    Code180 = 180,
    Code181 = 181,
    Code182 = 182,
    Code183 = 183,
    Code184 = 184,
    Code185 = 185,
    Code186 = 186,
    Code187 = 187,
    Code188 = 188,
    Code189 = 189,
    Code190 = 190,
    Code191 = 191,
    Code192 = 192,
    Code193 = 193,
    Code194 = 194,
    Code195 = 195,
    Code196 = 196,
    Code197 = 197,
    Code198 = 198,
    Code199 = 199,
    Code200 = 200,
    Code201 = 201,
    Code202 = 202,
    Code203 = 203,
    Code204 = 204,
    Code205 = 205,
    Code206 = 206,
    Code207 = 207,
    Code208 = 208,
    Code209 = 209,
    Code210 = 210,
    Code211 = 211,
    Code212 = 212,
    Code213 = 213,
    Code214 = 214,
    Code215 = 215,
    Code216 = 216,
    Code217 = 217,
    Code218 = 218,
    Code219 = 219,
    Code220 = 220,
    Code221 = 221,
    Code222 = 222,
    Code223 = 223,
    Code224 = 224,
    Code225 = 225,
    Code226 = 226,
    Code227 = 227,
    Code228 = 228,
    Code229 = 229,
    Code230 = 230,
    Code231 = 231,
    Code232 = 232,
    Code233 = 233,
    Code234 = 234,
    Code235 = 235,
    Code236 = 236,
    Code237 = 237,
    Code238 = 238,
    Code239 = 239,
    Code240 = 240,
    Code241 = 241,
    Code242 = 242,
    Code243 = 243,
    Code244 = 244,
    Code245 = 245,
    Code246 = 246,
    Code247 = 247,
    Code248 = 248,
    /// <summary>
    /// These four are aliases for the values 1 to 4, so RemoteAccess == Code1 is true and a switch
    /// cannot hold cases for both; Enum.ToString on such a value may return either name.
    /// </summary>
    RemoteAccess = Code1,
    NetworkAccess = Code2,
    Verification = Code3,
    Revocation = Code4,
}

/// <summary>
/// A mutable value type, so copying it copies both fields; an unassigned range has Minimum and
/// Limit both 0.
/// </summary>
internal struct LicenseRange
{
    public int Minimum;
    public int Limit;
}

public static class UserGroupName
{
    public const string UserGroup = "usergroup";
}

public static class LicenseRoleNames
{
    public const string LicenseUser = "LicenseUser";
    public const string LicenseAdmin = "LicenseAdmin";
    /// <summary>
    /// The constant is named InfoUser but its string is "Infouser" with a lower-case u, so ordinal
    /// comparisons must match that exact spelling.
    /// </summary>
    public const string InfoUser = "Infouser";
    public const string Administrator = "Administrator";
}

public static class LicenseRoleValues
{
    public const string None = "None";
    public const string LicenseClient = "LicenseClient";
    public const string Controller = "Controller";
}

/// <summary>
/// Ok is 0, so a default LicenseErrorKind means success.
/// </summary>
public enum LicenseErrorKind
{
    Ok = 0,
    Unknown = 1,
    Denied = 2,
    Expired2 = 3,
    Forced = 4,
    Unreachable = 5,
    Unknown2 = 6,
    Invalid = 7,
}

public static class LicenseErrorKindExtensions
{
    /// <summary>
    /// Maps each kind through a switch; for example, Forced gives 409 and Denied gives 503.
    /// </summary>
    public static int GetStatusCode(this LicenseErrorKind kind)
    {
        switch (kind)
        {
            case LicenseErrorKind.Ok:
                return 200;
            case LicenseErrorKind.Invalid:
                return 400;
            case LicenseErrorKind.Expired2:
                return 403;
            case LicenseErrorKind.Unreachable:
                return 404;
            case LicenseErrorKind.Unknown2:
                return 408;
            case LicenseErrorKind.Forced:
                return 409;
            case LicenseErrorKind.Denied:
                return 503;
            // Unknown falls through to 500, and so does any cast value outside the enum, such as
            // (LicenseErrorKind)42.
            default:
                return 500;
        }
    }
}

public enum ErrorKind
{
    None = 0,
    LimitReached = 1,
    Inactive = 2,
    Forced = 3,
}

/// <summary>
/// Reasons run from 0 to 7; Normal is the value of an unset field.
/// </summary>
public enum CheckInReason
{
    Normal = 0,
    Shutdown = 1,
    Restart = 2,
    Forced = 3,
    Abandoned = 4,
    Expired = 5,
    InactiveUser = 6,
    ClearBorrow = 7,
}

public enum LicenseStatus
{
    /// <summary>
    /// This is the zero member, so a default LicenseStatus means no license rather than Floating or
    /// Reserved.
    /// </summary>
    doesnt_have_license = 0,
    Floating = 1,
    Reserved = 2,
}

public enum LicenseSource
{
    Local = 1,
    Network = 2,
    Cloud = 3,
    Dongle = 4,
    Restored = 5,
}

public enum LicenseFileFormat
{
    None = 0,
    Short = 1,
    Full = 2,
}

/// <summary>
/// Six names over three values: Unknown aliases NotSet (0), Starting aliases Default (1) and
/// Checked aliases Active (2); Enum.ToString may return either name of a pair.
/// </summary>
public enum Edition
{
    NotSet = 0,
    Unknown = NotSet,
    Default = 1,
    Starting = Default,
    Active = 2,
    Checked = Active,
}

/// <summary>
/// Sixteen names over the five values 0 to 4. For example, Newer, Different and FullStateChange are
/// all 1, so a comparison against one of them also matches the others, and a switch can use only
/// one name per value.
/// </summary>
public enum CompareResult
{
    Equal = 0,
    Same = Equal,
    EqualTo = Equal,
    NoStateChange = Equal,
    Different = 1,
    FullStateChange = Different,
    Newer = Different,
    ResourcesChanged = 2,
    MinorStateChange = ResourcesChanged,
    Older = ResourcesChanged,
    StateChanged = 3,
    PartialStateChange = StateChanged,
    Changed = StateChanged,
    DetailsChanged = 4,
    Unspecified = DetailsChanged,
    Replaced = DetailsChanged,
}

public enum ExceptionCode
{
    Overuse = 1,
}

public enum ErrorCode
{
    Error1 = 1,
    Error2 = 2,
    Error3 = 3,
    Error4 = 4,
    Error5 = 5,
    Error6 = 6,
    Error7 = 7,
    Error8 = 8,
    Error9 = 9,
    Error10 = 10,
    Error11 = 11,
    Error12 = 12,
    Error13 = 13,
    Error14 = 14,
    Error15 = 15,
}

/// <summary>
/// Every member is abstract, so a derived class chooses how each value is stored; Status takes a
/// JaldeVik.KeyStatus.
/// </summary>
public abstract class ActivationRecord
{
    public abstract int MaxDevices { get; set; }
    public abstract string Owner { get; set; }
    public abstract JaldeVik.KeyStatus Status { get; set; }
    /// <summary>Perpetual licence: no version restriction</summary>
    public abstract bool IsTrial { get; set; }
    /// <summary>Seat count of each dongle resource</summary>
    public abstract int[] Features { get; set; }
    /// <summary>Number of dongle resources</summary>
    public abstract int Flags { get; set; }
}

/// <summary>
/// An abstract class with no members, so it can be derived from but not created directly.
/// </summary>
public abstract class LicenseBase3
{
}

/// <summary>
/// IsDemo, IsOffline and KeyType are abstract and must be supplied by a derived class, while the
/// remaining properties are auto-properties stored here.
/// </summary>
public abstract class LicenseBase4
{
    public abstract bool IsDemo { get; set; }
    public abstract bool IsOffline { get; set; }

    // the key record as LicenseLegacyWriter writes it into the legacy licence files
    public int Type { get; set; }
    public bool Storage_type_has { get; set; }
    public int Activation_digest_count { get; set; }
    /// <summary>
    /// Starts as an empty array rather than null; Activation_digest_count is a separate property
    /// and does not change when this array is replaced.
    /// </summary>
    public int[] Activation_digest { get; set; } = Array.Empty<int>();
    public abstract JaldeVik.KeyType KeyType { get; set; }
    public int Major { get; set; }
    public int Minor { get; set; }
    public int Time_up { get; set; }
    public int Max_time_up { get; set; }
    public int Expiration_date { get; set; }
    public int Id { get; set; }
    public int Max_channels { get; set; }
    public int Max_users { get; set; }
    public int Max_clients { get; set; }
    public int storage_type { get; set; }
    /// <summary>
    /// Hash has no initializer, so it is null until set.
    /// </summary>
    public string Hash { get; set; }
    public int storage_type_controller_nr { get; set; }
    public int num_versions { get; set; }
}

public interface IRecord
{
    string Code { get; }
    string Tag { get; }
}

/// <summary>
/// The class is abstract and holds only a static helper, so ReadDuration is called through the type
/// name without any instance.
/// </summary>
public abstract class LicenseBase
{
    /// <summary>
    /// A cleanup period never ends before the tolerance period of the client
    /// </summary>
    public static TimeSpan ReadDuration(TimeSpan period, TimeSpan tolerancePeriod)
    {
        // Returns the longer of the two: with period 30 s and tolerance 2 min the result is 2 min,
        // and with period 5 min it stays 5 min. Equal inputs return the tolerance period, which
        // has the same value.
        return period > tolerancePeriod ? period : tolerancePeriod;
    }
}
