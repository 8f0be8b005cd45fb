/*
 * Holds license data in LicenseInfo and converts it to and from Newtonsoft JObject trees, and
 * defines a set of negative error-code constants. LicenseInfo has two JSON routes. Attributes give
 * its nineteen properties short wire names for Newtonsoft. Three static helpers move the same
 * properties through key names fetched from StringTable.egc, with each helper using its own set of
 * indices. ToJson fills a caller-supplied object, FromJson builds a fresh instance, and
 * PopulateFromJson overwrites an existing one in place.
 */
#define TRACE
using System;
using System.Linq;

using System.ServiceProcess;

using System.Collections.Concurrent;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography;
using JaldeVik;

/// <summary>
/// OptIn serializes only members marked with JsonProperty, and the JsonConverter attribute makes
/// Newtonsoft handle this type through RegisteredJsonConverter&lt;LicenseInfo&gt;.
/// </summary>
[JsonObject(MemberSerialization.OptIn), JsonConverter(typeof(RegisteredJsonConverter<LicenseInfo>))]
public class LicenseInfo : ILicenseLimits
{
	/// <summary>
	/// Wire names run from "a" to "s" across nineteen properties, and every property carries one,
	/// so OptIn leaves none out.
	/// </summary>
	[JsonProperty("a")]
	public int Edition { get; set; }
	[JsonProperty("b")]
	public int MajorVersion { get; set; }
	[JsonProperty("c")]
	public int MinorVersion { get; set; }
	[JsonProperty("d")]
	public int BuildNumber { get; set; }
	[JsonProperty("e")]
	public int MaxUsers2 { get; set; }
	[JsonProperty("f")]
	public int MaxDevices2 { get; set; }
	[JsonProperty("g")]
	public int GraceDays { get; set; }
	/// <summary>
	/// Features can be null, and ToJson writes a null value for it in that case.
	/// </summary>
	[JsonProperty("h")]
	public int[] Features { get; set; }
	[JsonProperty("i")]
	public int SeatCount { get; set; }
	[JsonProperty("j")]
	public int TrialDays { get; set; }
	[JsonProperty("k")]
	public string ProductName { get; set; }
	[JsonProperty("l")]
	public string CustomerName { get; set; }
	[JsonProperty("m")]
	public KeyStatus Status { get; set; }
	[JsonProperty("n")]
	public TimeSpan Lifetime { get; set; }
	[JsonProperty("o")]
	public DateTime IssuedOn { get; set; }
	[JsonProperty("p")]
	public bool IsPerpetual { get; set; }
	[JsonProperty("q")]
	public KeyType KeyKind { get; set; }
	[JsonProperty("r")]
	public string Signature { get; set; }
	[JsonProperty("s")]
	public int Checksum { get; set; }

	/// <summary>
	/// The base Reload does nothing, so calling it on a plain LicenseInfo has no effect unless a
	/// subclass overrides it.
	/// </summary>
	public virtual void Reload()
	{
		
	}

	public override string ToString()
	{
		// Only five fields appear here, with a StringTable text fetched before each one.
		return $"{StringTable.egc(43357)}{Edition}{StringTable.egc(43286)}{MajorVersion}{StringTable.egc(42185)}{MinorVersion}{StringTable.egc(42220)}{BuildNumber}{StringTable.egc(42238)}{ProductName}";
	}

	/// <summary>
	/// Writes into the JObject the caller passes in, and assigning through the indexer replaces any
	/// existing key with the same name.
	/// </summary>
	public static void ToJson(LicenseInfo info, JObject json)
	{
		json[StringTable.egc(42124)] = info.Edition;
		json[StringTable.egc(42134)] = info.MajorVersion;
		json[StringTable.egc(42138)] = info.MinorVersion;
		json[StringTable.egc(42136)] = info.BuildNumber;
		json[StringTable.egc(42150)] = info.MaxUsers2;
		json[StringTable.egc(42154)] = info.MaxDevices2;
		json[StringTable.egc(42152)] = info.GraceDays;
		// Copies the array into a new JArray, so later changes to info.Features do not reach the
		// JSON.
		json[StringTable.egc(42166)] = info.Features != null ? new JArray(info.Features.ToArray()) : null;
		json[StringTable.egc(42160)] = info.SeatCount;
		json[StringTable.egc(42174)] = info.TrialDays;
		json[StringTable.egc(42170)] = info.ProductName;
		json[StringTable.egc(42054)] = info.CustomerName;
		// Status and KeyKind are written as their integer values rather than enum names.
		json[StringTable.egc(42050)] = (int)info.Status;
		// TimeSpan and DateTime go through JToken's implicit conversions and are stored as typed
		// values.
		json[StringTable.egc(42062)] = info.Lifetime;
		json[StringTable.egc(42060)] = info.IssuedOn;
		json[StringTable.egc(42058)] = info.IsPerpetual;
		json[StringTable.egc(42056)] = (int)info.KeyKind;
		json[StringTable.egc(42070)] = info.Signature;
		json[StringTable.egc(42068)] = info.Checksum;
	}

