/*
 * Records one license operation: a key, machine and user identifiers, an operation name, a detail
 * string and an int timestamp. The four-argument constructor fills these from a LicenseKey and a
 * commit time. Serialize, Deserialize and Populate copy all six values to and from a JObject under
 * the property names.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

#nullable enable

[JsonObject(MemberSerialization.OptIn)]
[JsonConverter(typeof(RegisteredJsonConverter<LicenseUsage>))]
public class LicenseUsage
{
	private string? _licenseKey;
	private string? _machineId;
	private string? _userId;
	private string? _operation;
	private string? _detail;
	private int _unixTime;

	public LicenseUsage() { }

	/// <summary>
	/// Takes the three identifiers from the key as they stand: Name becomes LicenseKey, Version
	/// becomes MachineId and Edition becomes UserId.
	/// </summary>
	public LicenseUsage(LicenseKey key, string operation, string detail, DateTime dtCommit)
	{
		this.LicenseKey = key.Name;
		this.MachineId = key.Version;
		this.UserId = key.Edition;
		this.Operation = operation;
		this.Detail = detail;
		// LicenseInterop.ToUnixSeconds converts the commit time, and the result is kept as an int,
		// so no fraction of a second is stored.
		this.UnixTime = LicenseInterop.ToUnixSeconds(dtCommit);
	}

	[JsonProperty("a")]
	public string? LicenseKey
	{
		get => _licenseKey;
		set => _licenseKey = value;
	}

	[JsonProperty("b")]
	public string? MachineId
	{
		get => _machineId;
		set => _machineId = value;
	}

	[JsonProperty("c")]
	public string? UserId
	{
		get => _userId;
		set => _userId = value;
	}

	[JsonProperty("d")]
	public string? Operation
	{
		get => _operation;
		set => _operation = value;
	}

	[JsonProperty("e")]
	public string? Detail
	{
		get => _detail;
		set => _detail = value;
	}

	[JsonProperty("f")]
	public int UnixTime
	{
		get => _unixTime;
		set => _unixTime = value;
	}

	public static void Serialize(LicenseUsage dto, JObject jobj)
	{
		jobj[nameof(dto.LicenseKey)] = dto.LicenseKey;
		jobj[nameof(dto.MachineId)] = dto.MachineId;
		jobj[nameof(dto.UserId)] = dto.UserId;
		jobj[nameof(dto.Operation)] = dto.Operation;
		jobj[nameof(dto.Detail)] = dto.Detail;
		jobj[nameof(dto.UnixTime)] = dto.UnixTime;
	}

	/// <summary>
	/// This uses the parameterless constructor, so nothing is derived from a LicenseKey here; each
	/// value is read back exactly as stored, including the int timestamp.
	/// </summary>
	public static LicenseUsage Deserialize(JObject jobj) => new LicenseUsage() {
		LicenseKey = JsonMapper.GetValueAs<string?>(jobj, nameof(LicenseUsage.LicenseKey)),
		MachineId = JsonMapper.GetValueAs<string?>(jobj, nameof(LicenseUsage.MachineId)),
		UserId = JsonMapper.GetValueAs<string?>(jobj, nameof(LicenseUsage.UserId)),
		Operation = JsonMapper.GetValueAs<string?>(jobj, nameof(LicenseUsage.Operation)),
		Detail = JsonMapper.GetValueAs<string?>(jobj, nameof(LicenseUsage.Detail)),
		UnixTime = JsonMapper.GetValueAs<int>(jobj, nameof(LicenseUsage.UnixTime))
	};

	public static void Populate(LicenseUsage dto, JObject jobj)
	{
		dto.LicenseKey = JsonMapper.GetValueAs<string?>(jobj, nameof(dto.LicenseKey));
		dto.MachineId = JsonMapper.GetValueAs<string?>(jobj, nameof(dto.MachineId));
		dto.UserId = JsonMapper.GetValueAs<string?>(jobj, nameof(dto.UserId));
		dto.Operation = JsonMapper.GetValueAs<string?>(jobj, nameof(dto.Operation));
		dto.Detail = JsonMapper.GetValueAs<string?>(jobj, nameof(dto.Detail));
		dto.UnixTime = JsonMapper.GetValueAs<int>(jobj, nameof(dto.UnixTime));
	}
}
