/*
 * Defines the licensing data types that are exchanged as JSON, and gives each one static methods
 * that convert between the object and a Newtonsoft JObject. Each class carries two key schemes.
 * Its opt-in [JsonProperty] attributes give short keys such as "a" and "b", next to a
 * JsonConverter attribute naming MappedConverter. Its static write and read methods use full
 * property names produced by nameof. The static methods nest: a parent hands a child's own writer
 * or reader to JsonMapper.ToJsonObject or JsonMapper.GetObject, so LicenseRecord pulls in
 * ProductInfo, LicenseInfo4 and ContactInfo, and ClientRequest pulls in ActivationRequest, which
 * pulls in LicenseData2.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PellaRix;


// ----------------------------------------------------------------------------------------
/// <summary>
/// License request of a product
/// </summary>
[JsonObject(MemberSerialization.OptIn), JsonConverter(typeof(MappedConverter<LicenseRequest>))]
public class LicenseRequest
{
    /// <summary>
    /// Backing fields; each property below stores and returns its field unchanged, with no
    /// validation on get or set.
    /// </summary>
    private ProductInfo mProduct;
    private LicenseResourceType mType;
    private string mSignature;
    private string mHost;
    private int mPort;
    private string mRegion;
    private uint[] mFeatures;
    private uint mFlags;
    private int mMode;
    private long mTimestamp;
    private int mLevel;

    /// <summary>
    /// Parameterless constructor leaves every field at its default: null references, zero numbers
    /// and the enum's zero value.
    /// </summary>
    public LicenseRequest() { }
    /// <summary>
    /// Marks this overload for Json.NET and binds its single parameter to key "a", the same key as
    /// Product; every other property is not a constructor parameter and only gets a value through
    /// its setter.
    /// </summary>
    [JsonConstructor]
    public LicenseRequest(
        [JsonProperty("a")] ProductInfo product)
    {
        Product = product;
    }
    /// <summary>
    /// Product information
    /// </summary>
    [JsonProperty("a")] public ProductInfo Product { get => mProduct; set => mProduct = value; }
    /// <summary>
    /// License resource type
    /// </summary>
    [JsonProperty("g")] public LicenseResourceType ResourceType { get => mType; set => mType = value; }
    /// <summary>
    /// These properties carry no summary; their short keys are not in declaration order (Region is
    /// "b", Host is "i"), so the key, not the position, ties each one to the wire format.
    /// </summary>
    [JsonProperty("h")] public string Signature { get => mSignature; set => mSignature = value; }
    [JsonProperty("i")] public string Host { get => mHost; set => mHost = value; }
    [JsonProperty("j")] public int Port { get => mPort; set => mPort = value; }
    [JsonProperty("b")] public string Region { get => mRegion; set => mRegion = value; }
    [JsonProperty("c")] public uint[] Features { get => mFeatures; set => mFeatures = value; }
    [JsonProperty("d")] public uint Flags { get => mFlags; set => mFlags = value; }
    [JsonProperty("e")] public int Mode { get => mMode; set => mMode = value; }
    [JsonProperty("k")] public long Timestamp { get => mTimestamp; set => mTimestamp = value; }
    [JsonProperty("f")] public int Level { get => mLevel; set => mLevel = value; }

    /// <summary>
    /// Serialize license request to json object
    /// </summary>
    public static void Serialize(LicenseRequest obj, JObject o)
    {
        // The nested product is written by handing ProductInfo.Serialize to JsonMapper, so under
        // the Product entry its keys are Name, Version and Edition.
        o[nameof(Product)] = JsonMapper.ToJsonObject<ProductInfo>(obj.Product, ProductInfo.Serialize);
        // The enum goes out as its underlying int and Deserialize reads it back with
        // GetValue<LicenseResourceType>, so renumbering enum members changes the meaning of stored
        // JSON.
        o[nameof(ResourceType)] = (int)obj.ResourceType;
        o[nameof(Signature)] = obj.Signature;
        o[nameof(Host)] = obj.Host;
        o[nameof(Port)] = obj.Port;
        o[nameof(Region)] = obj.Region;
        // Keeps a null feature list distinct from an empty one: null is written as null, an empty
        // array becomes an empty JArray, and Features {1, 4} becomes [1, 4].
        o[nameof(Features)] = obj.Features != null ? new JArray(obj.Features.ToArray()) : null;
        o[nameof(Flags)] = obj.Flags;
        o[nameof(Mode)] = obj.Mode;
        o[nameof(Timestamp)] = obj.Timestamp;
        o[nameof(Level)] = obj.Level;
    }
    /// <summary>
    /// DeSerialize license request from json object
    /// </summary>
    public static LicenseRequest Deserialize(JObject o)
    {
        // The product is read first and passed to the constructor; the object initializer then
        // assigns the other ten properties. Deserialize and Populate each spell out the key list,
        // so a new property must be added to Serialize, Deserialize and Populate alike.
        return new LicenseRequest(JsonMapper.GetObject<ProductInfo>(o, nameof(Product), ProductInfo.Deserialize))
        {
            ResourceType = JsonMapper.GetValue<LicenseResourceType>(o, nameof(ResourceType)),
            Signature = JsonMapper.GetValue<System.String>(o, nameof(Signature)),
            Host = JsonMapper.GetValue<System.String>(o, nameof(Host)),
            Port = JsonMapper.GetValue<int>(o, nameof(Port)),
            Region = JsonMapper.GetValue<System.String>(o, nameof(Region)),
            Features = JsonMapper.GetValue<System.UInt32[]>(o, nameof(Features)),
            Flags = JsonMapper.GetValue<uint>(o, nameof(Flags)),
            Mode = JsonMapper.GetValue<int>(o, nameof(Mode)),
            Timestamp = JsonMapper.GetValue<long>(o, nameof(Timestamp)),
            Level = JsonMapper.GetValue<int>(o, nameof(Level)),
        };
    }
    /// <summary>
    /// DeSerialize license request to existing object
    /// </summary>
    public static void Populate(LicenseRequest obj, JObject o)
    {
        // Overwrites every property of obj, including Product, which is replaced by a newly read
        // object rather than updated in place; code still holding the old Product reference keeps
        // the old values.
        obj.Product = JsonMapper.GetObject<ProductInfo>(o, nameof(Product), ProductInfo.Deserialize);
        obj.ResourceType = JsonMapper.GetValue<LicenseResourceType>(o, nameof(ResourceType));
        obj.Signature = JsonMapper.GetValue<System.String>(o, nameof(Signature));
        obj.Host = JsonMapper.GetValue<System.String>(o, nameof(Host));
        obj.Port = JsonMapper.GetValue<int>(o, nameof(Port));
        obj.Region = JsonMapper.GetValue<System.String>(o, nameof(Region));
        obj.Features = JsonMapper.GetValue<System.UInt32[]>(o, nameof(Features));
        obj.Flags = JsonMapper.GetValue<uint>(o, nameof(Flags));
        obj.Mode = JsonMapper.GetValue<int>(o, nameof(Mode));
        obj.Timestamp = JsonMapper.GetValue<long>(o, nameof(Timestamp));
        obj.Level = JsonMapper.GetValue<int>(o, nameof(Level));
    }
}
// ----------------------------------------------------------------------------------------
/// <summary>
/// Product identity (name, version, edition)
/// </summary>
[JsonObject(MemberSerialization.OptIn), JsonConverter(typeof(MappedConverter<ProductInfo>))]
public class ProductInfo
{
    private string mName;
    private string mVersion;
    private string mEdition;
    public ProductInfo() { }
    /// <summary>
    /// Copy constructor: it copies the three string references, which gives an independent copy
    /// because strings are immutable; other must not be null, or reading other.Name throws
    /// NullReferenceException.
    /// </summary>
    public ProductInfo(ProductInfo other)
    {
        Name = other.Name;
        Version = other.Version;
        Edition = other.Edition;
    }
    /// <summary>
    /// Product name
    /// </summary>
    [JsonProperty("a")] public string Name { get => mName; set => mName = value; }
    /// <summary>
    /// Product version
    /// </summary>
    [JsonProperty("b")] public string Version { get => mVersion; set => mVersion = value; }
    /// <summary>
    /// Product edition
    /// </summary>
    [JsonProperty("c")] public string Edition { get => mEdition; set => mEdition = value; }
    /// <summary>
    /// Clears all three fields to null; IsSameProduct still works afterwards, since String.Compare
    /// treats two nulls as equal.
    /// </summary>
    public void Reset() { Name = null; Version = null; Edition = null; }
    /// <summary>
    /// Convert this object to text
    /// </summary>
    public override string ToString()
    {
        // Null parts render as empty text, so a product with no version prints as "Name=App,
        // Version=, Edition=Pro".
        return $"Name={Name}, Version={Version}, Edition={Edition}";
    }

    /// <summary>
    /// Compare 2 products
    /// </summary>
    /// <param name="client">compare source object</param>
    /// <param name="server">compare target object</param>
    /// <param name="any_version">ignore the version</param>
    public static bool IsSameProduct(ProductInfo client, ProductInfo server, bool any_version = false)
    {
        // The third argument of String.Compare makes each comparison ignore case. Both arguments
        // must be non-null objects, but their strings may be null: two nulls count as equal, and
        // null against text counts as different.
        if (String.Compare(client.Name, server.Name, true) != 0)
            return false;
        // Version is consulted only when any_version is false. Example: client App/1.0/Pro against
        // server APP/2.0/pro gives false, but gives true with any_version set, because name and
        // edition match apart from case.
        if (any_version || String.Compare(client.Version, server.Version, true) == 0)
            return String.Compare(client.Edition, server.Edition, true) == 0;
        // Reached only when the names match, any_version is false and the versions differ.
        return false;
    }
    /// <summary>
    /// Compare product to a stored record
    /// </summary>
    public static bool MatchesKey(ProductInfo client, IRecord server)
    {
        // Compares the name with the record's Code and the edition with its Tag, both ignoring
        // case; version takes no part, so App/1.0/Pro and App/3.0/PRO match the same record.
        return String.Compare(client.Name, server.Code, true) == 0 && String.Compare(client.Edition, server.Tag, true) == 0;
    }

    /// <summary>
    /// Serialize product to json object
    /// </summary>
    public static void Serialize(ProductInfo obj, JObject o)
    {
        // Writes full-name keys, not the short JsonProperty keys; Deserialize and Populate read
        // the same nameof names, so renaming a property changes the key on both sides together.
        o[nameof(Name)] = obj.Name;
        o[nameof(Version)] = obj.Version;
        o[nameof(Edition)] = obj.Edition;
    }
    /// <summary>
    /// DeSerialize product from json object
    /// </summary>
    public static ProductInfo Deserialize(JObject o)
    {
        // Builds a new instance through the parameterless constructor and fills all three strings
        // from the same keys Serialize writes.
        return new ProductInfo()
        {
            Name = JsonMapper.GetValue<System.String>(o, nameof(Name)),
            Version = JsonMapper.GetValue<System.String>(o, nameof(Version)),
            Edition = JsonMapper.GetValue<System.String>(o, nameof(Edition)),
        };
    }
    /// <summary>
    /// DeSerialize product to existing object
    /// </summary>
    public static void Populate(ProductInfo obj, JObject o)
    {
        // Reads the same keys as Deserialize but writes into the caller's object, replacing all
        // three values.
        obj.Name = JsonMapper.GetValue<System.String>(o, nameof(Name));
        obj.Version = JsonMapper.GetValue<System.String>(o, nameof(Version));
        obj.Edition = JsonMapper.GetValue<System.String>(o, nameof(Edition));
    }
}
// ----------------------------------------------------------------------------------------
/// <summary>
/// License record of a product
/// </summary>
[JsonObject(MemberSerialization.OptIn), JsonConverter(typeof(MappedConverter<LicenseRecord>))]
public class LicenseRecord
{
    /// <summary>
    /// Backing fields; Info, Product and Contact hold nested objects, the other four hold an enum
    /// and plain integers.
    /// </summary>
    private LicenseInfo4 mInfo;
    private ProductInfo mProduct;
    private LicenseResourceType mType;
    private int mQuantity;
    private ContactInfo mContact;
    private int mDuration;
    private int mLimit;

    /// <summary>
    /// Leaves Info, Product and Contact null; Deserialize does not use this overload, since it
    /// passes all three to the other constructor.
    /// </summary>
    public LicenseRecord() { }
    /// <summary>
    /// The three nested objects are constructor parameters bound to keys "a", "b" and "e"; the
    /// scalars under "c", "d", "f" and "g" are set only through their setters.
    /// </summary>
    [JsonConstructor]
    public LicenseRecord(
        [JsonProperty("a")] LicenseInfo4 info,
        [JsonProperty("b")] ProductInfo product,
        [JsonProperty("e")] ContactInfo contact)
    {
        Info = info;
        Product = product;
        Contact = contact;
    }

    /// <summary>
    /// License information
    /// </summary>
    [JsonProperty("a")] public LicenseInfo4 Info { get => mInfo; set => mInfo = value; }
    /// <summary>
    /// Product information
    /// </summary>
    [JsonProperty("b")] public ProductInfo Product { get => mProduct; set => mProduct = value; }
    /// <summary>
    /// License resource type
    /// </summary>
    [JsonProperty("c")] public LicenseResourceType ResourceType { get => mType; set => mType = value; }
    [JsonProperty("d")] public int Quantity { get => mQuantity; set => mQuantity = value; }
    /// <summary>
    /// Contact information
    /// </summary>
    [JsonProperty("e")] public ContactInfo Contact { get => mContact; set => mContact = value; }
    [JsonProperty("f")] public int Duration { get => mDuration; set => mDuration = value; }
    [JsonProperty("g")] public int Limit { get => mLimit; set => mLimit = value; }

    /// <summary>
    /// Serialize license record to json object
    /// </summary>
    public static void Serialize(LicenseRecord obj, JObject o)
    {
        // Each nested object uses its own writer: LicenseInfo4.ToJson, ProductInfo.Serialize and
        // ContactInfo.Serialize. The reads pair these with LicenseInfo4.FromJson,
        // ProductInfo.Deserialize and ContactInfo.Deserialize, so a change to a nested format must
        // keep each pair in step.
        o[nameof(Info)] = JsonMapper.ToJsonObject<LicenseInfo4>(obj.Info, LicenseInfo4.ToJson);
        o[nameof(Product)] = JsonMapper.ToJsonObject<ProductInfo>(obj.Product, ProductInfo.Serialize);
        // Written as an int and read back as LicenseResourceType, like the resource type in
        // LicenseRequest.
        o[nameof(ResourceType)] = (int)obj.ResourceType;
        o[nameof(Quantity)] = obj.Quantity;
        o[nameof(Contact)] = JsonMapper.ToJsonObject<ContactInfo>(obj.Contact, ContactInfo.Serialize);
        o[nameof(Duration)] = obj.Duration;
        o[nameof(Limit)] = obj.Limit;
    }
    /// <summary>
    /// DeSerialize license record from json object
    /// </summary>
    public static LicenseRecord Deserialize(JObject o)
    {
        // The three nested objects are read as constructor arguments in the order Info, Product,
        // Contact; the initializer then sets the four scalars.
        return new LicenseRecord(
            JsonMapper.GetObject<LicenseInfo4>(o, nameof(Info), LicenseInfo4.FromJson),
            JsonMapper.GetObject<ProductInfo>(o, nameof(Product), ProductInfo.Deserialize),
            JsonMapper.GetObject<ContactInfo>(o, nameof(Contact), ContactInfo.Deserialize))
        {
            ResourceType = JsonMapper.GetValue<LicenseResourceType>(o, nameof(ResourceType)),
            Quantity = JsonMapper.GetValue<int>(o, nameof(Quantity)),
            Duration = JsonMapper.GetValue<int>(o, nameof(Duration)),
            Limit = JsonMapper.GetValue<int>(o, nameof(Limit)),
        };
    }
    /// <summary>
    /// DeSerialize license record to existing object
    /// </summary>
    public static void Populate(LicenseRecord obj, JObject o)
    {
        // Replaces each nested object on obj with a newly read one instead of filling the existing
        // instances.
        obj.Info = JsonMapper.GetObject<LicenseInfo4>(o, nameof(Info), LicenseInfo4.FromJson);
        obj.Product = JsonMapper.GetObject<ProductInfo>(o, nameof(Product), ProductInfo.Deserialize);
        obj.ResourceType = JsonMapper.GetValue<LicenseResourceType>(o, nameof(ResourceType));
        obj.Quantity = JsonMapper.GetValue<int>(o, nameof(Quantity));
        obj.Contact = JsonMapper.GetObject<ContactInfo>(o, nameof(Contact), ContactInfo.Deserialize);
        obj.Duration = JsonMapper.GetValue<int>(o, nameof(Duration));
        obj.Limit = JsonMapper.GetValue<int>(o, nameof(Limit));
    }
}
// ----------------------------------------------------------------------------------------
/// <summary>
/// Activation settings
/// </summary>
[JsonObject(MemberSerialization.OptIn), JsonConverter(typeof(MappedConverter<ActivationInfo>))]
public class ActivationInfo
{
    private int mRetries;
    private LicenseErrorKind mStart;
    private ErrorKind mEnd;
    private int mInterval;
    private int mOffset;
    private bool mEnabled;

    [JsonConstructor]
    public ActivationInfo()
    {
        Interval = LicenseNative.GetErrorCode();
    }

    [JsonProperty("f")] public int Retries { get => mRetries; set => mRetries = value; }
    [JsonProperty("a")] public LicenseErrorKind Start { get => mStart; set => mStart = value; }
    [JsonProperty("b")] public ErrorKind End { get => mEnd; set => mEnd = value; }
    [JsonProperty("c")] public int Interval { get => mInterval; set => mInterval = value; }
    [JsonProperty("d")] public int Offset { get => mOffset; set => mOffset = value; }
    [JsonProperty("e")] public bool Enabled { get => mEnabled; set => mEnabled = value; }

    /// <summary>
    /// Serialize activation settings to json object
    /// </summary>
    public static void Serialize(ActivationInfo obj, JObject o)
    {
        // Start and End have different enum types, LicenseErrorKind and ErrorKind, yet both are
        // written as plain ints; each read must name the matching type for its key.
        o[nameof(Retries)] = obj.Retries;
        o[nameof(Start)] = (int)obj.Start;
        o[nameof(End)] = (int)obj.End;
        o[nameof(Interval)] = obj.Interval;
        o[nameof(Offset)] = obj.Offset;
        o[nameof(Enabled)] = obj.Enabled;
    }
    /// <summary>
    /// DeSerialize activation settings from json object
    /// </summary>
    public static ActivationInfo Deserialize(JObject o)
    {
        // The object initializer runs after the constructor body, so every property, Interval
        // included, ends up with the value read from o rather than the one the constructor set.
        return new ActivationInfo()
        {
            Retries = JsonMapper.GetValue<int>(o, nameof(Retries)),
            Start = JsonMapper.GetValue<LicenseErrorKind>(o, nameof(Start)),
            End = JsonMapper.GetValue<ErrorKind>(o, nameof(End)),
            Interval = JsonMapper.GetValue<int>(o, nameof(Interval)),
            Offset = JsonMapper.GetValue<int>(o, nameof(Offset)),
            Enabled = JsonMapper.GetValue<bool>(o, nameof(Enabled)),
        };
    }
    /// <summary>
    /// DeSerialize activation settings to existing object
    /// </summary>
    public static void Populate(ActivationInfo obj, JObject o)
    {
        // Overwrites all six properties of an existing object from the same keys Deserialize uses;
        // the constructor does not run here.
        obj.Retries = JsonMapper.GetValue<int>(o, nameof(Retries));
        obj.Start = JsonMapper.GetValue<LicenseErrorKind>(o, nameof(Start));
        obj.End = JsonMapper.GetValue<ErrorKind>(o, nameof(End));
        obj.Interval = JsonMapper.GetValue<int>(o, nameof(Interval));
        obj.Offset = JsonMapper.GetValue<int>(o, nameof(Offset));
        obj.Enabled = JsonMapper.GetValue<bool>(o, nameof(Enabled));
    }
}
// ----------------------------------------------------------------------------------------
/// <summary>
/// Contact address
/// </summary>
[JsonObject(MemberSerialization.OptIn), JsonConverter(typeof(MappedConverter<ContactInfo>))]
public class ContactInfo
{
    private string mStreet;
    private string mCity;
    private string mPostalCode;

    /// <summary>
    /// Short keys "a", "b" and "c" are for attribute-driven serialization; the static methods use
    /// Street, City and PostalCode instead.
    /// </summary>
    [JsonProperty("a")] public string Street { get => mStreet; set => mStreet = value; }
    [JsonProperty("b")] public string City { get => mCity; set => mCity = value; }
    [JsonProperty("c")] public string PostalCode { get => mPostalCode; set => mPostalCode = value; }

    /// <summary>
    /// Serialize contact to json object
    /// </summary>
    public static void Serialize(ContactInfo obj, JObject o)
    {
        // Three plain string copies; nothing is trimmed, checked or combined.
        o[nameof(Street)] = obj.Street;
        o[nameof(City)] = obj.City;
        o[nameof(PostalCode)] = obj.PostalCode;
    }
    /// <summary>
    /// DeSerialize contact from json object
    /// </summary>
    public static ContactInfo Deserialize(JObject o)
    {
        return new ContactInfo()
        {
            Street = JsonMapper.GetValue<System.String>(o, nameof(Street)),
            City = JsonMapper.GetValue<System.String>(o, nameof(City)),
            PostalCode = JsonMapper.GetValue<System.String>(o, nameof(PostalCode)),
        };
    }
    /// <summary>
    /// DeSerialize contact to existing object
    /// </summary>
    public static void Populate(ContactInfo obj, JObject o)
    {
        obj.Street = JsonMapper.GetValue<System.String>(o, nameof(Street));
        obj.City = JsonMapper.GetValue<System.String>(o, nameof(City));
        obj.PostalCode = JsonMapper.GetValue<System.String>(o, nameof(PostalCode));
    }
    /// <summary>
    /// Parameterless constructor used by Deserialize; all three strings start null.
    /// </summary>
    public ContactInfo() { }
}
// ----------------------------------------------------------------------------------------
/// <summary>
/// License check-out request of a client
/// </summary>
[JsonObject(MemberSerialization.OptIn), JsonConverter(typeof(MappedConverter<LicenseResource2>))]
public class LicenseResource2
{
    /// <summary>
    /// Backing fields; Owner and Header hold nested objects, Features holds an array, and the rest
    /// hold strings, numbers and an enum.
    /// </summary>
    private ProductInfo mOwner;
    private LicenseInfo4 mHeader;
    private LicenseResourceType mResourceType;
    private string mKey;
    private string mSecret;
    private string mSignature;
    private uint mRevision;
    private uint[] mFeatures;
    private int mMaxSeats;
    private int mLifetime;

    [JsonProperty("a")] public ProductInfo Owner { get => mOwner; set => mOwner = value; }
    [JsonProperty("b")] public LicenseInfo4 Header { get => mHeader; set => mHeader = value; }
    [JsonProperty("c")] public LicenseResourceType ResourceType { get => mResourceType; set => mResourceType = value; }
    [JsonProperty("d")] public string Key { get => mKey; set => mKey = value; }
    [JsonProperty("e")] public string Secret { get => mSecret; set => mSecret = value; }
    [JsonProperty("f")] public string Signature { get => mSignature; set => mSignature = value; }
    [JsonProperty("g")] public uint Revision { get => mRevision; set => mRevision = value; }
    [JsonProperty("h")] public uint[] Features { get => mFeatures; set => mFeatures = value; }
    [JsonProperty("i")] public int MaxSeats { get => mMaxSeats; set => mMaxSeats = value; }
    [JsonProperty("j")] public int Lifetime { get => mLifetime; set => mLifetime = value; }

    /// <summary>
    /// Serialize check-out request to json object
    /// </summary>
    public static void WriteJson(LicenseResource2 obj, JObject o)
    {
        // Owner and Header use the same nested writers that LicenseRecord uses for Product and
        // Info, so the three types share the ProductInfo and LicenseInfo4 formats.
        o[nameof(Owner)] = JsonMapper.ToJsonObject<ProductInfo>(obj.Owner, ProductInfo.Serialize);
        o[nameof(Header)] = JsonMapper.ToJsonObject<LicenseInfo4>(obj.Header, LicenseInfo4.ToJson);
        o[nameof(ResourceType)] = (int)obj.ResourceType;
        o[nameof(Key)] = obj.Key;
        o[nameof(Secret)] = obj.Secret;
        o[nameof(Signature)] = obj.Signature;
        o[nameof(Revision)] = obj.Revision;
        // The array is handed to JArray directly, without the ToArray call used in LicenseRequest;
        // a null list still stays null.
        o[nameof(Features)] = obj.Features != null ? new JArray(obj.Features) : null;
        o[nameof(MaxSeats)] = obj.MaxSeats;
        o[nameof(Lifetime)] = obj.Lifetime;
    }
    /// <summary>
    /// DeSerialize check-out request from json object
    /// </summary>
    public static LicenseResource2 ReadJson(JObject o)
    {
        // Reading is delegated to FillFromJson, so the key list exists only once; a new property
        // needs adding only there and in WriteJson.
        var obj = new LicenseResource2();
        FillFromJson(obj, o);
        return obj;
    }
    /// <summary>
    /// DeSerialize check-out request to existing object
    /// </summary>
    public static void FillFromJson(LicenseResource2 obj, JObject o)
    {
        // Assigns all ten properties; the nested Owner and Header are replaced by newly read
        // objects, not updated in place.
        obj.Owner = JsonMapper.GetObject<ProductInfo>(o, nameof(Owner), ProductInfo.Deserialize);
        obj.Header = JsonMapper.GetObject<LicenseInfo4>(o, nameof(Header), LicenseInfo4.FromJson);
        obj.ResourceType = JsonMapper.GetValue<LicenseResourceType>(o, nameof(ResourceType));
        obj.Key = JsonMapper.GetValue<System.String>(o, nameof(Key));
        obj.Secret = JsonMapper.GetValue<System.String>(o, nameof(Secret));
        obj.Signature = JsonMapper.GetValue<System.String>(o, nameof(Signature));
        obj.Revision = JsonMapper.GetValue<uint>(o, nameof(Revision));
        obj.Features = JsonMapper.GetValue<System.UInt32[]>(o, nameof(Features));
        obj.MaxSeats = JsonMapper.GetValue<int>(o, nameof(MaxSeats));
        obj.Lifetime = JsonMapper.GetValue<int>(o, nameof(Lifetime));
    }
}
// ----------------------------------------------------------------------------------------
/// <summary>
/// Result of a check-out: the license, its session token and the free count
/// </summary>
[JsonObject(MemberSerialization.OptIn), JsonConverter(typeof(MappedConverter<ActivationRequest>))]
public class ActivationRequest
{
    /// <summary>
    /// Identity is declared as ActivationRecord, but both directions go through LicenseData2's
    /// ToJson and FromJson.
    /// </summary>
    private ActivationRecord mIdentity;
    private string mToken;
    private int mVersion;
    private int mFlags;

    [JsonProperty("a")] public ActivationRecord Identity { get => mIdentity; set => mIdentity = value; }
    [JsonProperty("b")] public string Token { get => mToken; set => mToken = value; }
    [JsonProperty("c")] public int Version { get => mVersion; set => mVersion = value; }
    [JsonProperty("d")] public int Flags { get => mFlags; set => mFlags = value; }

    public static void WriteJson(ActivationRequest obj, JObject o)
    {
        o[nameof(Identity)] = JsonMapper.ToJsonObject<LicenseData2>(obj.Identity as LicenseData2, LicenseData2.ToJson);
        o[nameof(Token)] = obj.Token;
        o[nameof(Version)] = obj.Version;
        o[nameof(Flags)] = obj.Flags;
    }
    public static ActivationRequest ReadJson(JObject o)
    {
        // Same pattern as LicenseResource2: a fresh object filled by FillFromJson, so the read
        // logic lives in one place.
        var obj = new ActivationRequest();
        FillFromJson(obj, o);
        return obj;
    }
    public static void FillFromJson(ActivationRequest obj, JObject o)
    {
        // The LicenseData2 read by FromJson is stored in the ActivationRecord-typed property.
        obj.Identity = JsonMapper.GetObject<LicenseData2>(o, nameof(Identity), LicenseData2.FromJson);
        obj.Token = JsonMapper.GetValue<System.String>(o, nameof(Token));
        obj.Version = JsonMapper.GetValue<int>(o, nameof(Version));
        obj.Flags = JsonMapper.GetValue<int>(o, nameof(Flags));
    }
}
// ----------------------------------------------------------------------------------------
/// <summary>
/// Answer of a check-out or check request
/// </summary>
[JsonObject(MemberSerialization.OptIn), JsonConverter(typeof(MappedConverter<ClientRequest>))]
public class ClientRequest
{
    /// <summary>
    /// Backing fields; Request holds a nested ActivationRequest, and the other four hold two enums,
    /// an int and a bool.
    /// </summary>
    private ActivationRequest mRequest;
    private LicenseErrorKind mPolicy;
    private ErrorKind mScope;
    private int mTimeout;
    private bool mEnabled;

    [JsonProperty("a")] public ActivationRequest Request { get => mRequest; set => mRequest = value; }
    [JsonProperty("b")] public LicenseErrorKind Policy { get => mPolicy; set => mPolicy = value; }
    [JsonProperty("c")] public ErrorKind Scope { get => mScope; set => mScope = value; }
    [JsonProperty("d")] public int Timeout { get => mTimeout; set => mTimeout = value; }
    [JsonProperty("e")] public bool Enabled { get => mEnabled; set => mEnabled = value; }

    public static void WriteJson(ClientRequest obj, JObject o)
    {
        // Nests ActivationRequest through its own WriteJson, which in turn nests LicenseData2, so
        // one call writes three levels.
        o[nameof(Request)] = JsonMapper.ToJsonObject<ActivationRequest>(obj.Request, ActivationRequest.WriteJson);
        // Policy and Scope are two enum types written as ints; FillFromJson reads them back as
        // LicenseErrorKind and ErrorKind respectively.
        o[nameof(Policy)] = (int)obj.Policy;
        o[nameof(Scope)] = (int)obj.Scope;
        o[nameof(Timeout)] = obj.Timeout;
        o[nameof(Enabled)] = obj.Enabled;
    }
    public static ClientRequest ReadJson(JObject o)
    {
        var obj = new ClientRequest();
        FillFromJson(obj, o);
        return obj;
    }
    public static void FillFromJson(ClientRequest obj, JObject o)
    {
        // Reads the nested request with ActivationRequest.ReadJson, the counterpart of the
        // WriteJson call used when writing.
        obj.Request = JsonMapper.GetObject<ActivationRequest>(o, nameof(Request), ActivationRequest.ReadJson);
        obj.Policy = JsonMapper.GetValue<LicenseErrorKind>(o, nameof(Policy));
        obj.Scope = JsonMapper.GetValue<ErrorKind>(o, nameof(Scope));
        obj.Timeout = JsonMapper.GetValue<int>(o, nameof(Timeout));
        obj.Enabled = JsonMapper.GetValue<bool>(o, nameof(Enabled));
    }
}
// ----------------------------------------------------------------------------------------
/// <summary>
/// Check-in request: the session to release
/// </summary>
[JsonObject(MemberSerialization.OptIn), JsonConverter(typeof(MappedConverter<ProductRequest>))]
public class ProductRequest
{
    private string mName;
    private bool mIsEnabled;

    [JsonProperty("a")] public string Name { get => mName; set => mName = value; }
    [JsonProperty("b")] public bool IsEnabled { get => mIsEnabled; set => mIsEnabled = value; }

    public static void WriteJson(ProductRequest obj, JObject o)
    {
        // Two keys, Name and IsEnabled; FillFromJson reads the same two names.
        o[nameof(Name)] = obj.Name;
        o[nameof(IsEnabled)] = obj.IsEnabled;
    }
    public static ProductRequest ReadJson(JObject o)
    {
        var obj = new ProductRequest();
        FillFromJson(obj, o);
        return obj;
    }
    public static void FillFromJson(ProductRequest obj, JObject o)
    {
        // Values come straight from JsonMapper.GetValue; this method adds no default or check of
        // its own.
        obj.Name = JsonMapper.GetValue<System.String>(o, nameof(Name));
        obj.IsEnabled = JsonMapper.GetValue<bool>(o, nameof(IsEnabled));
    }
}
// ----------------------------------------------------------------------------------------
/// <summary>
/// Answer of a check-in request
/// </summary>
[JsonObject(MemberSerialization.OptIn), JsonConverter(typeof(MappedConverter<HostInfo>))]
public class HostInfo
{
    private int mCode;
    private LicenseErrorKind mStatus;

    [JsonProperty("a")] public int Code { get => mCode; set => mCode = value; }
    [JsonProperty("b")] public LicenseErrorKind Status { get => mStatus; set => mStatus = value; }

    public static void WriteJson(HostInfo obj, JObject o)
    {
        // Status goes out as an int and comes back as LicenseErrorKind through FillFromJson.
        o[nameof(Code)] = obj.Code;
        o[nameof(Status)] = (int)obj.Status;
    }
    public static HostInfo ReadJson(JObject o)
    {
        var obj = new HostInfo();
        FillFromJson(obj, o);
        return obj;
    }
    public static void FillFromJson(HostInfo obj, JObject o)
    {
        // Overwrites both fields of the caller's object from the Code and Status keys.
        obj.Code = JsonMapper.GetValue<int>(o, nameof(Code));
        obj.Status = JsonMapper.GetValue<LicenseErrorKind>(o, nameof(Status));
    }
}
// ----------------------------------------------------------------------------------------
/// <summary>
/// Answer of a consumable availability check
/// </summary>
[JsonObject(MemberSerialization.OptIn), JsonConverter(typeof(MappedConverter<ClientSettings>))]
public class ClientSettings
{
    private bool mIsActive;
    private LicenseErrorKind mMode;
    private ErrorKind mRegion;
    private int mMaxRetries;
    private bool mVerbose;

    [JsonProperty("a")] public bool IsActive { get => mIsActive; set => mIsActive = value; }
    [JsonProperty("b")] public LicenseErrorKind Mode { get => mMode; set => mMode = value; }
    [JsonProperty("c")] public ErrorKind Region { get => mRegion; set => mRegion = value; }
    [JsonProperty("d")] public int MaxRetries { get => mMaxRetries; set => mMaxRetries = value; }
    [JsonProperty("e")] public bool Verbose { get => mVerbose; set => mVerbose = value; }

    public static void WriteJson(ClientSettings obj, JObject o)
    {
        // Mode and Region are enums, LicenseErrorKind and ErrorKind, written as ints; the other
        // three are written as they are.
        o[nameof(IsActive)] = obj.IsActive;
        o[nameof(Mode)] = (int)obj.Mode;
        o[nameof(Region)] = (int)obj.Region;
        o[nameof(MaxRetries)] = obj.MaxRetries;
        o[nameof(Verbose)] = obj.Verbose;
    }
    public static ClientSettings ReadJson(JObject o)
    {
        // A new object filled by FillFromJson, which overwrites all five properties from the keys
        // WriteJson writes.
        var obj = new ClientSettings();
        FillFromJson(obj, o);
        return obj;
    }
    public static void FillFromJson(ClientSettings obj, JObject o)
    {
        obj.IsActive = JsonMapper.GetValue<bool>(o, nameof(IsActive));
        obj.Mode = JsonMapper.GetValue<LicenseErrorKind>(o, nameof(Mode));
        obj.Region = JsonMapper.GetValue<ErrorKind>(o, nameof(Region));
        obj.MaxRetries = JsonMapper.GetValue<int>(o, nameof(MaxRetries));
        obj.Verbose = JsonMapper.GetValue<bool>(o, nameof(Verbose));
    }
}
