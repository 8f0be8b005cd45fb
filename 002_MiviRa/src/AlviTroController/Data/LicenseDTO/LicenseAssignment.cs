/*
 * Holds a license assignment (a LicenseKey plus serial, owner and note strings) and converts it to
 * and from a JObject by hand. The JsonProperty attributes declare the short keys "a" to "d", while
 * Serialize, Deserialize and Populate use the property names as JObject keys, so an object written
 * by Serialize holds "Info", "Serial" and so on rather than "a" to "d". Deserialize builds a new
 * instance through the key-taking constructor, and Populate overwrites every property of an
 * existing one.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

#nullable enable

[JsonObject(MemberSerialization.OptIn)]
[JsonConverter(typeof(RegisteredJsonConverter<LicenseAssignment>))]
public class LicenseAssignment
{
	private LicenseKey? _info;
	private string? _serial;
	private string? _owner;
	private string? _note;

	public LicenseAssignment() { }

	[JsonConstructor]
	public LicenseAssignment([JsonProperty("a")] LicenseKey info) => Info = info;

	[JsonProperty("a")]
	public LicenseKey? Info
	{
		get => _info;
		set => _info = value;
	}

	[JsonProperty("b")]
	public string? Serial
	{
		get => _serial;
		set => _serial = value;
	}

	[JsonProperty("c")]
	public string? Owner
	{
		get => _owner;
		set => _owner = value;
	}

	[JsonProperty("d")]
	public string? Note
	{
		get => _note;
		set => _note = value;
	}

	public static void Serialize(LicenseAssignment dto, JObject jobj)
	{
		// The key is not stored as a string: LicenseKey.WriteToJson turns it into its own nested
		// object.
		jobj[nameof(dto.Info)] = JsonMapper.ToJObject<LicenseKey>(dto.Info, LicenseKey.WriteToJson);
		jobj[nameof(dto.Serial)] = dto.Serial;
		jobj[nameof(dto.Owner)] = dto.Owner;
		jobj[nameof(dto.Note)] = dto.Note;
	}

	public static LicenseAssignment Deserialize(JObject jobj) => new LicenseAssignment(JsonMapper.GetObjectWith<LicenseKey>(jobj, nameof(LicenseAssignment.Info), LicenseKey.ReadFromJson)) {
		Serial = JsonMapper.GetValueAs<string?>(jobj, nameof(LicenseAssignment.Serial)),
		Owner = JsonMapper.GetValueAs<string?>(jobj, nameof(LicenseAssignment.Owner)),
		Note = JsonMapper.GetValueAs<string?>(jobj, nameof(LicenseAssignment.Note))
	};

	public static void Populate(LicenseAssignment dto, JObject jobj)
	{
		dto.Info = JsonMapper.GetObjectWith<LicenseKey>(jobj, nameof(dto.Info), LicenseKey.ReadFromJson);
		dto.Serial = JsonMapper.GetValueAs<string?>(jobj, nameof(dto.Serial));
		dto.Owner = JsonMapper.GetValueAs<string?>(jobj, nameof(dto.Owner));
		dto.Note = JsonMapper.GetValueAs<string?>(jobj, nameof(dto.Note));
	}
}
