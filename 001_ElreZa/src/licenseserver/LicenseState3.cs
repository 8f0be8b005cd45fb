/*
 * Carries one license resource's persisted state: its key, product, policy, edition, rules, usage
 * data, seats, grace-period tier and three timestamps, all held as plain get/set properties. It
 * can be turned into JSON and back in two ways. The first is Newtonsoft attributes with
 * single-letter property names and a custom converter. The second is three static helpers.
 * Serialize writes every property into a caller-supplied JObject. Parse builds a new instance from
 * a JObject. FillFrom overwrites every property of an existing instance. All three helpers take
 * their JSON key names from ResourceStrings lookups rather than from the attribute names.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PellaRix;

/// <summary>
/// Under opt-in member serialization Newtonsoft considers only members marked with JsonProperty.
/// The class-level JsonConverter attribute routes conversion of this type through MappedConverter.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
[JsonConverter(typeof(MappedConverter<LicenseState3>))]
public class LicenseState3
{
    private LicenseResourceType _ResourceType;
    private LicenseInfo4 _Key;
    private ILicenseInfo _Product;
    private ActivationRecord _Policy;
    private Edition _Edition;
    private LicenseSummary[] _Rules;
    private LicenseData _Usage;
    private int[] _Seats;
    private DateTime _IssuedAt;
    private GracePeriodState _Tier;
    private DateTime _ExpiresAt;
    private DateTime _CheckedAt;

    public LicenseState3()
    {
    }

    /// <summary>
    /// Newtonsoft uses this constructor when it creates the object itself, matching parameters to
    /// the JSON names "a", "b" and "c". The parameters are typed ProductSettings and LicenseData2,
    /// while the properties are typed ILicenseInfo and ActivationRecord, so these concrete types
    /// are accepted through their wider property types.
    /// </summary>
    [JsonConstructor]
    public LicenseState3([JsonProperty("a")] LicenseInfo4 key,
                         [JsonProperty("b")] ProductSettings product,
                         [JsonProperty("c")] LicenseData2 policy)
    {
        Key = key;
        Product = product;
        Policy = policy;
    }

    [JsonProperty("i")]
    public LicenseResourceType ResourceType
    {
        get { return _ResourceType; }
        set { _ResourceType = value; }
    }

    [JsonProperty("a")]
    public LicenseInfo4 Key
    {
        get { return _Key; }
        set { _Key = value; }
    }

    [JsonProperty("b")]
    public ILicenseInfo Product
    {
        get { return _Product; }
        set { _Product = value; }
    }

    [JsonProperty("c")]
    public ActivationRecord Policy
    {
        get { return _Policy; }
        set { _Policy = value; }
    }

    [JsonProperty("d")]
    public Edition Edition
    {
        get { return _Edition; }
        set { _Edition = value; }
    }

    [JsonProperty("e")]
    public LicenseSummary[] Rules
    {
        get { return _Rules; }
        set { _Rules = value; }
    }

    [JsonProperty("g")]
    public LicenseData Usage
    {
        get { return _Usage; }
        set { _Usage = value; }
    }

    [JsonProperty("h")]
    public int[] Seats
    {
        get { return _Seats; }
        set { _Seats = value; }
    }

    [JsonProperty("j")]
    public DateTime IssuedAt
    {
        get { return _IssuedAt; }
        set { _IssuedAt = value; }
    }

    [JsonProperty("k")]
    public GracePeriodState Tier
    {
        get { return _Tier; }
        set { _Tier = value; }
    }

    [JsonProperty("l")]
    public DateTime ExpiresAt
    {
        get { return _ExpiresAt; }
        set { _ExpiresAt = value; }
    }

    [JsonProperty("m")]
    public DateTime CheckedAt
    {
        get { return _CheckedAt; }
        set { _CheckedAt = value; }
    }

    /// <summary>
    /// Fills the given JObject in place and returns nothing, so the caller owns the object and can
    /// add further keys afterwards. PrinterLicense.Persist uses it this way and then adds one extra
    /// key.
    /// </summary>
    public static void Serialize(LicenseState3 state, JObject json)
    {
        // The enum values ResourceType, Edition and Tier are stored as their int values. The
        // DateTime properties are assigned directly as JSON date values.
        json[ResourceStrings.GetString(6907)] = (int)state.ResourceType;
        json[ResourceStrings.GetString(6482)] = JsonMapper.ToJsonObject<LicenseInfo4>(state.Key, LicenseInfo4.ToJson);
        // The "as" casts pass null onward whenever Product is not a ProductSettings or Policy is
        // not a LicenseData2.
        json[ResourceStrings.GetString(6492)] = JsonMapper.ToJsonObject<ProductSettings>(state.Product as ProductSettings, ProductSettings.SaveToJson);
        json[ResourceStrings.GetString(6494)] = JsonMapper.ToJsonObject<LicenseData2>(state.Policy as LicenseData2, LicenseData2.ToJson);
        json[ResourceStrings.GetString(6488)] = (int)state.Edition;
        // A null Rules array passes through as null because of the null-conditional operator.
        // Otherwise the array is cast element by element into a new array before it is mapped.
        json[ResourceStrings.GetString(6490)] = JsonMapper.ToJsonArray<LicenseSummary>(state.Rules?.Cast<LicenseSummary>().ToArray(), LicenseSummary.ToJson);
        json[ResourceStrings.GetString(6610)] = JsonMapper.ToJsonObject<LicenseData>(state.Usage, LicenseData.WriteTo);
        // A null Seats array is written as a JSON null. Otherwise its values are copied into a new
        // JArray.
        json[ResourceStrings.GetString(6620)] = state.Seats != null ? new JArray(state.Seats.ToArray()) : null;
        json[ResourceStrings.GetString(6581)] = state.IssuedAt;
        json[ResourceStrings.GetString(6288)] = (int)state.Tier;
        json[ResourceStrings.GetString(6290)] = state.ExpiresAt;
        json[ResourceStrings.GetString(6302)] = state.CheckedAt;
    }

    /// <summary>
    /// Key, Product and Policy go through the JSON constructor. The remaining properties are set in
    /// the object initializer after construction.
    /// </summary>
    public static LicenseState3 Parse(JObject json)
    {
        return new LicenseState3(JsonMapper.GetObject<LicenseInfo4>(json, ResourceStrings.GetString(1813), LicenseInfo4.FromJson),
                                 JsonMapper.GetObject<ProductSettings>(json, ResourceStrings.GetString(1815), ProductSettings.FromJson),
                                 JsonMapper.GetObject<LicenseData2>(json, ResourceStrings.GetString(1809), LicenseData2.FromJson))
        {
            ResourceType = JsonMapper.GetValue<LicenseResourceType>(json, ResourceStrings.GetString(1811)),
            Edition = JsonMapper.GetValue<Edition>(json, ResourceStrings.GetString(1821)),
            Rules = JsonMapper.GetList<LicenseSummary>(json, ResourceStrings.GetString(1823), LicenseSummary.FromJson).ToArray(),
            Usage = JsonMapper.GetObject<LicenseData>(json, ResourceStrings.GetString(1807), LicenseData.FromJObject),
            Seats = JsonMapper.GetValue<int[]>(json, ResourceStrings.GetString(2028)),
            IssuedAt = JsonMapper.GetValue<DateTime>(json, ResourceStrings.GetString(1961)),
            Tier = JsonMapper.GetValue<GracePeriodState>(json, ResourceStrings.GetString(1963)),
            ExpiresAt = JsonMapper.GetValue<DateTime>(json, ResourceStrings.GetString(1947)),
            CheckedAt = JsonMapper.GetValue<DateTime>(json, ResourceStrings.GetString(1925))
        };
    }

    /// <summary>
    /// Overwrites every property of the existing instance, including Key, Product and Policy,
    /// instead of creating a new object. The JSON key names here come from different resource ids
    /// than those used in Parse.
    /// </summary>
    public static void FillFrom(LicenseState3 state, JObject json)
    {
        state.ResourceType = JsonMapper.GetValue<LicenseResourceType>(json, ResourceStrings.GetString(1636));
        state.Key = JsonMapper.GetObject<LicenseInfo4>(json, ResourceStrings.GetString(1632), LicenseInfo4.FromJson);
        state.Product = JsonMapper.GetObject<ProductSettings>(json, ResourceStrings.GetString(2464), ProductSettings.FromJson);
        state.Policy = JsonMapper.GetObject<LicenseData2>(json, ResourceStrings.GetString(2058), LicenseData2.FromJson);
        state.Edition = JsonMapper.GetValue<Edition>(json, ResourceStrings.GetString(2292));
        state.Rules = JsonMapper.GetList<LicenseSummary>(json, ResourceStrings.GetString(2294), LicenseSummary.FromJson).ToArray();
        state.Usage = JsonMapper.GetObject<LicenseData>(json, ResourceStrings.GetString(2288), LicenseData.FromJObject);
        state.Seats = JsonMapper.GetValue<int[]>(json, ResourceStrings.GetString(2298));
        state.IssuedAt = JsonMapper.GetValue<DateTime>(json, ResourceStrings.GetString(14664));
        state.Tier = JsonMapper.GetValue<GracePeriodState>(json, ResourceStrings.GetString(14600));
        state.ExpiresAt = JsonMapper.GetValue<DateTime>(json, ResourceStrings.GetString(14602));
        state.CheckedAt = JsonMapper.GetValue<DateTime>(json, ResourceStrings.GetString(14838));
    }
}
