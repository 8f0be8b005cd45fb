/*
 * Holds one license record as a flat set of get/set properties and converts it to and from
 * Json.NET JObject trees under the short keys "a" to "z" and "a1" to "e1". WriteJson copies every
 * property into a given JObject, and ParseJson builds a new instance from such an object using the
 * same literal keys, so the two form a round trip. ReadJson instead fills an existing instance,
 * with keys taken from ResourceStrings lookups. The computed members hold no state of their own:
 * each passes KeyType, Status, Flags, Options, Company or StatusCode to a static LicenseHelpers
 * method, so their results change as soon as the underlying property is set.
 */
using System;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using JaldeVik;

/// <summary>
/// OptIn limits attribute-driven serialization to members marked JsonProperty, so the computed Is
/// and Get members below, which carry no such attribute, are not part of that contract. The second
/// attribute names MappedConverter for this type.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
[JsonConverter(typeof(MappedConverter<LicenseInfo2>))]
public class LicenseInfo2: LicenseBase4
{
    /// <summary>
    /// The backing fields are plain storage, and no property validates or normalizes. Any int, null
    /// string or null array set from outside or read from JSON is kept as it is.
    /// </summary>
    private int _edition;
    private int _build;
    private int _revision;
    private int _flags;
    private int _moduleCount;
    private int _options;
    private bool _isLocked;
    private int _maxUsers;
    /// <summary>
    /// Features may be null, and WriteJson then writes a JSON null rather than an empty array.
    /// </summary>
    private int[] _features;
    private int _trialDays;
    private int _graceDays;
    private int _level;
    private bool _isDemo;
    private bool _isOffline;
    private KeyType _keyType;
    private string _owner;
    private string _company;
    private string _email;
    private string _product;
    private KeyStatus _status;
    private string _comment;
    private TimeSpan _duration;
    private DateTime _expiresOn;
    private int _serialNumber;
    private bool _isPerpetual;
    private bool _isRoaming;
    private int _usageLimit;
    private int _sessionLimit;
    private int _tier;
    private int _statusCode;
    private int _checksum;

    [JsonProperty("a")]
    public int Edition
    {
        get => _edition;
        set => _edition = value;
    }

    [JsonProperty("b")]
    public int Build
    {
        get => _build;
        set => _build = value;
    }

    [JsonProperty("c")]
    public int Revision
    {
        get => _revision;
        set => _revision = value;
    }

    [JsonProperty("d")]
    public int Flags
    {
        get => _flags;
        set => _flags = value;
    }

    [JsonProperty("e")]
    public int ModuleCount
    {
        get => _moduleCount;
        set => _moduleCount = value;
    }

    [JsonProperty("f")]
    public int Options
    {
        get => _options;
        set => _options = value;
    }

    [JsonProperty("g")]
    public bool IsLocked
    {
        get => _isLocked;
        set => _isLocked = value;
    }

    [JsonProperty("h")]
    public int MaxUsers
    {
        get => _maxUsers;
        set => _maxUsers = value;
    }

    [JsonProperty("i")]
    public int[] Features
    {
        get => _features;
        set => _features = value;
    }

    [JsonProperty("j")]
    public int TrialDays
    {
        get => _trialDays;
        set => _trialDays = value;
    }

    [JsonProperty("k")]
    public int GraceDays
    {
        get => _graceDays;
        set => _graceDays = value;
    }

    [JsonProperty("l")]
    public int Level
    {
        get => _level;
        set => _level = value;
    }

    /// <summary>
    /// IsDemo, IsOffline and KeyType override members of LicenseBase4. Code working through the
    /// base type, such as the IsOfflineOrDemo extension, therefore reads these fields.
    /// </summary>
    [JsonProperty("m")]
    public override bool IsDemo
    {
        get => _isDemo;
        set => _isDemo = value;
    }

    [JsonProperty("n")]
    public override bool IsOffline
    {
        get => _isOffline;
        set => _isOffline = value;
    }

    [JsonProperty("o")]
    public override KeyType KeyType
    {
        get => _keyType;
        set => _keyType = value;
    }

    [JsonProperty("p")]
    public string Owner
    {
        get => _owner;
        set => _owner = value;
    }

    [JsonProperty("q")]
    public string Company
    {
        get => _company;
        set => _company = value;
    }

    [JsonProperty("r")]
    public string Email
    {
        get => _email;
        set => _email = value;
    }

