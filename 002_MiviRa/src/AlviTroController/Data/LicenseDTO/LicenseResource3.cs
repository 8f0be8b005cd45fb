/*
 * Describes one license resource: its type, name, description, permanent and disabled flags, and
 * the LicenseUsage records tied to it. Serialize writes the enum as its integer value and each
 * usage through LicenseUsage.Serialize. Deserialize and Populate read the same property-name keys
 * back, with the usages parsed by LicenseUsage.Deserialize. Deserialize hands the usage list to
 * the constructor and sets the rest through an initializer, while Populate assigns all six
 * properties on an existing instance, usages last.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PellaRix;

#nullable enable

/// <summary>
/// License resource block
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
[JsonConverter(typeof(RegisteredJsonConverter<LicenseResource3>))]
public class LicenseResource3
{
	private LicenseResourceType _resourceType;
	private string? _name;
	private string? _description;
	private bool _IsPermanent;
	private bool _IsDisabled;
	private IEnumerable<LicenseUsage>? _usages;

	public LicenseResource3() { }

	/// <summary>
	/// The usage list maps to key "e", the same key the Usages property declares; every other
	/// property is set separately.
	/// </summary>
	[JsonConstructor]
	public LicenseResource3([JsonProperty("e")] IEnumerable<LicenseUsage> usages) => Usages = usages;

	// type
	[JsonProperty("a")]
	public LicenseResourceType ResourceType
	{
		get => _resourceType;
		set => _resourceType = value;
	}

	// name
	[JsonProperty("b")]
	public string? Name
	{
		get => _name;
		set => _name = value;
	}

	[JsonProperty("c")]
	public string? Description
	{
		get => _description;
		set => _description = value;
	}

	// permanent key
	[JsonProperty("f")]
	public bool IsPermanent
	{
		get => _IsPermanent;
		set => _IsPermanent = value;
	}

	[JsonProperty("g")]
	public bool IsDisabled
	{
		get => _IsDisabled;
		set => _IsDisabled = value;
	}

	[JsonProperty("e")]
	public IEnumerable<LicenseUsage>? Usages
	{
		get => _usages;
		set => _usages = value;
	}

	public static void Serialize(LicenseResource3 dto, JObject jobj)
	{
		// Casting to int stores the enum's numeric value, so renumbering LicenseResourceType
		// members would change what existing data reads back as.
		jobj[nameof(dto.ResourceType)] = (int)dto.ResourceType;
		jobj[nameof(dto.Name)] = dto.Name;
		jobj[nameof(dto.Description)] = dto.Description;
		jobj[nameof(dto.IsPermanent)] = dto.IsPermanent;
		jobj[nameof(dto.IsDisabled)] = dto.IsDisabled;
		// A null Usages gives the mapper null; otherwise the sequence is copied into an array
		// before conversion.
		jobj[nameof(dto.Usages)] = JsonMapper.ToJArray<LicenseUsage>(dto.Usages?.Cast<LicenseUsage>().ToArray(), LicenseUsage.Serialize);
	}

	public static LicenseResource3 Deserialize(JObject jobj) => new LicenseResource3(JsonMapper.GetList<LicenseUsage>(jobj, nameof(LicenseResource3.Usages), LicenseUsage.Deserialize)) {
		ResourceType = JsonMapper.GetValueAs<LicenseResourceType>(jobj, nameof(LicenseResource3.ResourceType)),
		Name = JsonMapper.GetValueAs<string?>(jobj, nameof(LicenseResource3.Name)),
		Description = JsonMapper.GetValueAs<string?>(jobj, nameof(LicenseResource3.Description)),
		IsPermanent = JsonMapper.GetValueAs<bool>(jobj, nameof(LicenseResource3.IsPermanent)),
		IsDisabled = JsonMapper.GetValueAs<bool>(jobj, nameof(LicenseResource3.IsDisabled))
	};

	public static void Populate(LicenseResource3 dto, JObject jobj)
	{
		dto.ResourceType = JsonMapper.GetValueAs<LicenseResourceType>(jobj, nameof(dto.ResourceType));
		dto.Name = JsonMapper.GetValueAs<string?>(jobj, nameof(dto.Name));
		dto.Description = JsonMapper.GetValueAs<string?>(jobj, nameof(dto.Description));
		dto.IsPermanent = JsonMapper.GetValueAs<bool>(jobj, nameof(dto.IsPermanent));
		dto.IsDisabled = JsonMapper.GetValueAs<bool>(jobj, nameof(dto.IsDisabled));
		dto.Usages = JsonMapper.GetList<LicenseUsage>(jobj, nameof(dto.Usages), LicenseUsage.Deserialize);
	}
}
