using Newtonsoft.Json.Linq;
using System;

using Newtonsoft.Json;

using PellaRix;

[JsonObject(MemberSerialization.OptIn)]
[JsonConverter(typeof(MappedConverter<LicenseDetails>))]
public class LicenseDetails
{
    private LicenseInfo4 _product;
    private ProductInfo _version;
    private LicenseResourceType _resourceType;
    private int _seats;
    private int _duration;
    private int _level;

    public LicenseDetails() { }


    [JsonConstructor]
    public LicenseDetails(
    [JsonProperty("a")] LicenseInfo4 product,
    [JsonProperty("b")] ProductInfo version
    )
    {
        this.Product = product;
        this.Version = version;
    }


    [JsonProperty("a")]
    public LicenseInfo4 Product
    {
        get => _product;
        set => _product = value;
    }

    [JsonProperty("b")]
    public ProductInfo Version
    {
        get => _version;
        set => _version = value;
    }

    [JsonProperty("c")]
    public LicenseResourceType ResourceType
    {
        get => _resourceType;
        set => _resourceType = value;
    }

    [JsonProperty("d")]
    public int Seats
    {
        get => _seats;
        set => _seats = value;
    }

    [JsonProperty("e")]
    public int Duration
    {
        get => _duration;
        set => _duration = value;
    }

    [JsonProperty("f")]
    public int Level
    {
        get => _level;
        set => _level = value;
    }
    public static void WriteTo(LicenseDetails details, JObject jObject)
    {
        jObject["a"] = JsonMapper.ToJsonObject<LicenseInfo4>(details.Product, LicenseInfo4.ToJson);
        jObject["b"] = JsonMapper.ToJsonObject<ProductInfo>(details.Version, ProductInfo.Serialize);
        jObject["c"] = (int)details.ResourceType;

        jObject["d"] = details.Seats;
        jObject["e"] = details.Duration;
        jObject["f"] = details.Level;
    }

    public static LicenseDetails Create(JObject json)
    {
        LicenseDetails details = new LicenseDetails(
            JsonMapper.GetObject<LicenseInfo4>(json, "a", LicenseInfo4.FromJson),
            JsonMapper.GetObject<ProductInfo>(json, "b", ProductInfo.Deserialize))
        {
            ResourceType = JsonMapper.GetValue<LicenseResourceType>(json, "c"),
            Seats = JsonMapper.GetValue<int>(json, "d"),
            Duration = JsonMapper.GetValue<int>(json, "e"),
            Level = JsonMapper.GetValue<int>(json, "f")
        };

        return details;
    }

    public static void ReadFrom(LicenseDetails details, JObject json)
    {
        details.Product = JsonMapper.GetObject<LicenseInfo4>(json, "a", LicenseInfo4.FromJson);
        details.Version = JsonMapper.GetObject<ProductInfo>(json, "b", ProductInfo.Deserialize);
        details.ResourceType = JsonMapper.GetValue<LicenseResourceType>(json, "c");
        details.Seats = JsonMapper.GetValue<int>(json, "d");
        details.Duration = JsonMapper.GetValue<int>(json, "e");
        details.Level = JsonMapper.GetValue<int>(json, "f");
    }
}