    [JsonProperty("s")]
    public string Product
    {
        get => _product;
        set => _product = value;
    }

    [JsonProperty("t")]
    public KeyStatus Status
    {
        get => _status;
        set => _status = value;
    }

    [JsonProperty("u")]
    public string Comment
    {
        get => _comment;
        set => _comment = value;
    }

    [JsonProperty("v")]
    public TimeSpan Duration
    {
        get => _duration;
        set => _duration = value;
    }

    [JsonProperty("w")]
    public DateTime ExpiresOn
    {
        get => _expiresOn;
        set => _expiresOn = value;
    }

    [JsonProperty("x")]
    public int SerialNumber
    {
        get => _serialNumber;
        set => _serialNumber = value;
    }

    [JsonProperty("y")]
    public bool IsPerpetual
    {
        get => _isPerpetual;
        set => _isPerpetual = value;
    }

    [JsonProperty("z")]
    public bool IsRoaming
    {
        get => _isRoaming;
        set => _isRoaming = value;
    }

    [JsonProperty("a1")]
    public int UsageLimit
    {
        get => _usageLimit;
        set => _usageLimit = value;
    }

    [JsonProperty("b1")]
    public int SessionLimit
    {
        get => _sessionLimit;
        set => _sessionLimit = value;
    }

    [JsonProperty("c1")]
    public int Tier
    {
        get => _tier;
        set => _tier = value;
    }

    [JsonProperty("d1")]
    public int StatusCode
    {
        get => _statusCode;
        set => _statusCode = value;
    }

    [JsonProperty("e1")]
    public int Checksum
    {
        get => _checksum;
        set => _checksum = value;
    }

    /// <summary>
    /// True only for KeySWKey, whereas IsSoftwareOrSdKeyType also accepts KeySDX and the raw value
    /// 3.
    /// </summary>
    public bool IsSwKeyType => LicenseHelpers.IsSwKey(this.KeyType);
    public bool IsSoftwareOrSdKeyType => LicenseHelpers.IsSoftwareKey(this.KeyType);
    /// <summary>
    /// Delegates to KeyStatusExtensions3.IsActiveOrTrial, while IsActive below accepts Active
    /// alone.
    /// </summary>
    public bool IsUsableStatus => LicenseHelpers.IsUsableStatus(this.Status);
    public bool IsActive => LicenseHelpers.IsActiveStatus(this.Status);
    public bool IsTrialStatus => LicenseHelpers.IsTrialStatus(this.Status);
    /// <summary>
    /// Covers both Expired and ExpiredTrial. An expired trial reports true here, while
    /// IsTrialStatus, which matches Trial only, reports false.
    /// </summary>
    public bool IsExpiredStatus => LicenseHelpers.IsExpiredStatus(this.Status);
    /// <summary>
    /// Checks the Flags value, whereas IsFlagged tests bit 256 of Options, not Flags. For example,
    /// Options = 257 gives IsFlagged true whatever Flags holds.
    /// </summary>
    public bool HasNoFlags => LicenseHelpers.IsZeroFlags(this.Flags);
    public bool IsFlagged => LicenseHelpers.HasOptionBit(this.Options);
    public string GetKeyTypeText(CultureInfo culture) => LicenseHelpers.GetKeyTypeText(this.KeyType, culture);
    public string GetStatusText(CultureInfo culture) => LicenseHelpers.GetStatusText(this.Status, culture);
    /// <summary>
    /// Flags is read as an ErrorCode value and the text comes from LicenseHelpers.GetErrorText. A
    /// value with no matching case is formatted into a generic template instead.
    /// </summary>
    public string GetFlagsText(CultureInfo culture) => LicenseHelpers.GetErrorText(this.Flags, culture);

    /// <summary>
    /// Passes IsTrialStatus, so only Status == Trial suppresses the suffix that
    /// BuildProductDescription appends for key type value 5; ExpiredTrial does not suppress it.
    /// </summary>
    public string GetDescription(CultureInfo culture) =>
        LicenseHelpers.BuildProductDescription(this.KeyType, this.Company, this.IsTrialStatus, this.IsDemo, this.IsOffline, culture);

    /// <summary>
    /// Unlisted codes still produce text, because the unknown flag from GetStatusMessage is dropped
    /// here.
    /// </summary>
    public string GetStatusCodeText(CultureInfo culture) => LicenseHelpers.GetStatusCodeText(this.StatusCode, culture);

