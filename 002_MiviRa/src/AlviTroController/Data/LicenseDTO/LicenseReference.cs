/*
 * Pairs a LicenseKey with an optional tag and maps both to and from a JObject keyed by property
 * name, with the key nested as an object through LicenseKey.WriteToJson and ReadFromJson.
 * Deserialize builds through the key-taking constructor, and Populate overwrites both properties
 * in place.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

#nullable enable

[JsonObject(MemberSerialization.OptIn)]
[JsonConverter(typeof(RegisteredJsonConverter<LicenseReference>))]
public class LicenseReference
{
	private LicenseKey? _info;
	private string? _tag;

	public LicenseReference() { }

	/// <summary>
	/// This constructor, marked for Json.NET, sets Info from key "a"; Tag is not one of its
	/// parameters.
	/// </summary>
	[JsonConstructor]
	public LicenseReference([JsonProperty("a")] LicenseKey info) => Info = info;

	[JsonProperty("a")]
	public LicenseKey? Info
	{
		get => _info;
		set => _info = value;
	}

	[JsonProperty("b")]
	public string? Tag
	{
		get => _tag;
		set => _tag = value;
	}

	public static void Serialize(LicenseReference dto, JObject jobj)
	{
		jobj[nameof(dto.Info)] = JsonMapper.ToJObject<LicenseKey>(dto.Info, LicenseKey.WriteToJson);
		jobj[nameof(dto.Tag)] = dto.Tag;
	}

	public static LicenseReference Deserialize(JObject jobj) => new LicenseReference(JsonMapper.GetObjectWith<LicenseKey>(jobj, nameof(LicenseReference.Info), LicenseKey.ReadFromJson)) {
		Tag = JsonMapper.GetValueAs<string?>(jobj, nameof(LicenseReference.Tag))
	};

	public static void Populate(LicenseReference dto, JObject jobj)
	{
		dto.Info = JsonMapper.GetObjectWith<LicenseKey>(jobj, nameof(dto.Info), LicenseKey.ReadFromJson);
		dto.Tag = JsonMapper.GetValueAs<string?>(jobj, nameof(dto.Tag));
	}
}
