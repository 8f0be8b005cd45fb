/*
 * Holds a titled bundle of ItemList permissions and LicenseRule rules, and copies it to and from a
 * JObject keyed by property name. Each sequence is written through its element type's own
 * converter and read back through JsonMapper.GetList with the matching parser. Deserialize passes
 * both lists to the constructor and sets Title afterwards, whereas Populate replaces all three
 * properties on an existing object.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

#nullable enable

[JsonObject(MemberSerialization.OptIn)]
[JsonConverter(typeof(MappedConverter<LicenseBundle2>))]
public class LicenseBundle2
{
	private string? _title;
	private IEnumerable<ItemList>? _permissions;
	private IEnumerable<LicenseRule>? _rules;

	public LicenseBundle2() { }

	[JsonConstructor]
	public LicenseBundle2([JsonProperty("b")] IEnumerable<ItemList> permissions, [JsonProperty("c")] IEnumerable<LicenseRule> rules)
	{
		Permissions = permissions;
		Rules = rules;
	}

	[JsonProperty("a")]
	public string? Title
	{
		get => _title;
		set => _title = value;
	}

	[JsonProperty("b")]
	public IEnumerable<ItemList>? Permissions
	{
		get => _permissions;
		set => _permissions = value;
	}

	[JsonProperty("c")]
	public IEnumerable<LicenseRule>? Rules
	{
		get => this._rules;
		set => this._rules = value;
	}

	public static void Serialize(LicenseBundle2 dto, JObject jobj)
	{
		jobj[nameof(dto.Title)] = dto.Title;
		// When Permissions is null, the null-conditional passes null to the mapper. Otherwise Cast
		// and ToArray copy the sequence into an array first, so a lazy sequence is enumerated once
		// here.
		jobj[nameof(dto.Permissions)] = JsonMapper.ToJsonArray<ItemList>(dto.Permissions?.Cast<ItemList>().ToArray(), ItemList.ToJsonObject);
		jobj[nameof(dto.Rules)] = JsonMapper.ToJsonArray<LicenseRule>(dto.Rules?.Cast<LicenseRule>().ToArray(), LicenseRule.ToJson);
	}

	public static LicenseBundle2 Deserialize(JObject jobj) => new LicenseBundle2(
		JsonMapper.GetList<ItemList>(jobj, nameof(LicenseBundle2.Permissions), ItemList.FromJsonObject),
		JsonMapper.GetList<LicenseRule>(jobj, nameof(LicenseBundle2.Rules), LicenseRule.FromJson)) {
		Title = JsonMapper.GetValue<string?>(jobj, nameof(LicenseBundle2.Title))
	};

	public static void Populate(LicenseBundle2 dto, JObject jobj)
	{
		dto.Title = JsonMapper.GetValue<string?>(jobj, nameof(dto.Title));
		dto.Permissions = JsonMapper.GetList<ItemList>(jobj, nameof(dto.Permissions), ItemList.FromJsonObject);
		dto.Rules = JsonMapper.GetList<LicenseRule>(jobj, nameof(dto.Rules), LicenseRule.FromJson);
	}
}