    /// <summary>
    /// Writes into the caller's JObject instead of returning one. It overwrites any existing entry
    /// with the same key and leaves other keys untouched.
    /// </summary>
    public static void WriteJson(LicenseInfo2 aData, JObject aOut)
    {
        aOut["a"] = aData.Edition;
        aOut["b"] = aData.Build;
        aOut["c"] = aData.Revision;
        aOut["d"] = aData.Flags;
        aOut["e"] = aData.ModuleCount;
        aOut["f"] = aData.Options;
        aOut["g"] = aData.IsLocked;
        aOut["h"] = aData.MaxUsers;
        // The values are copied into a new JArray, so later changes to Features do not reach the
        // JSON. For example, [3, 7] becomes "i": [3, 7], and null stays a JSON null.
        aOut["i"] = aData.Features == null ? null : new JArray(aData.Features.ToArray());
        aOut["j"] = aData.TrialDays;
        aOut["k"] = aData.GraceDays;
        aOut["l"] = aData.Level;
        aOut["m"] = aData.IsDemo;
        aOut["n"] = aData.IsOffline;
        // KeyType and Status are cast to int so they are stored as numbers; ParseJson and ReadJson
        // read them back as the enum types.
        aOut["o"] = (int)aData.KeyType;
        aOut["p"] = aData.Owner;
        aOut["q"] = aData.Company;
        aOut["r"] = aData.Email;
        aOut["s"] = aData.Product;
        aOut["t"] = (int)aData.Status;
        aOut["u"] = aData.Comment;
        // Duration and ExpiresOn go in as JValue tokens holding a TimeSpan and a DateTime.
        aOut["v"] = aData.Duration;
        aOut["w"] = aData.ExpiresOn;
        aOut["x"] = aData.SerialNumber;
        aOut["y"] = aData.IsPerpetual;
        aOut["z"] = aData.IsRoaming;
        aOut["a1"] = aData.UsageLimit;
        aOut["b1"] = aData.SessionLimit;
        aOut["c1"] = aData.Tier;
        aOut["d1"] = aData.StatusCode;
        aOut["e1"] = aData.Checksum;
    }

    /// <summary>
    /// Returns a new instance and reads every property from the same literal key that WriteJson
    /// used. So ParseJson(o) after WriteJson(x, o) repeats the values of x, as far as
    /// JsonMapper.GetValue converts each token back.
    /// </summary>
    public static LicenseInfo2 ParseJson(JObject aData)
    {
        return new LicenseInfo2()
        {
            Edition = JsonMapper.GetValue<int>(aData, "a"), Build = JsonMapper.GetValue<int>(aData, "b"),
            Revision = JsonMapper.GetValue<int>(aData, "c"), Flags = JsonMapper.GetValue<int>(aData, "d"),
            ModuleCount = JsonMapper.GetValue<int>(aData, "e"), Options = JsonMapper.GetValue<int>(aData, "f"),
            IsLocked = JsonMapper.GetValue<bool>(aData, "g"), MaxUsers = JsonMapper.GetValue<int>(aData, "h"),
            Features = JsonMapper.GetValue<int[]>(aData, "i"), TrialDays = JsonMapper.GetValue<int>(aData, "j"),
            GraceDays = JsonMapper.GetValue<int>(aData, "k"), Level = JsonMapper.GetValue<int>(aData, "l"),
            IsDemo = JsonMapper.GetValue<bool>(aData, "m"), IsOffline = JsonMapper.GetValue<bool>(aData, "n"),
            KeyType = JsonMapper.GetValue<JaldeVik.KeyType>(aData, "o"),
            Owner = JsonMapper.GetValue<string>(aData, "p"), Company = JsonMapper.GetValue<string>(aData, "q"),
            Email = JsonMapper.GetValue<string>(aData, "r"), Product = JsonMapper.GetValue<string>(aData, "s"),
            Status = JsonMapper.GetValue<JaldeVik.KeyStatus>(aData, "t"),
            Comment = JsonMapper.GetValue<string>(aData, "u"), Duration = JsonMapper.GetValue<TimeSpan>(aData, "v"),
            ExpiresOn = JsonMapper.GetValue<DateTime>(aData, "w"), SerialNumber = JsonMapper.GetValue<int>(aData, "x"),
            IsPerpetual = JsonMapper.GetValue<bool>(aData, "y"), IsRoaming = JsonMapper.GetValue<bool>(aData, "z"),
            UsageLimit = JsonMapper.GetValue<int>(aData, "a1"), SessionLimit = JsonMapper.GetValue<int>(aData, "b1"),
            Tier = JsonMapper.GetValue<int>(aData, "c1"), StatusCode = JsonMapper.GetValue<int>(aData, "d1"),
            Checksum = JsonMapper.GetValue<int>(aData, "e1"),
        };
    }

