/*
 * Holds one license record as plain fields behind properties with short JSON names. It adds logic
 * to judge validity, keep the first error reported, grade how far two records differ, and copy
 * fields into other record types or to and from a JObject. Only members marked with JsonProperty
 * take part in attribute-driven serialization, and the class names MappedConverter<LicenseData> as
 * its converter. WriteTo writes each stored field under a key fetched from ResourceStrings.
 * FromJObject reads fields into a new instance, and ReadInto overwrites an existing one. Compare
 * and CompareLicenses return graded results rather than a plain equal or not.
 */
using System;
using System.Data;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using JaldeVik;
using PellaRix;

/// <summary>
/// The JsonProperty names (a to z, then a1 to j1) are the keys this class declares for each
/// property, so renaming one changes which JSON key that property reads and writes.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
[JsonConverter(typeof(MappedConverter<LicenseData>))]
public class LicenseData : LicenseBase3
{
	/// <summary>
	/// Every field from here down is set only through its property's setter, which stores the value
	/// with no checks, so any range rules live in the code that assigns them.
	/// </summary>
	private int edition;
	private int level;
	private int revision;
	private int seats;
	private int code;
	private int flags;
	private int tier;
	private bool isTrial;
	private int limit;
	private bool isActivated;
	private bool isLocked;
	private bool isPerpetual;
	private bool isOffline;
	private int duration;
	private int expiry;
	private string customer;
	private KeyType kind;
	private KeyStatus state;
	private string errorMessage;
	private int errorCode;
	private TimeSpan lifetime;
	private DateTime issuedAt;
	private int tag;
	private bool isEnabled;
	private string notes;
	private int priority;
	private LicenseSource source;
	private bool isVerified;
	private bool isRevoked;
	/// <summary>
	/// Unlike the fields above, these start at -1 or an empty string rather than zero or null.
	/// Compare treats resource ids above zero as set, so -1 means unset, and a fresh instance has
	/// ResourceTotal 1 because of the single-element default array.
	/// </summary>
	private int selectedResource = -1;
	private int[] resources = new int[] { -1 };
	private int quota = -1;
	private string owner = "";
	private int sequence = -1;
	private string productName = "";
	private string contactEmail = "";

	/// <summary>
	/// Leaves every field at its declared default; FromJObject relies on this and then overwrites
	/// each property.
	/// </summary>
	public LicenseData()
	{
	}

	/// <summary>
	/// Sets only the issue time; every other field keeps its declared default.
	/// </summary>
	public LicenseData(DateTime issued)
	{
		IssuedAt = issued;
	}

	[JsonProperty("a")]
	public int Edition
	{
		get
		{
			return edition;
		}
		set
		{
			edition = value;
		}
	}

	[JsonProperty("b")]
	public int Level
	{
		get
		{
			return level;
		}
		set
		{
			level = value;
		}
	}

	[JsonProperty("c")]
	public int Revision
	{
		get
		{
			return revision;
		}
		set
		{
			revision = value;
		}
	}

	[JsonProperty("d")]
	public int Seats
	{
		get
		{
			return seats;
		}
		set
		{
			seats = value;
		}
	}

	[JsonProperty("e")]
	public int Code
	{
		get
		{
			return code;
		}
		set
		{
			code = value;
		}
	}

	[JsonProperty("f")]
	public int Flags
	{
		get
		{
			return flags;
		}
		set
		{
			flags = value;
		}
	}

	[JsonProperty("g")]
	public int Tier
	{
		get
		{
			return tier;
		}
		set
		{
			tier = value;
		}
	}

	[JsonProperty("h")]
	public bool IsTrial
	{
		get
		{
			return isTrial;
		}
		set
		{
			isTrial = value;
		}
	}

	/// <summary>
	/// Defaults to -1. GetResourceIds returns this value for the printer case, and Compare treats
	/// it as set only when it is above zero.
	/// </summary>
	[JsonProperty("i")]
	public int SelectedResource
	{
		get
		{
			return selectedResource;
		}
		set
		{
			selectedResource = value;
		}
	}

