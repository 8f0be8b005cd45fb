/*
 * ProductInfo carries three strings, a license key, a machine id and an activation token, with
 * short JSON wire names. Static helpers copy these strings to and from a JObject using keys from
 * StringTable.egc. FromJson returns a new object, while PopulateFromJson overwrites an existing
 * one.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// The same pattern as the other types: OptIn attributes plus RegisteredJsonConverter handling for
/// this type.
/// </summary>
[JsonObject(MemberSerialization.OptIn), JsonConverter(typeof(RegisteredJsonConverter<ProductInfo>))]
public class ProductInfo
{
	[JsonProperty("a")]
	public string LicenseKey { get; set; }
	[JsonProperty("b")]
	public string MachineId { get; set; }
	[JsonProperty("c")]
	public string ActivationToken { get; set; }

	/// <summary>
	/// Fills the caller's JObject and replaces any matching keys already present.
	/// </summary>
	public static void ToJson(ProductInfo product, JObject json)
	{
		json[StringTable.egc(38591)] = product.LicenseKey;
		json[StringTable.egc(38506)] = product.MachineId;
		json[StringTable.egc(38518)] = product.ActivationToken;
	}

	public static ProductInfo FromJson(JObject json)
	{
		return new ProductInfo()
		{
			LicenseKey = JsonMapper.GetValueAs<string>(json, StringTable.egc(38516)),
			MachineId = JsonMapper.GetValueAs<string>(json, StringTable.egc(38404)),
			ActivationToken = JsonMapper.GetValueAs<string>(json, StringTable.egc(43579))
		};
	}

	/// <summary>
	/// Overwrites all three strings on the given instance instead of allocating a new one.
	/// </summary>
	public static void PopulateFromJson(ProductInfo product, JObject json)
	{
		product.LicenseKey = JsonMapper.GetValueAs<string>(json, StringTable.egc(44487));
		product.MachineId = JsonMapper.GetValueAs<string>(json, StringTable.egc(45088));
		product.ActivationToken = JsonMapper.GetValueAs<string>(json, StringTable.egc(45102));
	}
}
