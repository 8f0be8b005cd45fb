/*
 * Carries a request envelope with five fields (version, method, url, timestamp, payload) between
 * an object and a Newtonsoft JObject. ToJson writes each property under its JSON name, FromJson
 * builds a new envelope from a JObject, and PopulateFrom overwrites the fields of an existing one.
 * The class attributes send serialization through MappedConverter.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// OptIn means only members marked JsonProperty are serialized, which are exactly the five below.
/// </summary>
[JsonObject(MemberSerialization.OptIn), JsonConverter(typeof(MappedConverter<ServerEnvelope>))]
public class ServerEnvelope
{
    [JsonProperty("version")]
    public int Version { get; set; }

    [JsonProperty("method")]
    public string Method { get; set; }

    [JsonProperty("url")]
    public string Url { get; set; }

    [JsonProperty("timestamp")]
    public int Timestamp { get; set; }

    [JsonProperty("payload")]
    public string Payload { get; set; }

    /// <summary>
    /// Assigning through the JObject indexer replaces any existing value under each key and leaves
    /// other keys in place.
    /// </summary>
    public static void ToJson(ServerEnvelope envelope, JObject json)
    {
        json["version"] = envelope.Version;
        json["method"] = envelope.Method;
        json["url"] = envelope.Url;
        json["timestamp"] = envelope.Timestamp;
        json["payload"] = envelope.Payload;
    }

    /// <summary>
    /// The key strings must match the JsonProperty names above, or a round trip loses that field.
    /// </summary>
    public static ServerEnvelope FromJson(JObject json) => new ServerEnvelope
    {
        Version = JsonMapper.GetValue<int>(json, "version"),
        Method = JsonMapper.GetValue<string>(json, "method"),
        Url = JsonMapper.GetValue<string>(json, "url"),
        Timestamp = JsonMapper.GetValue<int>(json, "timestamp"),
        Payload = JsonMapper.GetValue<string>(json, "payload")
    };

    /// <summary>
    /// Overwrites all five fields of the given instance rather than creating one.
    /// </summary>
    public static void PopulateFrom(ServerEnvelope envelope, JObject json)
    {
        envelope.Version = JsonMapper.GetValue<int>(json, "version");
        envelope.Method = JsonMapper.GetValue<string>(json, "method");
        envelope.Url = JsonMapper.GetValue<string>(json, "url");
        envelope.Timestamp = JsonMapper.GetValue<int>(json, "timestamp");
        envelope.Payload = JsonMapper.GetValue<string>(json, "payload");
    }
}
