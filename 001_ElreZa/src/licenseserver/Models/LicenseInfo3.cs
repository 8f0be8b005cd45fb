/*
 * Holds one license record (a code, a LicenseStatus, a level, an owning ProductInfo, LicenseInfo4
 * terms, host, tag and three timestamps) and converts it to and from a Newtonsoft JObject by hand.
 * ToJson writes each property under its C# property name, and FromJson and Populate read the same
 * names back, so the three must change together when a property is added or renamed. Owner and
 * Terms are handed to ProductInfo's and LicenseInfo4's own converters through JsonMapper. FromJson
 * builds a new instance, while Populate overwrites an existing one.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

[JsonObject(MemberSerialization.OptIn)]
[JsonConverter(typeof(MappedConverter<LicenseInfo3>))]
public class LicenseInfo3 : FeatureEntry
{
    public LicenseInfo3()
    {
    }

    /// <summary>
    /// Owner and Terms arrive through this constructor under the short attribute keys "e" and "j";
    /// every other property is filled by its setter after construction.
    /// </summary>
    [JsonConstructor]
    public LicenseInfo3(
        [JsonProperty("e")] ProductInfo owner,
        [JsonProperty("j")] LicenseInfo4 terms) : this()
    {
        Owner = owner;
        Terms = terms;
    }

    [JsonProperty("a")]
    public string Code { get; set; }

    [JsonProperty("i")]
    public LicenseStatus Kind { get; set; }

    [JsonProperty("b")]
    public int Level { get; set; }

    [JsonProperty("e")]
    public ProductInfo Owner { get; set; }

    [JsonProperty("j")]
    public LicenseInfo4 Terms { get; set; }

    [JsonProperty("f")]
    public string Host { get; set; }

    [JsonProperty("g")]
    public string Tag { get; set; }

    [JsonProperty("c")]
    public DateTime IssuedAt { get; set; }

    [JsonProperty("d")]
    public DateTime ExpiresAt { get; set; }

    [JsonProperty("h")]
    public DateTime LastChecked { get; set; }

    /// <summary>
    /// The keys come from nameof, so they are property names such as "Code", not the short
    /// attribute keys such as "a". Only the ten properties declared in this class are written.
    /// </summary>
    public static void ToJson(LicenseInfo3 obj, JObject jo)
    {
        jo[nameof(obj.Code)] = obj.Code;
        // The enum is stored as its integer value, and FromJson and Populate read it back through
        // GetValue<LicenseStatus>.
        jo[nameof(obj.Kind)] = (int)obj.Kind;
        jo[nameof(obj.Level)] = obj.Level;
        jo[nameof(obj.Owner)] = JsonMapper.ToJsonObject<ProductInfo>(obj.Owner, ProductInfo.Serialize);
        jo[nameof(obj.Terms)] = JsonMapper.ToJsonObject<LicenseInfo4>(obj.Terms, LicenseInfo4.ToJson);
        jo[nameof(obj.Host)] = obj.Host;
        jo[nameof(obj.Tag)] = obj.Tag;
        jo[nameof(obj.IssuedAt)] = obj.IssuedAt;
        jo[nameof(obj.ExpiresAt)] = obj.ExpiresAt;
        jo[nameof(obj.LastChecked)] = obj.LastChecked;
    }

    public static LicenseInfo3 FromJson(JObject jo)
    {
        // Owner and Terms are decoded first and passed to the constructor, and the initializer
        // then sets the remaining eight properties from the same JObject.
        return new LicenseInfo3(
            JsonMapper.GetObject<ProductInfo>(jo, nameof(Owner), ProductInfo.Deserialize),
            JsonMapper.GetObject<LicenseInfo4>(jo, nameof(Terms), LicenseInfo4.FromJson))
        {
            Code = JsonMapper.GetValue<string>(jo, nameof(Code)),
            Kind = JsonMapper.GetValue<LicenseStatus>(jo, nameof(Kind)),
            Level = JsonMapper.GetValue<int>(jo, nameof(Level)),
            Host = JsonMapper.GetValue<string>(jo, nameof(Host)),
            Tag = JsonMapper.GetValue<string>(jo, nameof(Tag)),
            IssuedAt = JsonMapper.GetValue<DateTime>(jo, nameof(IssuedAt)),
            ExpiresAt = JsonMapper.GetValue<DateTime>(jo, nameof(ExpiresAt)),
            LastChecked = JsonMapper.GetValue<DateTime>(jo, nameof(LastChecked)),
        };
    }

    /// <summary>
    /// Unlike FromJson, this keeps the caller's instance and assigns all ten properties, so any
    /// value already on obj is replaced by whatever JsonMapper returns for that key.
    /// </summary>
    public static void Populate(LicenseInfo3 obj, JObject jo)
    {
        obj.Code = JsonMapper.GetValue<string>(jo, nameof(Code));
        obj.Kind = JsonMapper.GetValue<LicenseStatus>(jo, nameof(Kind));
        obj.Level = JsonMapper.GetValue<int>(jo, nameof(Level));
        obj.Owner = JsonMapper.GetObject<ProductInfo>(jo, nameof(Owner), ProductInfo.Deserialize);
        obj.Terms = JsonMapper.GetObject<LicenseInfo4>(jo, nameof(Terms), LicenseInfo4.FromJson);
        obj.Host = JsonMapper.GetValue<string>(jo, nameof(Host));
        obj.Tag = JsonMapper.GetValue<string>(jo, nameof(Tag));
        obj.IssuedAt = JsonMapper.GetValue<DateTime>(jo, nameof(IssuedAt));
        obj.ExpiresAt = JsonMapper.GetValue<DateTime>(jo, nameof(ExpiresAt));
        obj.LastChecked = JsonMapper.GetValue<DateTime>(jo, nameof(LastChecked));
    }
}
