using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class ItemJsonConverter : JsonConverter
{
    public override bool CanConvert(Type objectType)
    {
        return typeof(LicenseInfo).IsAssignableFrom(objectType);
    }

    public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
    {
        var profiles = new List<LicenseInfo>();
        // Each Read steps to the next array element; the loop ends at the first token that is not
        // an object, such as the closing bracket.
        while (reader.Read() && reader.TokenType == JsonToken.StartObject)
        {
            JObject jObject = JObject.Load(reader);
            // This field's value picks the concrete type through CreateTarget, before any other
            // property is read.
            var commandName = (string)jObject[ResourceStrings.GetString(168)];

            LicenseInfo hsProperties = CreateTarget(commandName);
            // Populate copies the remaining properties onto the instance already chosen.
            serializer.Populate(jObject.CreateReader(), hsProperties);
            profiles.Add(hsProperties);
        }

        return profiles;
    }

    public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
    {
        // Only reading is supported; serializing through this converter always throws.
        throw new NotSupportedException();
    }

    /// <summary>
    /// Receives a textual key and returns the item that corresponds to it.
    /// </summary>
    /// <param name="type">A textual key naming the kind of item.</param>
    /// <returns>The object that corresponds to the key.</returns>
    /// <exception cref="InvalidOperationException">Thrown when the key is not known.</exception>
    protected virtual LicenseInfo CreateTarget(string type)
    {
        if (type == ResourceStrings.GetString(156))
        {
            return new WindowsEventLogProvider();
        }
        if (type == ResourceStrings.GetString(3959))
        {
            return new SendMailRule();
        }
        // An unrecognised key throws instead of being skipped, so one unknown item fails the whole
        // read.
        throw new InvalidOperationException(ResourceStrings.GetString(3960) + type + ResourceStrings.GetString(3910));
    }
}
