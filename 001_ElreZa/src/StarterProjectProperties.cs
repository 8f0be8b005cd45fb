/*
 * Holds items that are deserialized from JSON through ItemJsonConverter.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

public class ItemCollection
{
    [JsonConverter(typeof(ItemJsonConverter))]
    public IEnumerable<LicenseInfo> Items { get; set; }
	
	public ItemCollection()
	{
	}
}