	/// <summary>
	/// The setter keeps the array reference it is given, so a null or empty array can be stored.
	/// ResourceTotal and GetResourceIds pass null through, while Compare reads Length and so
	/// expects both arrays non-null.
	/// </summary>
	[JsonProperty("j")]
	public int[] Resources
	{
		get
		{
			return resources;
		}
		set
		{
			resources = value;
		}
	}

	[JsonProperty("k")]
	public int Quota
	{
		get
		{
			return quota;
		}
		set
		{
			quota = value;
		}
	}

	[JsonProperty("l")]
	public int Limit
	{
		get
		{
			return limit;
		}
		set
		{
			limit = value;
		}
	}

	[JsonProperty("m")]
	public bool IsActivated
	{
		get
		{
			return isActivated;
		}
		set
		{
			isActivated = value;
		}
	}

	[JsonProperty("n")]
	public bool IsLocked
	{
		get
		{
			return isLocked;
		}
		set
		{
			isLocked = value;
		}
	}

	[JsonProperty("o")]
	public string Owner
	{
		get
		{
			return owner;
		}
		set
		{
			owner = value;
		}
	}

	[JsonProperty("p")]
	public int Sequence
	{
		get
		{
			return sequence;
		}
		set
		{
			sequence = value;
		}
	}

	[JsonProperty("q")]
	public bool IsPerpetual
	{
		get
		{
			return isPerpetual;
		}
		set
		{
			isPerpetual = value;
		}
	}

	[JsonProperty("r")]
	public bool IsOffline
	{
		get
		{
			return isOffline;
		}
		set
		{
			isOffline = value;
		}
	}

	[JsonProperty("s")]
	public int Duration
	{
		get
		{
			return duration;
		}
		set
		{
			duration = value;
		}
	}

	[JsonProperty("t")]
	public int Expiry
	{
		get
		{
			return expiry;
		}
		set
		{
			expiry = value;
		}
	}

	[JsonProperty("u")]
	public string Customer
	{
		get
		{
			return customer;
		}
		set
		{
			customer = value;
		}
	}

	[JsonProperty("v")]
	public KeyType Kind
	{
		get
		{
			return kind;
		}
		set
		{
			kind = value;
		}
	}

	[JsonProperty("w")]
	public string ProductName
	{
		get
		{
			return productName;
		}
		set
		{
			productName = value;
		}
	}

	[JsonProperty("x")]
	public string ContactEmail
	{
		get
		{
			return contactEmail;
		}
		set
		{
			contactEmail = value;
		}
	}

	[JsonProperty("y")]
	public KeyStatus State
	{
		get
		{
			return state;
		}
		set
		{
			state = value;
		}
	}

	[JsonProperty("z")]
	public string ErrorMessage
	{
		get
		{
			return errorMessage;
		}
		set
		{
			errorMessage = value;
		}
	}

	[JsonProperty("a1")]
	public int ErrorCode
	{
		get
		{
			return errorCode;
		}
		set
		{
			errorCode = value;
		}
	}

	[JsonProperty("b1")]
	public TimeSpan Lifetime
	{
		get
		{
			return lifetime;
		}
		set
		{
			lifetime = value;
		}
	}

	[JsonProperty("c1")]
	public DateTime IssuedAt
	{
		get
		{
			return issuedAt;
		}
		set
		{
			issuedAt = value;
		}
	}

	[JsonProperty("d1")]
	public int Tag
	{
		get
		{
			return tag;
		}
		set
		{
			tag = value;
		}
	}

	[JsonProperty("e1")]
	public bool IsEnabled
	{
		get
		{
			return isEnabled;
		}
		set
		{
			isEnabled = value;
		}
	}

	[JsonProperty("f1")]
	public string Notes
	{
		get
		{
			return notes;
		}
		set
		{
			notes = value;
		}
	}

