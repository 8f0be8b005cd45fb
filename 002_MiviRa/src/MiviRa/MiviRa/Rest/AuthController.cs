/*
 * SessionState tracks a sequence number, an event code, a level, retry and attempt counts and an
 * active flag. Each field has a short JSON name, and static helpers copy them to and from a
 * JObject using keys from StringTable.egc. The constructor seeds Retries from
 * LicenseInterop.NativeGetKeyState, so every construction makes that native call. FromJson later
 * overwrites Retries with the stored value, while PopulateFromJson changes an existing object
 * without calling the constructor.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

[JsonObject(MemberSerialization.OptIn), JsonConverter(typeof(RegisteredJsonConverter<SessionState>))]
public class SessionState
{
	/// <summary>
	/// JsonConstructor makes Newtonsoft use this constructor when it builds instances, so Retries
	/// first gets its value from the native call.
	/// </summary>
	[JsonConstructor]
	public SessionState()
	{
		Retries = LicenseInterop.NativeGetKeyState();
	}
	/// <summary>
	/// Sequence is declared first but is named "f", while the other five properties use "a" to "e".
	/// </summary>
	[JsonProperty("f")]
	public int Sequence { get; set; }
	/// <summary>
	/// Credentials and Session are enums, and ToJson stores both as integers.
	/// </summary>
	[JsonProperty("a")]
	public LicenseEventCode Credentials { get; set; }
	[JsonProperty("b")]
	public LicenseLevel Session { get; set; }
	[JsonProperty("c")]
	public int Retries { get; set; }
	[JsonProperty("d")]
	public int Attempts { get; set; }
	[JsonProperty("e")]
	public bool IsActive { get; set; }

	public static void ToJson(SessionState state, JObject json)
	{
		json[StringTable.egc(38567)] = state.Sequence;
		json[StringTable.egc(38565)] = (int)state.Credentials;
		json[StringTable.egc(38563)] = (int)state.Session;
		json[StringTable.egc(38504)] = state.Retries;
		json[StringTable.egc(43693)] = state.Attempts;
		json[StringTable.egc(43577)] = state.IsActive;
	}

	public static SessionState FromJson(JObject json)
	{
		// The object initializer runs after the constructor, so the Retries read from JSON
		// replaces the value the native call set.
		return new SessionState()
		{
			Sequence = JsonMapper.GetValueAs<int>(json, StringTable.egc(44485)),
			Credentials = JsonMapper.GetValueAs<LicenseEventCode>(json, StringTable.egc(44807)),
			Session = JsonMapper.GetValueAs<LicenseLevel>(json, StringTable.egc(44805)),
			Retries = JsonMapper.GetValueAs<int>(json, StringTable.egc(44828)),
			Attempts = JsonMapper.GetValueAs<int>(json, StringTable.egc(44728)),
			IsActive = JsonMapper.GetValueAs<bool>(json, StringTable.egc(44610))
		};
	}

	/// <summary>
	/// No constructor runs here, so the native key-state call is skipped and all six properties
	/// take their values from the JSON.
	/// </summary>
	public static void PopulateFromJson(SessionState state, JObject json)
	{
		state.Sequence = JsonMapper.GetValueAs<int>(json, StringTable.egc(44628));
		state.Credentials = JsonMapper.GetValueAs<LicenseEventCode>(json, StringTable.egc(44648));
		state.Session = JsonMapper.GetValueAs<LicenseLevel>(json, StringTable.egc(44572));
		state.Retries = JsonMapper.GetValueAs<int>(json, StringTable.egc(44568));
		state.Attempts = JsonMapper.GetValueAs<int>(json, StringTable.egc(47148));
		state.IsActive = JsonMapper.GetValueAs<bool>(json, StringTable.egc(47159));
	}
}
