/*
 * Pairs a name with a collection of LicenseResource3 entries and maps it to and from a JObject,
 * handing each entry to LicenseResource3's ToJson and FromJson so the nested format is defined
 * there.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;

[JsonObject(MemberSerialization.OptIn)]
[JsonConverter(typeof(MappedConverter<ProductGroup>))]
public class ProductGroup
{
    public ProductGroup()
    {
    }

    [JsonConstructor]
    public ProductGroup(
        [JsonProperty("b")] IEnumerable<LicenseResource3> items) : this()
    {
        Items = items;
    }

    [JsonProperty("a")]
    public string Name { get; set; }

    [JsonProperty("b")]
    public IEnumerable<LicenseResource3> Items { get; set; }

    public static void ToJson(ProductGroup obj, JObject jo)
    {
        jo[nameof(obj.Name)] = obj.Name;
        // ToArray enumerates the items once; a null Items is passed on as null.
        jo[nameof(obj.Items)] = JsonMapper.ToJsonArray<LicenseResource3>(obj.Items?.ToArray(), LicenseResource3.ToJson);
    }

    public static ProductGroup FromJson(JObject jo)
    {
        return new ProductGroup(
            JsonMapper.GetList<LicenseResource3>(jo, nameof(Items), LicenseResource3.FromJson))
        {
            Name = JsonMapper.GetValue<string>(jo, nameof(Name)),
        };
    }

    public static void Populate(ProductGroup obj, JObject jo)
    {
        obj.Name = JsonMapper.GetValue<string>(jo, nameof(Name));
        // The whole collection is replaced with freshly decoded entries; existing items are not
        // updated in place.
        obj.Items = JsonMapper.GetList<LicenseResource3>(jo, nameof(Items), LicenseResource3.FromJson);
    }
}