	[JsonProperty("g1")]
	public int Priority
	{
		get
		{
			return priority;
		}
		set
		{
			priority = value;
		}
	}

	[JsonProperty("h1")]
	public LicenseSource Source
	{
		get
		{
			return source;
		}
		set
		{
			source = value;
		}
	}

	[JsonProperty("i1")]
	public bool IsVerified
	{
		get
		{
			return isVerified;
		}
		set
		{
			isVerified = value;
		}
	}

	[JsonProperty("j1")]
	public bool IsRevoked
	{
		get
		{
			return isRevoked;
		}
		set
		{
			isRevoked = value;
		}
	}

	/// <summary>
	/// False as soon as any nonzero error code is recorded, even if State is still active. SetError
	/// also moves an active or trial State to Failed, which clears this flag.
	/// </summary>
	public bool IsValid => ErrorCode == 0 && KeyStatusExtensions3.IsActiveOrTrial(State);

	/// <summary>
	/// Gives the array length, or 1 when Resources is null, so a null array and the default {-1}
	/// both report 1.
	/// </summary>
	public int ResourceTotal => Resources?.Length ?? 1;

	/// <summary>
	/// Writes Code in positional notation whose digit characters are the characters of resource
	/// string 7507 and whose base is that string's length. Inserting at index 0 puts the most
	/// significant digit first. With a 16-character alphabet, Code 300 gives digit indexes 1, 2 and
	/// 12, because 300 = 1·256 + 2·16 + 12. A Code of zero or below skips the loop and yields an
	/// empty string.
	/// </summary>
	public string EncodedCode
	{
		get
		{
			StringBuilder stringBuilder = new StringBuilder();
			int num = Code;
			while (num > 0)
			{
				char value = ResourceStrings.GetString(7507)[num % ResourceStrings.GetString(7507).Length];
				stringBuilder.Insert(0, value);
				num /= ResourceStrings.GetString(7507).Length;
			}
			return stringBuilder.ToString();
		}
	}

	/// <summary>
	/// Chooses which ids apply to a resource type. Printer yields a single-element array, User
	/// yields the stored Resources array, and any other type throws with a message built from two
	/// resource strings around the type name.
	/// </summary>
	public int[] GetResourceIds(LicenseResourceType type)
	{
		switch (type)
		{
		default:
			throw new InvalidOperationException($"{ResourceStrings.GetString(7464)}{type}{ResourceStrings.GetString(7118)}");
		case LicenseResourceType.Printer:
			// The selected printer id is exposed only when the license is enabled or its Source
			// differs from the enum's default value.
			if (IsEnabled || Source != default(LicenseSource))
			{
				return new int[1] { SelectedResource };
			}
			// A new int[1] holds a single 0, so callers still get one element rather than an empty
			// array.
			return new int[1];
		case LicenseResourceType.User:
			break;
		}
		// Returns the stored array itself, not a copy, so a caller that writes into it changes
		// this license, and a null Resources comes back as null.
		return Resources;
	}

	/// <summary>
	/// Keeps the first error code: the code is written only while ErrorCode is still 0. State
	/// becomes Failed and the message is replaced only when State counts as active or trial.
	/// Example: SetError(5, "x") on an active license sets 5, Failed and "x". A later SetError(7,
	/// "y") leaves the code at 5 and changes the message only if State still counts as active or
	/// trial.
	/// </summary>
	public void SetError(int code, string message)
	{
		if (ErrorCode == 0)
		{
			ErrorCode = code;
		}
		if (KeyStatusExtensions3.IsActiveOrTrial(State))
		{
			State = KeyStatus.Failed;
			ErrorMessage = message;
		}
	}

