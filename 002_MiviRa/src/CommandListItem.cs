/*
 * Holds a licence resource (subscription, owner, type and three counts) and maps it to and from
 * JSON under the short keys "a" to "f". WriteJson produces the JObject, ParseJson builds a new
 * instance from one, and FillFromJson overwrites an existing instance. All three use the same keys
 * as the JsonProperty attributes, so a key change must be made in every place at once.
 * LicenseRecord is a separate plain holder with no JSON mapping here.
 */
using System;
using PellaRix;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class LicenseRecord
{
    public string Key{ get; set; }
    public ProductCode Payload{ get; set; }
    public ProductCodeExtra Details{ get; set; }
    public DateTime IssuedAt{ get; set; }
}

/// <summary>
/// 　ライセンスとリソース情報を保持するクラス。
/// </summary>
[JsonObject(MemberSerialization.OptIn), JsonConverter(typeof(RegisteredJsonConverter<LicenseResource>))]
public class LicenseResource
{
	/// <summary>
	/// 　ライセンスとリソース情報を保持するクラスコンストラクタ。
	/// </summary>
	public LicenseResource()
	{
	}

    /// <summary>
    /// The parameters bind through the same "a" and "b" keys as the Subscription and Owner
    /// properties. The remaining properties are set separately after construction.
    /// </summary>
    [JsonConstructor]
    public LicenseResource([JsonProperty("a")]VersionInfo subscription, [JsonProperty("b")]LicenseKey owner)
    {
        Subscription = subscription;
        Owner = owner;
    }

    [JsonProperty("a")]
    public VersionInfo Subscription{ get; set; }
	[JsonProperty("b")]
	public LicenseKey Owner{ get; set; }
    /// <summary>
    /// リソースタイプ
    /// </summary>
    [JsonProperty("c")]
    public LicenseResourceType ResourceType{ get; set; }
    [JsonProperty("d")]
    public int Quantity{ get; set; }
    [JsonProperty("e")]
    public int Limit{ get; set; }
    [JsonProperty("f")]
    public int Duration { get; set; }

    /// <summary>
    /// ResourceType is written as its integer value, so reordering or renumbering the enum changes
    /// what existing JSON decodes to.
    /// </summary>
    public static void WriteJson(LicenseResource self, JObject result)
    {
        result["a"] = JsonMapper.ToJObject<VersionInfo>(self.Subscription, VersionInfo.ToJson);
        result["b"] = JsonMapper.ToJObject<LicenseKey>(self.Owner, LicenseKey.WriteToJson);
        result["c"] = (int)self.ResourceType;
        result["d"] = self.Quantity;
        result["e"] = self.Limit;
        result["f"] = self.Duration;
    }
    /// <summary>
    /// Subscription and Owner go through the constructor and the four scalars through the
    /// initializer, with keys matching WriteJson one to one.
    /// </summary>
    public static LicenseResource ParseJson(JObject jObject)
    {
        var subscription = JsonMapper.GetObjectWith<VersionInfo>(jObject, "a", VersionInfo.FromJson);
        var owner = JsonMapper.GetObjectWith<LicenseKey>(jObject, "b", LicenseKey.ReadFromJson);
        return new LicenseResource(subscription, owner)
        {
            ResourceType = JsonMapper.GetValueAs<LicenseResourceType>(jObject, "c"),
            Quantity = JsonMapper.GetValueAs<int>(jObject, "d"),
            Limit = JsonMapper.GetValueAs<int>(jObject, "e"),
            Duration = JsonMapper.GetValueAs<int>(jObject, "f"),
        };
    }

    /// <summary>
    /// Sets the same six members as ParseJson, but on an existing instance, so any member missing
    /// from the JSON is overwritten rather than kept.
    /// </summary>
    public static void FillFromJson(LicenseResource self, JObject jObject)
    {
        self.Subscription = JsonMapper.GetObjectWith<VersionInfo>(jObject, "a", VersionInfo.FromJson);
        self.Owner = JsonMapper.GetObjectWith<LicenseKey>(jObject, "b", LicenseKey.ReadFromJson);
        self.ResourceType = JsonMapper.GetValueAs<LicenseResourceType>(jObject, "c");
        self.Quantity = JsonMapper.GetValueAs<int>(jObject, "d");
        self.Limit = JsonMapper.GetValueAs<int>(jObject, "e");
        self.Duration = JsonMapper.GetValueAs<int>(jObject, "f");
    }
}