    /// <summary>
    /// Fills the given instance in place rather than creating one. Keys come from
    /// ResourceStrings.GetString, not the literals WriteJson writes, so an object written by
    /// WriteJson reads back here only where those lookups yield the same names. Every property is
    /// assigned, so none of the earlier state of aData survives.
    /// </summary>
    public static void ReadJson(LicenseInfo2 aData, JObject aIn)
    {
        aData.Edition = JsonMapper.GetValue<int>(aIn, ResourceStrings.GetString(23815));
        aData.Build = JsonMapper.GetValue<int>(aIn, ResourceStrings.GetString(23809));
        aData.Revision = JsonMapper.GetValue<int>(aIn, ResourceStrings.GetString(23811));
        aData.Flags = JsonMapper.GetValue<int>(aIn, ResourceStrings.GetString(23821));
        aData.ModuleCount = JsonMapper.GetValue<int>(aIn, ResourceStrings.GetString(23823));
        aData.Options = JsonMapper.GetValue<int>(aIn, ResourceStrings.GetString(23817));
        aData.IsLocked = JsonMapper.GetValue<bool>(aIn, ResourceStrings.GetString(23819));
        aData.MaxUsers = JsonMapper.GetValue<int>(aIn, ResourceStrings.GetString(24053));
        aData.Features = JsonMapper.GetValue<int[]>(aIn, ResourceStrings.GetString(24055));
        aData.TrialDays = JsonMapper.GetValue<int>(aIn, ResourceStrings.GetString(24049));
        aData.GraceDays = JsonMapper.GetValue<int>(aIn, ResourceStrings.GetString(24051));
        aData.Level = JsonMapper.GetValue<int>(aIn, ResourceStrings.GetString(24061));
        aData.IsDemo = JsonMapper.GetValue<bool>(aIn, ResourceStrings.GetString(24063));
        aData.IsOffline = JsonMapper.GetValue<bool>(aIn, ResourceStrings.GetString(24057));
        // KeyType and Status are requested as their enum types, while WriteJson stores them as
        // plain integers.
        aData.KeyType = JsonMapper.GetValue<JaldeVik.KeyType>(aIn, ResourceStrings.GetString(24059));
        aData.Owner = JsonMapper.GetValue<string>(aIn, ResourceStrings.GetString(24037));
        aData.Company = JsonMapper.GetValue<string>(aIn, ResourceStrings.GetString(24039));
        aData.Email = JsonMapper.GetValue<string>(aIn, ResourceStrings.GetString(24033));
        aData.Product = JsonMapper.GetValue<string>(aIn, ResourceStrings.GetString(24035));
        aData.Status = JsonMapper.GetValue<JaldeVik.KeyStatus>(aIn, ResourceStrings.GetString(24021));
        aData.Comment = JsonMapper.GetValue<string>(aIn, ResourceStrings.GetString(23982));
        aData.Duration = JsonMapper.GetValue<TimeSpan>(aIn, ResourceStrings.GetString(23976));
        aData.ExpiresOn = JsonMapper.GetValue<DateTime>(aIn, ResourceStrings.GetString(23978));
        aData.SerialNumber = JsonMapper.GetValue<int>(aIn, ResourceStrings.GetString(23956));
        aData.IsPerpetual = JsonMapper.GetValue<bool>(aIn, ResourceStrings.GetString(23952));
        aData.IsRoaming = JsonMapper.GetValue<bool>(aIn, ResourceStrings.GetString(23954));
        aData.UsageLimit = JsonMapper.GetValue<int>(aIn, ResourceStrings.GetString(23964));
        aData.SessionLimit = JsonMapper.GetValue<int>(aIn, ResourceStrings.GetString(23967));
        aData.Tier = JsonMapper.GetValue<int>(aIn, ResourceStrings.GetString(23962));
        aData.StatusCode = JsonMapper.GetValue<int>(aIn, ResourceStrings.GetString(23941));
        aData.Checksum = JsonMapper.GetValue<int>(aIn, ResourceStrings.GetString(23936));
    }
}