	/// <summary>
	/// Checks run from most to least serious, and the first match wins. A validity mismatch, a core
	/// field change or a change in which resource slots are set gives Different. Changed resource
	/// ids give ResourcesChanged, quota, sequence or error code changes give StateChanged, and
	/// IssuedAt or Tag changes give DetailsChanged. Seats, Limit, IsTrial, Customer, Notes and the
	/// other unlisted properties are not compared, so records differing only there compare Equal.
	/// </summary>
	public CompareResult Compare(LicenseData other)
	{
		if (IsValid != other.IsValid)
		{
			return CompareResult.Different;
		}
		// The Length check comes before the indexed Where, and || stops at the first true test, so
		// other.Resources[index] is only read when both arrays have the same length. Only whether
		// each id is above zero matters here. {3,-1} against {4,-1} passes this test, but {3,-1}
		// against {0,-1} returns Different because 3 is above zero and 0 is not.
		if (Edition != other.Edition || Level != other.Level || Revision != other.Revision || Code != other.Code || Flags != other.Flags || Tier != other.Tier || (SelectedResource > 0) != (other.SelectedResource > 0) || Resources.Length != other.Resources.Length || Resources.Where((int value, int index) => value > 0 != other.Resources[index] > 0).Any() || Owner != other.Owner || IsPerpetual != other.IsPerpetual || Duration != other.Duration || Expiry != other.Expiry || Kind != other.Kind || State != other.State)
		{
			return CompareResult.Different;
		}
		// By now every slot matches in set or unset state, so any remaining difference is in the
		// actual ids: {3,-1} against {4,-1} ends here as ResourcesChanged.
		if (SelectedResource != other.SelectedResource || !ArrayHelpers.ArraysEqual<int>(Resources, other.Resources))
		{
			return CompareResult.ResourcesChanged;
		}
		// These fields change without altering which resources are held or the core identity, so
		// they are graded below a resource change.
		if (Quota != other.Quota || Sequence != other.Sequence || ErrorCode != other.ErrorCode)
		{
			return CompareResult.StateChanged;
		}
		if (IssuedAt != other.IssuedAt)
		{
			return CompareResult.DetailsChanged;
		}
		if (Tag != other.Tag)
		{
			return CompareResult.DetailsChanged;
		}
		return CompareResult.Equal;
	}

	/// <summary>
	/// Null-tolerant entry point: both null compare Equal, exactly one null compares Different, and
	/// otherwise the result of left.Compare(right) is returned.
	/// </summary>
	public static CompareResult CompareLicenses(LicenseData left, LicenseData right)
	{
		if (left != null)
		{
			if (right != null)
			{
				return left.Compare(right);
			}
			return CompareResult.Different;
		}
		if (right != null)
		{
			return CompareResult.Different;
		}
		return CompareResult.Equal;
	}

	/// <summary>
	/// Copies only Edition, Level and Revision, into Usage, Version and EOutput; the other fields
	/// are not carried over.
	/// </summary>
	public LicenseInfo4 ToKeyRecord()
	{
		return new LicenseInfo4
		{
			Usage = Edition,
			Version = Level,
			EOutput = Revision
		};
	}

	/// <summary>
	/// Copies a subset of fields into properties whose names mostly differ from the source's. For
	/// example, Flags goes to MaxUsers, Code to MaxDevices, Customer to Email, IsPerpetual to
	/// IsTrial and ResourceTotal to Flags. Features receives the same Resources array reference.
	/// </summary>
	public LicenseData2 ToLegacyRecord()
	{
		return new LicenseData2
		{
			LicenseId = Edition,
			ProductId = Level,
			CustomerId = Revision,
			MaxUsers = Flags,
			MaxDevices = Code,
			Edition = Tier,
			Level = SelectedResource,
			Features = Resources,
			Flags = ResourceTotal,
			Revision = Quota,
			Owner = Owner,
			Email = Customer,
			Status = State,
			Duration = Lifetime,
			IssuedAt = IssuedAt,
			IsTrial = IsPerpetual,
			KeyType = Kind,
			Signature = ProductName,
			Seats = Priority
		};
	}

