/*
 * Holds a license claim snapshot serialized under single-letter JSON keys "a" through "l". Opt-in
 * serialization means only members marked with JsonProperty are included. Keys "b", "c" and "d"
 * come in through the JSON constructor and the rest through setters. ToJson writes every field
 * into a JObject, FromJson builds a new instance from one, and ReadInto overwrites an existing
 * instance using the same keys.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using PellaRix;

[JsonObject(MemberSerialization.OptIn)]
[JsonConverter(typeof(MappedConverter<LicenseState2>))]
public class LicenseState2
{
    public LicenseState2()
    {
    }

    /// <summary>
    /// Only the "b", "c" and "d" values are passed through the constructor; the other properties
    /// are filled in by their setters afterwards.
    /// </summary>
    [JsonConstructor]
    public LicenseState2([JsonProperty("b")] LicenseInfo4 licenseRecord, [JsonProperty("c")] ProductSettings licenseDetails, [JsonProperty("d")] LicenseData2 activation)
    {
        LicenseRecord = licenseRecord;
        LicenseDetails = licenseDetails;
        Activation = activation;
    }

    [JsonProperty("a")]
    public LicenseResourceType ResourceType { get; set; }

    [JsonProperty("b")]
    public LicenseInfo4 LicenseRecord { get; set; }

    /// <summary>
    /// Declared as an interface, but the constructor, ToJson and FromJson all handle it as
    /// ProductSettings.
    /// </summary>
    [JsonProperty("c")]
    public ILicenseInfo LicenseDetails { get; set; }

    [JsonProperty("d")]
    public ActivationRecord Activation { get; set; }

    [JsonProperty("e")]
    public Edition Limits { get; set; }

    [JsonProperty("f")]
    public LicenseData Terms { get; set; }

    [JsonProperty("g")]
    public int[] RuleIds { get; set; }

    [JsonProperty("h")]
    public DateTime LastCheck { get; set; }

    [JsonProperty("i")]
    public int ConsumptionCount { get; set; }

    [JsonProperty("j")]
    public GracePeriodState Rules { get; set; }

    [JsonProperty("k")]
    public DateTime IssuedAt { get; set; }

    [JsonProperty("l")]
    public DateTime ExpiresAt { get; set; }

    /// <summary>
    /// LicenseDetails and Activation are cast with "as", so an instance of any other implementing
    /// type is passed to the mapper as null.
    /// </summary>
    public static void ToJson(LicenseState2 _, JObject jo)
    {
        jo["a"] = (int)_.ResourceType;
        jo["b"] = JsonMapper.ToJsonObject<LicenseInfo4>(_.LicenseRecord, LicenseInfo4.ToJson);
        jo["c"] = JsonMapper.ToJsonObject<ProductSettings>(_.LicenseDetails as ProductSettings, ProductSettings.SaveToJson);
        jo["d"] = JsonMapper.ToJsonObject<LicenseData2>(_.Activation as LicenseData2, LicenseData2.ToJson);
        // Enum values are stored as their integer values, here and for "a" and "j".
        jo["e"] = (int)_.Limits;
        jo["f"] = JsonMapper.ToJsonObject<LicenseData>(_.Terms, LicenseData.WriteTo);
        // A null RuleIds becomes a JSON null; otherwise the ids are copied into a new JArray.
        jo["g"] = _.RuleIds == null ? null : new JArray(_.RuleIds.ToArray());
        jo["h"] = _.LastCheck;
        jo["i"] = _.ConsumptionCount;
        jo["j"] = (int)_.Rules;
        jo["k"] = _.IssuedAt;
        jo["l"] = _.ExpiresAt;
    }
    /// <summary>
    /// Builds the object through the constructor for "b", "c" and "d", then sets the remaining keys
    /// with an object initializer.
    /// </summary>
    public static LicenseState2 FromJson(JObject jo)
    {
        return new LicenseState2(
            JsonMapper.GetObject<LicenseInfo4>(jo, "b", LicenseInfo4.FromJson),
            JsonMapper.GetObject<ProductSettings>(jo, "c", ProductSettings.FromJson),
            JsonMapper.GetObject<LicenseData2>(jo, "d", LicenseData2.FromJson))
        {
            ResourceType = JsonMapper.GetValue<LicenseResourceType>(jo, "a"),
            Limits = JsonMapper.GetValue<Edition>(jo, "e"),
            Terms = JsonMapper.GetObject<LicenseData>(jo, "f", LicenseData.FromJObject),
            RuleIds = JsonMapper.GetValue<int[]>(jo, "g"),
            LastCheck = JsonMapper.GetValue<DateTime>(jo, "h"),
            ConsumptionCount = JsonMapper.GetValue<int>(jo, "i"),
            Rules = JsonMapper.GetValue<GracePeriodState>(jo, "j"),
            IssuedAt = JsonMapper.GetValue<DateTime>(jo, "k"),
            ExpiresAt = JsonMapper.GetValue<DateTime>(jo, "l"),
        };
    }
    /// <summary>
    /// Reads the same keys as FromJson but replaces every property on an instance that already
    /// exists instead of creating a new one.
    /// </summary>
    public static void ReadInto(LicenseState2 _, JObject jo)
    {
        _.ResourceType = JsonMapper.GetValue<LicenseResourceType>(jo, "a");
        _.LicenseRecord = JsonMapper.GetObject<LicenseInfo4>(jo, "b", LicenseInfo4.FromJson);
        _.LicenseDetails = JsonMapper.GetObject<ProductSettings>(jo, "c", ProductSettings.FromJson);
        _.Activation = JsonMapper.GetObject<LicenseData2>(jo, "d", LicenseData2.FromJson);
        _.Limits = JsonMapper.GetValue<Edition>(jo, "e");
        _.Terms = JsonMapper.GetObject<LicenseData>(jo, "f", LicenseData.FromJObject);
        _.RuleIds = JsonMapper.GetValue<int[]>(jo, "g");
        _.LastCheck = JsonMapper.GetValue<DateTime>(jo, "h");
        _.ConsumptionCount = JsonMapper.GetValue<int>(jo, "i");
        _.Rules = JsonMapper.GetValue<GracePeriodState>(jo, "j");
        _.IssuedAt = JsonMapper.GetValue<DateTime>(jo, "k");
        _.ExpiresAt = JsonMapper.GetValue<DateTime>(jo, "l");
    }
}
