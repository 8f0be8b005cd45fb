/*
 * Defines a product catalog and a client record that, like the license models, carry one-letter
 * Newtonsoft wire names alongside static ToJson, FromJson and PopulateFrom methods. These methods
 * move data through a JObject using keys from ResourceStrings. ProductCatalog passes its two
 * collections to ProductGroup and LicenseResource3, and ClientInfo nests a ProductInfo through
 * that type's Serialize and Deserialize.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Text;

/// <summary>
/// Both collections arrive through the JsonConstructor; only Title is set afterwards by its setter.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
[JsonConverter(typeof(MappedConverter<ProductCatalog>))]
public class ProductCatalog
{
    public ProductCatalog() {
    }

    /// <summary>
    /// Binds the two parameters to wire names "b" and "c", so the collections are in place before
    /// Title is assigned.
    /// </summary>
    [JsonConstructor]
    public ProductCatalog([JsonProperty("b")] IEnumerable<ProductGroup> items, [JsonProperty("c")] IEnumerable<LicenseResource3> groups) {
        Items = items;
        Groups = groups;
    }

    [JsonProperty("a")]
    public string Title { get; set; }

    [JsonProperty("b")]
    public IEnumerable<ProductGroup> Items { get; set; }

    [JsonProperty("c")]
    public IEnumerable<LicenseResource3> Groups { get; set; }

    /// <summary>
    /// Writes Title, then each collection through its element type's ToJson. ToArray enumerates a
    /// lazy sequence once, and a null collection passes null to ToJsonArray.
    /// </summary>
    public static void ToJson(ProductCatalog catalog, JObject json) {
        json[ResourceStrings.GetString(14836)] = catalog.Title;
        json[ResourceStrings.GetString(14832)] = JsonMapper.ToJsonArray<ProductGroup>(catalog.Items?.ToArray(), ProductGroup.ToJson);
        json[ResourceStrings.GetString(14834)] = JsonMapper.ToJsonArray<LicenseResource3>(catalog.Groups?.ToArray(), LicenseResource3.ToJson);
    }

    public static ProductCatalog FromJson(JObject json) {
        return new ProductCatalog(
            JsonMapper.GetList<ProductGroup>(json, ResourceStrings.GetString(14844), ProductGroup.FromJson),
            JsonMapper.GetList<LicenseResource3>(json, ResourceStrings.GetString(14846), LicenseResource3.FromJson)) {
            Title = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(14840))
        };
    }

    /// <summary>
    /// Replaces Title and both collections on an existing instance; the old lists are discarded,
    /// not merged.
    /// </summary>
    public static void PopulateFrom(ProductCatalog catalog, JObject json) {
        catalog.Title = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(14821));
        catalog.Items = JsonMapper.GetList<ProductGroup>(json, ResourceStrings.GetString(14803), ProductGroup.FromJson);
        catalog.Groups = JsonMapper.GetList<LicenseResource3>(json, ResourceStrings.GetString(14813), LicenseResource3.FromJson);
    }
}

/// <summary>
/// Wraps a ProductInfo under wire name "a", which its JsonConstructor binds, together with three
/// plain strings.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
[JsonConverter(typeof(MappedConverter<ClientInfo>))]
public class ClientInfo
{
    public ClientInfo() {
    }

    [JsonConstructor]
    public ClientInfo([JsonProperty("a")] ProductInfo machine) {
        Machine = machine;
    }

    [JsonProperty("a")]
    public ProductInfo Machine { get; set; }

    [JsonProperty("b")]
    public string Label { get; set; }

    [JsonProperty("c")]
    public string Email { get; set; }

    [JsonProperty("d")]
    public string Tag { get; set; }

    /// <summary>
    /// Machine is written as a nested object built by ProductInfo.Serialize, not as flat keys in
    /// this JObject.
    /// </summary>
    public static void ToJson(ClientInfo client, JObject json) {
        json[ResourceStrings.GetString(14815)] = JsonMapper.ToJsonObject<ProductInfo>(client.Machine, ProductInfo.Serialize);
        json[ResourceStrings.GetString(14809)] = client.Label;
        json[ResourceStrings.GetString(14811)] = client.Email;
        json[ResourceStrings.GetString(14789)] = client.Tag;
    }

    public static ClientInfo FromJson(JObject json) {
        return new ClientInfo(JsonMapper.GetObject<ProductInfo>(json, ResourceStrings.GetString(14791), ProductInfo.Deserialize)) {
            Label = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(14785)),
            Email = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(14787)),
            Tag = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(14743))
        };
    }

    /// <summary>
    /// Rebuilds Machine through ProductInfo.Deserialize and replaces the reference held on the
    /// instance, then overwrites the three strings.
    /// </summary>
    public static void PopulateFrom(ClientInfo client, JObject json) {
        client.Machine = JsonMapper.GetObject<ProductInfo>(json, ResourceStrings.GetString(14737), ProductInfo.Deserialize);
        client.Label = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(14739));
        client.Email = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(14749));
        client.Tag = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(14745));
    }
}