	/// <summary>
	/// Creates a new instance on every call, with each property read through JsonMapper.GetValueAs
	/// as the type it declares.
	/// </summary>
	public static LicenseInfo FromJson(JObject json)
	{
		return new LicenseInfo()
		{
			Edition = JsonMapper.GetValueAs<int>(json, StringTable.egc(42099)),
			MajorVersion = JsonMapper.GetValueAs<int>(json, StringTable.egc(42097)),
			MinorVersion = JsonMapper.GetValueAs<int>(json, StringTable.egc(42111)),
			BuildNumber = JsonMapper.GetValueAs<int>(json, StringTable.egc(42030)),
			MaxUsers2 = JsonMapper.GetValueAs<int>(json, StringTable.egc(42039)),
			MaxDevices2 = JsonMapper.GetValueAs<int>(json, StringTable.egc(42037)),
			GraceDays = JsonMapper.GetValueAs<int>(json, StringTable.egc(42955)),
			Features = JsonMapper.GetValueAs<int[]>(json, StringTable.egc(42953)),
			SeatCount = JsonMapper.GetValueAs<int>(json, StringTable.egc(42899)),
			TrialDays = JsonMapper.GetValueAs<int>(json, StringTable.egc(42897)),
			ProductName = JsonMapper.GetValueAs<string>(json, StringTable.egc(45977)),
			CustomerName = JsonMapper.GetValueAs<string>(json, StringTable.egc(45989)),
			Status = JsonMapper.GetValueAs<KeyStatus>(json, StringTable.egc(45907)),
			Lifetime = JsonMapper.GetValueAs<TimeSpan>(json, StringTable.egc(45913)),
			IssuedOn = JsonMapper.GetValueAs<DateTime>(json, StringTable.egc(45920)),
			IsPerpetual = JsonMapper.GetValueAs<bool>(json, StringTable.egc(45838)),
			KeyKind = JsonMapper.GetValueAs<KeyType>(json, StringTable.egc(45836)),
			Signature = JsonMapper.GetValueAs<string>(json, StringTable.egc(45834)),
			Checksum = JsonMapper.GetValueAs<int>(json, StringTable.egc(45832))
		};
	}

	/// <summary>
	/// Assigns all nineteen properties on the existing instance, so no earlier value survives.
	/// Anyone holding the reference sees the new data.
	/// </summary>
	public static void PopulateFromJson(LicenseInfo info, JObject json)
	{
		info.Edition = JsonMapper.GetValueAs<int>(json, StringTable.egc(45846));
		info.MajorVersion = JsonMapper.GetValueAs<int>(json, StringTable.egc(45844));
		info.MinorVersion = JsonMapper.GetValueAs<int>(json, StringTable.egc(45842));
		info.BuildNumber = JsonMapper.GetValueAs<int>(json, StringTable.egc(45840));
		info.MaxUsers2 = JsonMapper.GetValueAs<int>(json, StringTable.egc(45854));
		info.MaxDevices2 = JsonMapper.GetValueAs<int>(json, StringTable.egc(45852));
		info.GraceDays = JsonMapper.GetValueAs<int>(json, StringTable.egc(45850));
		info.Features = JsonMapper.GetValueAs<int[]>(json, StringTable.egc(45848));
		info.SeatCount = JsonMapper.GetValueAs<int>(json, StringTable.egc(45862));
		info.TrialDays = JsonMapper.GetValueAs<int>(json, StringTable.egc(45860));
		info.ProductName = JsonMapper.GetValueAs<string>(json, StringTable.egc(45858));
		info.CustomerName = JsonMapper.GetValueAs<string>(json, StringTable.egc(45856));
		info.Status = JsonMapper.GetValueAs<KeyStatus>(json, StringTable.egc(45870));
		info.Lifetime = JsonMapper.GetValueAs<TimeSpan>(json, StringTable.egc(45868));
		info.IssuedOn = JsonMapper.GetValueAs<DateTime>(json, StringTable.egc(45866));
		info.IsPerpetual = JsonMapper.GetValueAs<bool>(json, StringTable.egc(45864));
		info.KeyKind = JsonMapper.GetValueAs<KeyType>(json, StringTable.egc(45878));
		info.Signature = JsonMapper.GetValueAs<string>(json, StringTable.egc(45876));
		info.Checksum = JsonMapper.GetValueAs<int>(json, StringTable.egc(45874));
	}
}

/// <summary>
/// Seven constants from -1 to -7, and their meanings are not given here.
/// </summary>
public class ErrorCodes
{
	public const int CodeMinusOne = -1;
	public const int CodeMinusTwo = -2;
	public const int CodeMinusThree = -3;
	public const int CodeMinusFour = -4;
	public const int CodeMinusFive = -5;
	public const int CodeMinusSix = -6;
	public const int CodeMinusSeven = -7;
}