	/// <summary>
	/// Copies nearly every field into a LicenseInfo2 under different property names. For example,
	/// IsTrial goes to IsLocked, ResourceTotal to TrialDays, IssuedAt to ExpiresOn and ProductName
	/// to Owner. Features shares the Resources array reference rather than a copy.
	/// </summary>
	public LicenseInfo2 ToSummary()
	{
		return new LicenseInfo2
		{
			Edition = Edition,
			Build = Level,
			Revision = Revision,
			Flags = Flags,
			ModuleCount = Code,
			Options = Tier,
			IsLocked = IsTrial,
			MaxUsers = SelectedResource,
			Features = Resources,
			TrialDays = ResourceTotal,
			GraceDays = Quota,
			Level = Limit,
			IsDemo = IsActivated,
			IsOffline = IsLocked,
			KeyType = Kind,
			Owner = ProductName,
			Company = ContactEmail,
			Email = Owner,
			Product = Customer,
			Status = State,
			Comment = ErrorMessage,
			Duration = Lifetime,
			ExpiresOn = IssuedAt,
			SerialNumber = Tag,
			IsPerpetual = IsPerpetual,
			IsRoaming = IsOffline,
			UsageLimit = Duration,
			SessionLimit = Expiry,
			Tier = Sequence,
			StatusCode = ErrorCode,
			Checksum = Priority
		};
	}

	/// <summary>
	/// Writes each of the 36 fields into the given JObject, replacing any existing values under the
	/// same keys. Enum properties are cast to int, so the JSON holds their numeric values.
	/// </summary>
	public static void WriteTo(LicenseData license, JObject json)
	{
		json[ResourceStrings.GetString(7114)] = license.Edition;
		json[ResourceStrings.GetString(7081)] = license.Level;
		json[ResourceStrings.GetString(6480)] = license.Revision;
		json[ResourceStrings.GetString(6632)] = license.Seats;
		json[ResourceStrings.GetString(6634)] = license.Code;
		json[ResourceStrings.GetString(6612)] = license.Flags;
		json[ResourceStrings.GetString(6614)] = license.Tier;
		json[ResourceStrings.GetString(6608)] = license.IsTrial;
		json[ResourceStrings.GetString(6323)] = license.SelectedResource;
		// When present, Resources is copied into a new JArray, so later edits to the license's
		// array do not reach the JSON.
		json[ResourceStrings.GetString(6292)] = ((license.Resources != null) ? new JArray(license.Resources.ToArray()) : null);
		json[ResourceStrings.GetString(6294)] = license.Quota;
		json[ResourceStrings.GetString(6300)] = license.Limit;
		json[ResourceStrings.GetString(6296)] = license.IsActivated;
		json[ResourceStrings.GetString(871)] = license.IsLocked;
		json[ResourceStrings.GetString(867)] = license.Owner;
		json[ResourceStrings.GetString(13775)] = license.Sequence;
		json[ResourceStrings.GetString(13425)] = license.IsPerpetual;
		json[ResourceStrings.GetString(13427)] = license.IsOffline;
		json[ResourceStrings.GetString(13437)] = license.Duration;
		json[ResourceStrings.GetString(13413)] = license.Expiry;
		json[ResourceStrings.GetString(14482)] = license.Customer;
		json[ResourceStrings.GetString(14477)] = (int)license.Kind;
		json[ResourceStrings.GetString(14475)] = license.ProductName;
		json[ResourceStrings.GetString(9847)] = license.ContactEmail;
		json[ResourceStrings.GetString(12131)] = (int)license.State;
		json[ResourceStrings.GetString(12141)] = license.ErrorMessage;
		json[ResourceStrings.GetString(12143)] = license.ErrorCode;
		json[ResourceStrings.GetString(12138)] = license.Lifetime;
		json[ResourceStrings.GetString(12117)] = license.IssuedAt;
		json[ResourceStrings.GetString(12112)] = license.Tag;
		json[ResourceStrings.GetString(12083)] = license.IsEnabled;
		json[ResourceStrings.GetString(12094)] = license.Notes;
		json[ResourceStrings.GetString(12069)] = license.Priority;
		json[ResourceStrings.GetString(12064)] = (int)license.Source;
		json[ResourceStrings.GetString(12067)] = license.IsVerified;
		json[ResourceStrings.GetString(12035)] = license.IsRevoked;
	}

