/*
 * Holds a title and a sequence of LicenseRule items and maps them to and from a JObject.
 * ToJsonObject writes both values, FromJsonObject builds a new instance with the items passed to
 * the constructor and the title set afterward, and PopulateItems overwrites both on an existing
 * instance.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// OptIn limits default serialization to the JsonProperty-tagged members, and the class-level
/// attribute hands this type to MappedConverter&lt;ItemList&gt;.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
[JsonConverter(typeof(MappedConverter<ItemList>))]
public class ItemList
{
    private string title;
    private IEnumerable<LicenseRule> items;

    public ItemList()
    {

    }

    [JsonConstructor]
    public ItemList([JsonProperty("b")] IEnumerable<LicenseRule> items)
    {
        Items = items;
    }

    [JsonProperty("a")]
    public string Title
    {
        get { return title; }
        set { title = value; }
    }

    [JsonProperty("b")]
    public IEnumerable<LicenseRule> Items
    {
        get { return items; }
        set { items = value; }
    }

    public static void ToJsonObject(ItemList list, JObject json)
    {
        json[StringTable.egc(43659)] = list.Title;
        // A null Items gives a null array; otherwise the sequence is enumerated once and copied
        // into a new array.
        LicenseRule[] itemArray = list.Items?.Cast<LicenseRule>().ToArray();
        json[StringTable.egc(43671)] = JsonMapper.ToJsonArray(itemArray, LicenseRule.ToJson);
    }

    public static ItemList FromJsonObject(JObject json)
    {
        return new ItemList(JsonMapper.GetList<LicenseRule>(json, StringTable.egc(44483), LicenseRule.FromJson))
        {
            Title = JsonMapper.GetValue<string>(json, StringTable.egc(44493))
        };
    }

    public static void PopulateItems(ItemList list, JObject json)
    {
        list.Title = JsonMapper.GetValue<string>(json, StringTable.egc(42146));
        list.Items = JsonMapper.GetList<LicenseRule>(json, StringTable.egc(42164), LicenseRule.FromJson);
    }
}
