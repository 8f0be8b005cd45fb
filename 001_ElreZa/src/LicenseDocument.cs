using PellaRix;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// Class <c>LicenseDocument</c> stores the response detail.
/// </summary>
[JsonObject(MemberSerialization.OptOut)]
[JsonConverter(typeof(MappedConverter<LicenseDocument>))]
public class LicenseDocument
{
    /// <summary>
    /// Timestamp is a 32-bit int. WriteTo, Parse and Populate take their key names from
    /// ResourceStrings rather than from the JsonProperty attributes.
    /// </summary>
    private int version;
    private int status;
    private int timestamp;
    private string payload;

    /// <summary>
    /// Version
    /// </summary>
    [JsonProperty("version")]
    public int Version { get => version; set => version = value; }

    /// <summary>
    /// Return status code
    /// </summary>
    [JsonProperty("status")]
    public int Status { get => status; set => status = value; }

    /// <summary>
    /// Timestamp
    /// </summary>
    [JsonProperty("timestamp")]
    public int Timestamp { get => timestamp; set => timestamp = value; }

    /// <summary>
    /// Payload
    /// </summary>
    [JsonProperty("payload")]
    public string Payload { get => payload; set => payload = value; }

    /// <summary>
    /// Initilizes new instance of this class.
    /// </summary>
    public LicenseDocument()
    {
        // Only a newly constructed instance starts with Version 100; Parse and Populate both
        // assign Version again.
        this.Version = 100;
    }

    /// <summary>
    /// Creates a json object from given object.
    /// </summary>
    /// <param name="document">given input object</param>
    /// <param name="json">given json object</param>
    public static void WriteTo(LicenseDocument document, JObject json)
    {
        // Setting a JObject entry replaces any value already under that key, and other keys in
        // json are left as they are. A null document throws here before anything is written.
        json[ResourceStrings.GetString(4481)] = document.Version;
        json[ResourceStrings.GetString(4206)] = document.Status;
        json[ResourceStrings.GetString(7671)] = document.Timestamp;
        json[ResourceStrings.GetString(7637)] = document.Payload;
    }

    /// <summary>
    /// Creates a new instance of this class from a given json object.
    /// </summary>
    /// <param name="json">given json object.</param>
    /// <returns>the converted instance from the given input.</returns>
    public static LicenseDocument Parse(JObject json)
    {
        // The initializer runs after the constructor, so the default Version of 100 is replaced by
        // what JsonMapper returns.
        return new LicenseDocument()
        {
            Version = JsonMapper.GetValue<int>(json, ResourceStrings.GetString(6460)),
            Status = JsonMapper.GetValue<int>(json, ResourceStrings.GetString(6445)),
            Timestamp = JsonMapper.GetValue<int>(json, ResourceStrings.GetString(6420)),
            Payload = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(6430))
        };
    }

    /// <summary>
    /// Updates a new instance vlaue from a given json object.
    /// </summary>
    /// <param name="document">given instance of this class</param>
    /// <param name="json">given json object</param>
    public static void Populate(LicenseDocument document, JObject json)
    {
        // All four members are always assigned, so values the instance held before are not kept.
        document.Version = JsonMapper.GetValue<int>(json, ResourceStrings.GetString(694));
        document.Status = JsonMapper.GetValue<int>(json, ResourceStrings.GetString(696));
        document.Timestamp = JsonMapper.GetValue<int>(json, ResourceStrings.GetString(673));
        document.Payload = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(683));
    }
}