	/// <summary>
	/// Builds a new instance through the parameterless constructor and sets every property from
	/// JsonMapper.GetValue. The declared defaults such as -1 and the empty strings are replaced by
	/// whatever GetValue returns for each key.
	/// </summary>
	public static LicenseData FromJObject(JObject json)
	{
		return new LicenseData
		{
			Edition = JsonMapper.GetValue<int>(json, ResourceStrings.GetString(11795)),
			Level = JsonMapper.GetValue<int>(json, ResourceStrings.GetString(12020)),
			Revision = JsonMapper.GetValue<int>(json, ResourceStrings.GetString(11982)),
			Seats = JsonMapper.GetValue<int>(json, ResourceStrings.GetString(11933)),
			Code = JsonMapper.GetValue<int>(json, ResourceStrings.GetString(11935)),
			Flags = JsonMapper.GetValue<int>(json, ResourceStrings.GetString(21778)),
			Tier = JsonMapper.GetValue<int>(json, ResourceStrings.GetString(21788)),
			IsTrial = JsonMapper.GetValue<bool>(json, ResourceStrings.GetString(21785)),
			SelectedResource = JsonMapper.GetValue<int>(json, ResourceStrings.GetString(21765)),
			Resources = JsonMapper.GetValue<int[]>(json, ResourceStrings.GetString(21767)),
			Quota = JsonMapper.GetValue<int>(json, ResourceStrings.GetString(21761)),
			Limit = JsonMapper.GetValue<int>(json, ResourceStrings.GetString(21763)),
			IsActivated = JsonMapper.GetValue<bool>(json, ResourceStrings.GetString(21773)),
			IsLocked = JsonMapper.GetValue<bool>(json, ResourceStrings.GetString(21775)),
			Owner = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(21769)),
			Sequence = JsonMapper.GetValue<int>(json, ResourceStrings.GetString(21771)),
			IsPerpetual = JsonMapper.GetValue<bool>(json, ResourceStrings.GetString(22005)),
			IsOffline = JsonMapper.GetValue<bool>(json, ResourceStrings.GetString(22007)),
			Duration = JsonMapper.GetValue<int>(json, ResourceStrings.GetString(22001)),
			Expiry = JsonMapper.GetValue<int>(json, ResourceStrings.GetString(21972)),
			Customer = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(21974)),
			Kind = JsonMapper.GetValue<KeyType>(json, ResourceStrings.GetString(21968)),
			ProductName = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(21970)),
			ContactEmail = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(21980)),
			State = JsonMapper.GetValue<KeyStatus>(json, ResourceStrings.GetString(21982)),
			ErrorMessage = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(21976)),
			ErrorCode = JsonMapper.GetValue<int>(json, ResourceStrings.GetString(21978)),
			Lifetime = JsonMapper.GetValue<TimeSpan>(json, ResourceStrings.GetString(21957)),
			IssuedAt = JsonMapper.GetValue<DateTime>(json, ResourceStrings.GetString(21952)),
			Tag = JsonMapper.GetValue<int>(json, ResourceStrings.GetString(21955)),
			IsEnabled = JsonMapper.GetValue<bool>(json, ResourceStrings.GetString(21966)),
			Notes = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(21961)),
			Priority = JsonMapper.GetValue<int>(json, ResourceStrings.GetString(21940)),
			Source = JsonMapper.GetValue<LicenseSource>(json, ResourceStrings.GetString(21943)),
			IsVerified = JsonMapper.GetValue<bool>(json, ResourceStrings.GetString(21938)),
			IsRevoked = JsonMapper.GetValue<bool>(json, ResourceStrings.GetString(21949))
		};
	}

	/// <summary>
	/// Fills an existing instance in place: each property is assigned from JsonMapper.GetValue, so
	/// none of the license's earlier values survive the call. The setters are plain stores, so the
	/// order of these assignments has no effect on the result.
	/// </summary>
	public static void ReadInto(LicenseData license, JObject json)
	{
		license.Edition = JsonMapper.GetValue<int>(json, ResourceStrings.GetString(21944));
		license.Level = JsonMapper.GetValue<int>(json, ResourceStrings.GetString(21946));
		license.Revision = JsonMapper.GetValue<int>(json, ResourceStrings.GetString(21924));
		license.Seats = JsonMapper.GetValue<int>(json, ResourceStrings.GetString(21926));
		license.Code = JsonMapper.GetValue<int>(json, ResourceStrings.GetString(21920));
		license.Flags = JsonMapper.GetValue<int>(json, ResourceStrings.GetString(21922));
		license.Tier = JsonMapper.GetValue<int>(json, ResourceStrings.GetString(21932));
		license.IsTrial = JsonMapper.GetValue<bool>(json, ResourceStrings.GetString(21934));
		license.SelectedResource = JsonMapper.GetValue<int>(json, ResourceStrings.GetString(21928));
		license.Resources = JsonMapper.GetValue<int[]>(json, ResourceStrings.GetString(21930));
		license.Quota = JsonMapper.GetValue<int>(json, ResourceStrings.GetString(21908));
		license.Limit = JsonMapper.GetValue<int>(json, ResourceStrings.GetString(21910));
		license.IsActivated = JsonMapper.GetValue<bool>(json, ResourceStrings.GetString(21904));
		license.IsLocked = JsonMapper.GetValue<bool>(json, ResourceStrings.GetString(21906));
		license.Owner = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(21916));
		license.Sequence = JsonMapper.GetValue<int>(json, ResourceStrings.GetString(21918));
		license.IsPerpetual = JsonMapper.GetValue<bool>(json, ResourceStrings.GetString(21912));
		license.IsOffline = JsonMapper.GetValue<bool>(json, ResourceStrings.GetString(21914));
		license.Duration = JsonMapper.GetValue<int>(json, ResourceStrings.GetString(21892));
		license.Expiry = JsonMapper.GetValue<int>(json, ResourceStrings.GetString(21894));
		license.Customer = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(21888));
		license.Kind = JsonMapper.GetValue<KeyType>(json, ResourceStrings.GetString(21896));
		license.ProductName = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(21898));
		license.ContactEmail = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(21620));
		license.State = JsonMapper.GetValue<KeyStatus>(json, ResourceStrings.GetString(21622));
		license.ErrorMessage = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(21616));
		license.ErrorCode = JsonMapper.GetValue<int>(json, ResourceStrings.GetString(21618));
		license.Lifetime = JsonMapper.GetValue<TimeSpan>(json, ResourceStrings.GetString(21629));
		license.IssuedAt = JsonMapper.GetValue<DateTime>(json, ResourceStrings.GetString(21624));
		license.Tag = JsonMapper.GetValue<int>(json, ResourceStrings.GetString(21627));
		license.IsEnabled = JsonMapper.GetValue<bool>(json, ResourceStrings.GetString(21606));
		license.Notes = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(21553));
		license.Priority = JsonMapper.GetValue<int>(json, ResourceStrings.GetString(21536));
		license.Source = JsonMapper.GetValue<LicenseSource>(json, ResourceStrings.GetString(21748));
		license.IsVerified = JsonMapper.GetValue<bool>(json, ResourceStrings.GetString(21751));
		license.IsRevoked = JsonMapper.GetValue<bool>(json, ResourceStrings.GetString(21758));
	}
}
