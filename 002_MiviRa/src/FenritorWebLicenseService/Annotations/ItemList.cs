using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;

[JsonObject(MemberSerialization.OptIn)]
[JsonConverter(typeof(RegisteredJsonConverter<ItemList>))]
public class ItemList
{
    private string title;
    private IEnumerable<LicenseDetails> items;

    public ItemList()
    {

    }

    [JsonConstructor]
    public ItemList([JsonProperty("b")] IEnumerable<LicenseDetails> items)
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
    public IEnumerable<LicenseDetails> Items
    {
        get { return items; }
        set { items = value; }
    }

    public static void ToJsonObject(ItemList list, JObject json)
    {
        json[StringTable.egc(43659)] = list.Title;
        LicenseDetails[] itemArray = list.Items?.Cast<LicenseDetails>().ToArray();
        json[StringTable.egc(43671)] = JsonMapper.ToJArray(itemArray, LicenseDetails.ToJson);
    }

    public static ItemList FromJsonObject(JObject json)
    {
        return new ItemList(JsonMapper.GetList<LicenseDetails>(json, StringTable.egc(44483), LicenseDetails.FromJson))
        {
            Title = JsonMapper.GetValueAs<string>(json, StringTable.egc(44493))
        };
    }

    public static void PopulateItems(ItemList list, JObject json)
    {
        list.Title = JsonMapper.GetValueAs<string>(json, StringTable.egc(42146));
        list.Items = JsonMapper.GetList<LicenseDetails>(json, StringTable.egc(42164), LicenseDetails.FromJson);
    }
}
