/*
 * Holds one license record as a flat object whose 31 values travel under short JSON keys "a"
 * through "e1", and turns its codes into booleans and localized text. LicenseDetailInfo keeps the
 * raw values, exposes them a second time through ILicenseDetails aliases, and can copy them into a
 * JObject or fill them from one by hand. Derived flags and every culture-dependent string are
 * handed to the static LicenseHelper, which maps key types, key statuses and numeric error codes
 * to resource keys read through LocalizedText. The short key names appear in three places (the
 * attributes, Slots and PopulateFromJson) and have to stay in step.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;

/// <summary>
/// Opt-in serialization means only members marked with JsonProperty take part; the computed and
/// alias properties below carry no attribute.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
[JsonConverter(typeof(MappedConverter<LicenseDetailInfo>))]
public class LicenseDetailInfo : ILicenseDetails
{
    [JsonProperty("a")]
    public int Edition { get; set; }
    [JsonProperty("b")]
    public int Revision { get; set; }
    [JsonProperty("c")]
    public int Build { get; set; }
    [JsonProperty("d")]
    public int ErrorCode { get; set; }
    [JsonProperty("e")]
    public int SubCode { get; set; }
    [JsonProperty("f")]
    public int StatusFlags { get; set; }
    [JsonProperty("g")]
    public bool IsPerpetual { get; set; }
    [JsonProperty("h")]
    public int MaxUsers { get; set; }
    [JsonProperty("i")]
    public int[] AllowedModules { get; set; }
    [JsonProperty("j")]
    public int SeatCount { get; set; }
    [JsonProperty("k")]
    public int UsedSeats { get; set; }
    [JsonProperty("l")]
    public int GracePeriodDays { get; set; }
    [JsonProperty("m")]
    public bool IsDemo { get; set; }
    [JsonProperty("n")]
    public bool IsOnlineLicense { get; set; }
    /// <summary>
    /// CopyToJson writes this enum as its integer value, while PopulateFromJson reads it back as a
    /// JaldeVik.KeyType.
    /// </summary>
    [JsonProperty("o")]
    public JaldeVik.KeyType KeyType { get; set; }
    [JsonProperty("p")]
    public string CustomerName { get; set; }
    [JsonProperty("q")]
    public string ProductName { get; set; }
    [JsonProperty("r")]
    public string KeyNumber { get; set; }
    [JsonProperty("s")]
    public string KeyComment { get; set; }
    [JsonProperty("t")]
    public JaldeVik.KeyStatus KeyStatus { get; set; }
    [JsonProperty("u")]
    public string ServerAddress { get; set; }
    [JsonProperty("v")]
    public TimeSpan ValidityPeriod { get; set; }
    [JsonProperty("w")]
    public DateTime ExpiryDate { get; set; }
    [JsonProperty("x")]
    public int LicenseLevel { get; set; }
    [JsonProperty("y")]
    public bool IsHidden { get; set; }
    [JsonProperty("z")]
    public bool IsReadOnly { get; set; }
    [JsonProperty("a1")]
    public int MaxSessions { get; set; }
    [JsonProperty("b1")]
    public int MinBuild { get; set; }

    [JsonProperty("c1")]
    public int ChecksumIndex { get; set; }
    [JsonProperty("d1")]
    public int ResultCode { get; set; }
    [JsonProperty("e1")]
    public int LastError { get; set; }

    /// <summary>
    /// IsSwKey is true only for KeySWKey, whereas IsSoftwareKey also accepts KeyHasp and KeySDX, so
    /// IsSwKey being true implies IsSoftwareKey is true.
    /// </summary>
    public bool IsSwKey => LicenseHelper.IsSwKeyType(KeyType);
    public bool IsSoftwareKey => LicenseHelper.IsSoftwareKeyType(KeyType);
    public bool IsValidStatus => LicenseHelper.IsValidKeyStatus(KeyStatus);
    public bool IsActive => LicenseHelper.IsActiveStatus(KeyStatus);
    /// <summary>
    /// ExpiredTrial counts as expired but not as trial: IsTrialStatus matches Trial only, while
    /// IsExpiredStatus matches both Expired and ExpiredTrial.
    /// </summary>
    public bool IsTrialStatus => LicenseHelper.IsTrialStatus(KeyStatus);
    public bool IsExpiredStatus => LicenseHelper.IsExpiredStatus(KeyStatus);
    /// <summary>
    /// ErrorCode 0 is the only no-error value. StatusFlags is tested for the 256 bit alone, so 257
    /// gives true and 255 gives false.
    /// </summary>
    public bool HasNoErrors => LicenseHelper.HasNoErrors(ErrorCode);
    public bool HasFlagBit => LicenseHelper.HasFlagBit(StatusFlags);

    public string GetDetailTextForCulture(CultureInfo c) => LicenseHelper.GetKeyTypeText(KeyType, c);

    public string GetDetailLabelForCulture(CultureInfo c) => LicenseHelper.GetKeyStatusText(KeyStatus, c);

    /// <summary>
    /// The title starts with the key-type text and gets a suffix only for KeySWKey;
    /// BuildDescription shows how its three booleans pick that suffix.
    /// </summary>
    public string GetDetailTitleForCulture(CultureInfo c) => LicenseHelper.BuildDescription(KeyType, ProductName, IsTrialStatus, IsDemo, IsOnlineLicense, c);

    /// <summary>
    /// Summary and description share one code-to-text table but read different sources: ResultCode
    /// here and ErrorCode in the next method.
    /// </summary>
    public string GetDetailSummaryForCulture(CultureInfo c) => LicenseHelper.GetErrorMessage(ResultCode, c);

    public string GetDetailDescriptionForCulture(CultureInfo c) => LicenseHelper.GetErrorMessage(ErrorCode, c);

    /// <summary>
    /// LicenseName is the raw ProductName, while GetLicenseName returns the localized title, so the
    /// two can differ for the same record.
    /// </summary>
    public string LicenseName => ProductName;
    public string GetLicenseName(CultureInfo c) => GetDetailTitleForCulture(c);
    public TimeSpan TolerancePeriod => ValidityPeriod;
    /// <summary>
    /// Falls back to 1 when AllowedModules is null or empty. For example, {3, 5, 9} gives 3 and
    /// null gives 1.
    /// </summary>
    public int NumRoles => AllowedModules != null && AllowedModules.Length > 0 ? AllowedModules.Length : 1;

    // ILicenseDetails names the members in the order of their JSON slots a..e1
    public int DetailCode1 => Edition;
    public int DetailCode2 => Revision;
    public int DetailCode3 => Build;
    public int DetailCode4 => ErrorCode;
    public int DetailCode5 => SubCode;
    public int DetailCode6 => StatusFlags;
    public bool IsDetailFlagged => IsPerpetual;
    public int DetailCode7 => MaxUsers;
    public int[] DetailValues => AllowedModules;
    public int DetailCode8 => SeatCount;
    public int DetailCode9 => UsedSeats;
    public int DetailCode10 => GracePeriodDays;
    public bool IsDetailActive => IsDemo;
    public JaldeVik.KeyType DetailKeyType => KeyType;
    public string DetailText1 => CustomerName;
    public string DetailText2 => ProductName;
    public string DetailText3 => KeyNumber;
    public string DetailText4 => KeyComment;
    public JaldeVik.KeyStatus DetailStatus => KeyStatus;
    public string DetailText5 => ServerAddress;
    public TimeSpan DetailSpan => ValidityPeriod;
    public DateTime DetailDate => ExpiryDate;
    public int DetailCode11 => LicenseLevel;
    public bool IsDetailEnabled => IsHidden;
    public bool IsDetailLocked => IsReadOnly;
    public int DetailCode12 => MaxSessions;
    public int DetailCode13 => MinBuild;
    public int DetailCode14 => ChecksumIndex;
    public int DetailCode15 => ResultCode;
    public int DetailCode16 => LastError;
    /// <summary>
    /// The lettered flags forward to the computed properties above, so each read recomputes them
    /// from KeyType, KeyStatus, ErrorCode and StatusFlags.
    /// </summary>
    public bool IsFlagA => IsSwKey;
    public bool IsFlagB => IsSoftwareKey;
    public bool IsFlagC => IsValidStatus;
    public bool IsFlagD => IsActive;
    public bool IsFlagE => IsTrialStatus;
    public bool IsFlagF => IsExpiredStatus;
    public bool IsFlagG => HasNoErrors;
    public bool IsFlagH => HasFlagBit;

    /// <summary>
    /// Key names in the order CopyToJson writes them. Entry i here pairs with entry i of its values
    /// array, and the names must equal the JsonProperty names and the keys PopulateFromJson reads.
    /// </summary>
    private static readonly string[] Slots = { "a", "b", "c", "d", "e", "f", "g", "h", "i", "j", "k", "l", "m", "n", "o", "p", "q", "r", "s", "t", "u", "v", "w", "x", "y", "z", "a1", "b1", "c1", "d1", "e1" };

    /// <summary>
    /// Writes each of the 31 properties into json under its short key, replacing any value already
    /// stored under that key and leaving other keys untouched. Enums are cast to int first, so
    /// KeyType and KeyStatus are stored as numbers.
    /// </summary>
    public static void CopyToJson(LicenseDetailInfo info, Newtonsoft.Json.Linq.JObject json)
    {
        // The order must match Slots exactly. A value added here without a matching slot is never
        // written, and a slot without a value makes the loop throw IndexOutOfRangeException.
        object[] values = { info.Edition, info.Revision, info.Build, info.ErrorCode, info.SubCode, info.StatusFlags, info.IsPerpetual, info.MaxUsers,
            info.AllowedModules, info.SeatCount, info.UsedSeats, info.GracePeriodDays, info.IsDemo, info.IsOnlineLicense, (int)info.KeyType,
            info.CustomerName, info.ProductName, info.KeyNumber, info.KeyComment, (int)info.KeyStatus, info.ServerAddress, info.ValidityPeriod,
            info.ExpiryDate, info.LicenseLevel, info.IsHidden, info.IsReadOnly, info.MaxSessions, info.MinBuild, info.ChecksumIndex, info.ResultCode, info.LastError };
        for (int i = 0; i < Slots.Length; i++)
        {
            // Null references, such as the strings or AllowedModules, are stored as null rather
            // than passed to JToken.FromObject.
            json[Slots[i]] = values[i] == null ? null : Newtonsoft.Json.Linq.JToken.FromObject(values[i]);
        }
    }

    /// <summary>
    /// Returns a new instance filled by PopulateFromJson, so the caller owns the result and nothing
    /// else holds it.
    /// </summary>
    public static LicenseDetailInfo ReadFromJson(Newtonsoft.Json.Linq.JObject json)
    {
        var info = new LicenseDetailInfo();
        PopulateFromJson(info, json);
        return info;
    }

    /// <summary>
    /// Overwrites all 31 properties of an existing instance, with one JsonMapper.GetValue call per
    /// key; how an absent or mistyped key is treated is decided by JsonMapper. Each key must match
    /// the one CopyToJson writes for the same property.
    /// </summary>
    public static void PopulateFromJson(LicenseDetailInfo info, Newtonsoft.Json.Linq.JObject json)
    {
        info.Edition = JsonMapper.GetValue<int>(json, "a");
        info.Revision = JsonMapper.GetValue<int>(json, "b");
        info.Build = JsonMapper.GetValue<int>(json, "c");
        info.ErrorCode = JsonMapper.GetValue<int>(json, "d");
        info.SubCode = JsonMapper.GetValue<int>(json, "e");
        info.StatusFlags = JsonMapper.GetValue<int>(json, "f");
        info.IsPerpetual = JsonMapper.GetValue<bool>(json, "g");
        info.MaxUsers = JsonMapper.GetValue<int>(json, "h");
        info.AllowedModules = JsonMapper.GetValue<int[]>(json, "i");
        info.SeatCount = JsonMapper.GetValue<int>(json, "j");
        info.UsedSeats = JsonMapper.GetValue<int>(json, "k");
        info.GracePeriodDays = JsonMapper.GetValue<int>(json, "l");
        info.IsDemo = JsonMapper.GetValue<bool>(json, "m");
        info.IsOnlineLicense = JsonMapper.GetValue<bool>(json, "n");
        // CopyToJson stores this as an integer, so a round trip depends on GetValue turning that
        // number back into the enum.
        info.KeyType = JsonMapper.GetValue<JaldeVik.KeyType>(json, "o");
        info.CustomerName = JsonMapper.GetValue<string>(json, "p");
        info.ProductName = JsonMapper.GetValue<string>(json, "q");
        info.KeyNumber = JsonMapper.GetValue<string>(json, "r");
        info.KeyComment = JsonMapper.GetValue<string>(json, "s");
        info.KeyStatus = JsonMapper.GetValue<JaldeVik.KeyStatus>(json, "t");
        info.ServerAddress = JsonMapper.GetValue<string>(json, "u");
        info.ValidityPeriod = JsonMapper.GetValue<TimeSpan>(json, "v");
        info.ExpiryDate = JsonMapper.GetValue<DateTime>(json, "w");
        info.LicenseLevel = JsonMapper.GetValue<int>(json, "x");
        info.IsHidden = JsonMapper.GetValue<bool>(json, "y");
        info.IsReadOnly = JsonMapper.GetValue<bool>(json, "z");
        info.MaxSessions = JsonMapper.GetValue<int>(json, "a1");
        info.MinBuild = JsonMapper.GetValue<int>(json, "b1");
        info.ChecksumIndex = JsonMapper.GetValue<int>(json, "c1");
        info.ResultCode = JsonMapper.GetValue<int>(json, "d1");
        info.LastError = JsonMapper.GetValue<int>(json, "e1");
    }
}

/// <summary>
/// Stateless mapping from raw license values to booleans and localized strings. Every method is
/// static and reads only its arguments and the LocalizedText resources.
/// </summary>
public static class LicenseHelper
{
    public static bool IsSwKeyType(JaldeVik.KeyType t)
    {
        return t == JaldeVik.KeyType.KeySWKey;
    }

    /// <summary>
    /// Three key types count as software keys here. Every other value, including an undefined enum
    /// value, returns false.
    /// </summary>
    public static bool IsSoftwareKeyType(JaldeVik.KeyType t)
    {
        switch (t)
        {
            case JaldeVik.KeyType.KeyHasp:
            case JaldeVik.KeyType.KeySWKey:
            case JaldeVik.KeyType.KeySDX:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Delegates to KeyStatusExtensions2.IsUsable, so the set of usable statuses is defined there
    /// rather than here.
    /// </summary>
    public static bool IsValidKeyStatus(JaldeVik.KeyStatus t)
    {
        return KeyStatusExtensions2.IsUsable(t);
    }

    public static bool IsActiveStatus(JaldeVik.KeyStatus t)
    {
        return t == JaldeVik.KeyStatus.Active;
    }

    public static bool IsTrialStatus(JaldeVik.KeyStatus t)
    {
        return t == JaldeVik.KeyStatus.Trial;
    }

    public static bool IsExpiredStatus(JaldeVik.KeyStatus t)
    {
        return t == JaldeVik.KeyStatus.Expired || t == JaldeVik.KeyStatus.ExpiredTrial;
    }

    public static bool HasNoErrors(Int32 t)
    {
        return t == 0;
    }

    public static bool HasFlagBit(Int32 t)
    {
        return (t & 256) != 0;
    }

    /// <summary>
    /// Extension on the interface that returns true when either IsOnlineLicense or IsDetailActive
    /// is set. For a LicenseDetailInfo, IsDetailActive returns IsDemo, so a demo record also
    /// counts.
    /// </summary>
    public static bool HasOnlineAccess(this ILicenseDetails t)
    {
        return t.IsOnlineLicense || t.IsDetailActive;
    }

    /// <summary>
    /// Known key types map to fixed resource keys. Any other value is inserted into the
    /// LicenseKeyType_x0 template by string.Format, which prints the enum name, or the bare number
    /// (for example 42) for an undefined value.
    /// </summary>
    public static string GetKeyTypeText(JaldeVik.KeyType t, CultureInfo c)
    {
        switch (t)
        {
            case JaldeVik.KeyType.KeyUnknown:
                return LocalizedText.GetLocalized(c, "LicenseKeyType_Unknown");
            case JaldeVik.KeyType.KeyLess:
                return LocalizedText.GetLocalized(c, "LicenseType_KeyLess");
            case JaldeVik.KeyType.KeyFile:
                return LocalizedText.GetLocalized(c, "LicenseType_KeyFile");
            case JaldeVik.KeyType.KeyHasp:
                return LocalizedText.GetLocalized(c, "LicenseType_KeyHasp");
            case JaldeVik.KeyType.KeyNet:
                return LocalizedText.GetLocalized(c, "LicenseType_KeyNet");
            case JaldeVik.KeyType.KeySWKey:
                return LocalizedText.GetLocalized(c, "LicenseType_KeySWKey");
            case JaldeVik.KeyType.KeyUMSS:
                return LocalizedText.GetLocalized(c, "LicenseKeyType_UMSS");
            case JaldeVik.KeyType.KeyTCSrv:
                return LocalizedText.GetLocalized(c, "LicenseKeyType_TCSrv");
            case JaldeVik.KeyType.KeyInternal:
                return LocalizedText.GetLocalized(c, "LicenseKeyType_Internal");
            case JaldeVik.KeyType.KeySDX:
                return LocalizedText.GetLocalized(c, "LicenseKeyType_SDX");
            case JaldeVik.KeyType.KeySD:
                return LocalizedText.GetLocalized(c, "LicenseKeyType_SD");
            default:
                return string.Format(LocalizedText.GetLocalized(c, "LicenseKeyType_x0"), t);
        }
    }

    /// <summary>
    /// Follows the same pattern as GetKeyTypeText: seven named statuses get fixed text, and
    /// anything else goes through the LicenseState_x0 template.
    /// </summary>
    public static string GetKeyStatusText(JaldeVik.KeyStatus t, CultureInfo c)
    {
        switch (t)
        {
            case JaldeVik.KeyStatus.Unknown:
                return LocalizedText.GetLocalized(c, "LicenseState_Unknown");
            case JaldeVik.KeyStatus.Failed:
                return LocalizedText.GetLocalized(c, "LicenseState_Failed");
            case JaldeVik.KeyStatus.Trial:
                return LocalizedText.GetLocalized(c, "LicenseState_Trial");
            case JaldeVik.KeyStatus.Active:
                return LocalizedText.GetLocalized(c, "LicenseState_Active");
            case JaldeVik.KeyStatus.Expired:
                return LocalizedText.GetLocalized(c, "LicenseState_Expired");
            case JaldeVik.KeyStatus.Abort:
                return LocalizedText.GetLocalized(c, "LicenseState_Abort");
            case JaldeVik.KeyStatus.ExpiredTrial:
                return LocalizedText.GetLocalized(c, "LicenseState_ExpiredTrial");
            default:
                return string.Format(LocalizedText.GetLocalized(c, "LicenseState_x0"), t);
        }
    }

    /// <summary>
    /// Starts from the key-type text and appends a space plus one suffix only when t is KeySWKey
    /// and active is false; the suffix is picked in the order trial, then ol, then the inactive
    /// text. For example, KeySWKey with active false, trial false and ol true yields the type text,
    /// a space and the LicenseValidity_Unavailable text. With active true, or with any other key
    /// type, the type text is returned alone.
    /// </summary>
    public static string BuildDescription(JaldeVik.KeyType t, string pt, bool active, bool trial, bool ol, CultureInfo c)
    {
        var result = GetKeyTypeText(t, c);
        if (t == JaldeVik.KeyType.KeySWKey && !active)
        {
            result += " ";
            if (trial)
            {
                result += LocalizedText.GetLocalized(c, "LicenseState_Trial");
            }
            else if (ol)
            {
                result += LocalizedText.GetLocalized(c, "LicenseValidity_Unavailable");
            }
            else
            {
                result += LocalizedText.GetLocalized(c, "LicenseState_Inactive");
            }
        }
        return result;
    }

    /// <summary>
    /// Listed codes map to fixed resource keys, several of them sharing the same key. Only a code
    /// with no case reaches the default, which sets excepted to true and returns the
    /// QtLicenseInformation_x7 template with the number inserted. For example, t = 0 or t = 117
    /// returns that template with excepted = true, while t = 92 returns the F014 text with excepted
    /// = false.
    /// </summary>
    public static string GetErrorText(Int32 t, CultureInfo c, out bool excepted)
    {
        var pCount = false;
        // Assigned before the switch because each return inside it leaves the method without
        // reaching the later assignment, and an out parameter must be set on every path.
        excepted = pCount;
        switch (t)
        {
            case +91:
                return LocalizedText.GetLocalized(c, "QtLicenseInformation_F027");

            case +92:
                return LocalizedText.GetLocalized(c, "QtLicenseInformation_F014");

            case +101:
                return LocalizedText.GetLocalized(c, "QtLicenseInformation_F027");

            case +102:
                return LocalizedText.GetLocalized(c, "QtLicenseInformation_F101");

            case +103:
                return LocalizedText.GetLocalized(c, "QtLicenseInformation_F027");

            case +104:
                return LocalizedText.GetLocalized(c, "QtLicenseInformation_F103");

            case +105:
                return LocalizedText.GetLocalized(c, "QtLicenseInformation_F027");

            case +106:
                return LocalizedText.GetLocalized(c, "QtLicenseInformation_F105");

            case +107:
                return LocalizedText.GetLocalized(c, "QtLicenseInformation_F027");

            case +108:
                return LocalizedText.GetLocalized(c, "QtLicenseInformation_F027");

            case +109:
                return LocalizedText.GetLocalized(c, "QtLicenseInformation_F108");

            case +110:
                return LocalizedText.GetLocalized(c, "QtLicenseInformation_F027");

            case +111:
                return LocalizedText.GetLocalized(c, "QtLicenseInformation_F027");

            case +112:
                return LocalizedText.GetLocalized(c, "QtLicenseInformation_F111");

            case +113:
                return LocalizedText.GetLocalized(c, "QtLicenseInformation_F027");

            case +114:
                return LocalizedText.GetLocalized(c, "QtLicenseInformation_F027");

            case +115:
                return LocalizedText.GetLocalized(c, "QtLicenseInformation_F114");

            case +116:
                return LocalizedText.GetLocalized(c, "QtLicenseInformation_F027");

            case -1:
                return LocalizedText.GetLocalized(c, "QtLicenseInformation_F901");

            case -2:
                return LocalizedText.GetLocalized(c, "QtLicenseInformation_F902");

            case -3:
                return LocalizedText.GetLocalized(c, "QtLicenseInformation_F903");

            case -4:
                return LocalizedText.GetLocalized(c, "QtLicenseInformation_F904");

            case -5:
                return LocalizedText.GetLocalized(c, "QtLicenseInformation_F905");

            case -6:
                return LocalizedText.GetLocalized(c, "QtLicenseInformation_F906");

            case -7:
                return LocalizedText.GetLocalized(c, "QtLicenseInformation_F907");

            default:
                pCount = true;
                break;
        }
        excepted = pCount;
        return string.Format(LocalizedText.GetLocalized(c, "QtLicenseInformation_x7"), t);
    }

    /// <summary>
    /// Discards the excepted flag, so callers of this overload see only the text and cannot tell a
    /// listed code from one rendered by the fallback template.
    /// </summary>
    public static string GetErrorMessage(Int32 t, CultureInfo c)
    {
        bool pCount;
        return GetErrorText(t, c, out pCount);
    }
}
