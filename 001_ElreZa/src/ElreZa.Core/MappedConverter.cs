/*
 * Json.NET converter that hands the work to the delegates registered in JsonMapper for exactly T.
 * Writing builds a JObject with the Writers entry and writes it out. Reading returns default for
 * null tokens, patches an existing value in place through Loaders, or creates a new value through
 * Readers. Each path throws when the delegate it needs is not registered.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Text;

/// <summary>
/// This is converter for classes that use the functions registered in JsonMapper.
/// </summary>
public class MappedConverter<T> : Newtonsoft.Json.JsonConverter<T>
{
    public override void WriteJson(JsonWriter writer, T value, JsonSerializer serializer)
    {
        // Lookup uses typeof(T), not the value's runtime type, so a derived instance is written
        // with T's writer.
        if (JsonMapper.Writers.TryGetValue(typeof(T), out var build) == true) {
            var jsonObject = new JObject();
            build(value, jsonObject);
            jsonObject.WriteTo(writer);
            return;
        }
        throw new Exception(ResourceStrings.GetString(10755) + typeof(T).FullName);
    }
    public override T ReadJson(JsonReader reader, Type objectType, T existingValue, bool hasExistingValue, JsonSerializer serializer)
    {
        if (reader.TokenType == JsonToken.Null) {
            return default(T);
        }
        if (hasExistingValue == true) {
            if (existingValue == null) {
                return existingValue;
            }
            if (JsonMapper.Loaders.TryGetValue(typeof(T), out var build) == true) {
                // JObject.Load consumes the whole object from the reader and throws if the current
                // token does not start an object.
                var jsonObject = JObject.Load(reader);
                build(existingValue, jsonObject);
                return existingValue;
            }
            throw new Exception(ResourceStrings.GetString(10964) + typeof(T).FullName);
        }
        else {
            if (JsonMapper.Readers.TryGetValue(typeof(T), out var build) == true) {
                var jsonObject = JObject.Load(reader);
                return (T)build(jsonObject);
            }
            throw new Exception(ResourceStrings.GetString(10929) + typeof(T).FullName);
        }
    }
}
