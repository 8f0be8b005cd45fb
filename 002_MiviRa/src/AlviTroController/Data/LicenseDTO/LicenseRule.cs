using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using PellaRix;

/// <summary>
/// One licence resource of the server's status (users, printers, e-outputs): its key data, its usages
/// and its counters. The client's side of the server's LicenseResource3, under the same JSON keys.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
[JsonConverter(typeof(MappedConverter<LicenseRule>))]
public class LicenseRule
{
	public LicenseRule() { }

	[JsonConstructor]
	public LicenseRule([JsonProperty("c")] LicenseDetailInfo resource, [JsonProperty("d")] IEnumerable<CacheItem> features)
	{
		Resource = resource;
		Features = features;
	}

	[JsonProperty("a")] public string Name { get; set; }
	[JsonProperty("h")] public LicenseResourceType ResourceType { get; set; }
	[JsonProperty("c")] public LicenseDetailInfo Resource { get; set; }
	[JsonProperty("d")] public IEnumerable<CacheItem> Features { get; set; } = Enumerable.Empty<CacheItem>();
	[JsonProperty("e")] public int[] QuotaLevels { get; set; }
	[JsonProperty("f")] public int[] ExtraQuotaLevels { get; set; }
	[JsonProperty("q")] public int[] Regions { get; set; }
	[JsonProperty("j")] public int ExpiryDay { get; set; }
	[JsonProperty("k")] public int Flags { get; set; }
	[JsonProperty("l")] public int GraceDays { get; set; }
	[JsonProperty("n")] public GracePeriodState GracePeriod { get; set; }

	public static void ToJson(LicenseRule rule, JObject json)
	{
		json["Name"] = rule.Name;
		json["ResourceType"] = (int)rule.ResourceType;
		json["Limits"] = JsonMapper.ToJsonObject(rule.Resource, LicenseDetailInfo.CopyToJson);
		json["Quotas"] = JsonMapper.ToJsonArray(rule.Features?.ToArray(), CacheItem.ToJson);
		json["Ids"] = rule.QuotaLevels != null ? new JArray(rule.QuotaLevels) : null;
		json["Categories"] = rule.ExtraQuotaLevels != null ? new JArray(rule.ExtraQuotaLevels) : null;
		json["Flags"] = rule.Regions != null ? new JArray(rule.Regions) : null;
		json["Priority"] = rule.ExpiryDay;
		json["Capacity"] = rule.Flags;
		json["Usage"] = rule.GraceDays;
		json["Level"] = (int)rule.GracePeriod;
	}

	public static LicenseRule FromJson(JObject json)
	{
		var rule = new LicenseRule();
		ReadInto(rule, json);
		return rule;
	}

	public static void ReadInto(LicenseRule rule, JObject json)
	{
		rule.Name = JsonMapper.GetValue<string>(json, "Name");
		rule.ResourceType = JsonMapper.GetValue<LicenseResourceType>(json, "ResourceType");
		rule.Resource = JsonMapper.GetObject(json, "Limits", LicenseDetailInfo.ReadFromJson);
		rule.Features = JsonMapper.GetList(json, "Quotas", CacheItem.FromJson) ?? Enumerable.Empty<CacheItem>();
		rule.QuotaLevels = JsonMapper.GetValue<int[]>(json, "Ids");
		rule.ExtraQuotaLevels = JsonMapper.GetValue<int[]>(json, "Categories");
		rule.Regions = JsonMapper.GetValue<int[]>(json, "Flags");
		rule.ExpiryDay = JsonMapper.GetValue<int>(json, "Priority");
		rule.Flags = JsonMapper.GetValue<int>(json, "Capacity");
		rule.GraceDays = JsonMapper.GetValue<int>(json, "Usage");
		rule.GracePeriod = JsonMapper.GetValue<GracePeriodState>(json, "Level");
	}
}
