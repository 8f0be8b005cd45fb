using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

/// <summary>
/// Json.NET converter that always creates a new T with Creator and fills it from the JSON. Any
/// existingValue is ignored. Creator must be set for every non-null token.
/// </summary>
public class PopulatingJsonConverter<T> : JsonConverter<T>
{
    public PopulatingJsonConverter(Func<T> createObj = null, Func<T, JsonSerializer> serializerSelector = null, JsonConverter[] converters = null)
    {
        Creator = createObj;
        SerializerFactory = serializerSelector;
        Converters = converters;
    }

    public Func<T> Creator { get; }
    public Func<T, JsonSerializer> SerializerFactory { get; }
    public JsonConverter[] Converters { get; }

    public override T ReadJson(JsonReader reader, Type objectType, T existingValue, bool hasExistingValue, JsonSerializer serializer)
    {
        switch (reader.TokenType)
        {
            default:
                var existing = Creator();
                // Population uses its own serializer instead of the one passed in, so the caller's
                // settings do not apply unless they are repeated in Converters or
                // SerializerFactory.
                CreateSerializer(existing).Populate(reader, existing);
                return existing;
            // A JSON null returns default(T) and never calls Creator.
            case JsonToken.Null:
                return default;
        }
    }

    /// <summary>
    /// False makes Json.NET write T with its normal contract, so WriteJson is never called.
    /// </summary>
    public override bool CanWrite => false;

    public override void WriteJson(JsonWriter writer, T value, JsonSerializer serializer)
    {
        serializer.Serialize(writer, value);
    }

    protected virtual T CreateDefault()
    {
        return Creator();
    }

    protected virtual JsonSerializer CreateSerializer(T existing)
    {
        // SerializerFactory wins when set. Otherwise the serializer carries only Converters, or an
        // empty list when Converters is null.
        return SerializerFactory != null ? SerializerFactory(existing) : JsonSerializer.Create(new JsonSerializerSettings { Converters = Converters ?? Array.Empty<JsonConverter>() });
    }

    public override string ToString()
    {
        return base.ToString() + ":" + typeof(T).Name;
    }
}

/// <summary>
/// Lets T be an abstract type or interface while reading always produces a T2.
/// </summary>
public class ActivatingJsonConverter<T, T2> : PopulatingJsonConverter<T> where T2 : T, new()
{
    public ActivatingJsonConverter() : base(() => new T2())
    {
    }
}

public class JsonFileLoader
{
    public static void PopulateFromFile(object instance, string filePath)
    {
        try
        {
            // A missing file leaves the instance unchanged.
            if (File.Exists(filePath))
            {
                var bytes = File.ReadAllBytes(filePath);
                PopulateFromBytes(instance, bytes);
            }
        }
        catch (Exception e)
        {

        }
    }
    public static void PopulateFromBytes(object instance, byte[] bytes)
    {
        try
        {
            // The buffer is unmasked in place, so the caller's array is changed. This must run
            // before the UTF-8 decode.
            SignedPayloadVerifier.ApplyMasks(bytes, bytes, bytes.Length, true);
            var str = System.Text.Encoding.UTF8.GetString(bytes);
            JsonConvert.PopulateObject(str, instance);
        }
        catch (Exception e)
        {

        }
    }
}

public class PersistAttribute : Attribute
{

}

public class TypeReferenceAttribute : Attribute
{
    readonly Type _type;

    public TypeReferenceAttribute(Type type)
    {
        _type = type;
    }

    public Type TargetType => _type;
}

public class LoadableAttribute : Attribute
{

}

public class SettingsReader : IDisposable
{
    public string FilePath { get { return _filePath; } }
    public JObject Data { get { return _data; } }

    private readonly string _filePath;
    private readonly JObject _data;
    public SettingsReader(string filePath)
    {
        _filePath = filePath;
        if (!File.Exists(this.FilePath))
            _data = new JObject();
        else
        {
            string json = File.ReadAllText(filePath);
            _data = !string.IsNullOrEmpty(json) ? JObject.Parse(json) : new JObject();
        }
    }

    public string GetValue(JObject obj, string key, Func<string> defaultValue)
    {
        // obj is null when GetSection finds no section, and then the default is used. The body
        // runs at most once.
        while (obj != null)
        {
            // Only a non-null scalar counts. Objects, arrays and JSON null fall back to the
            // default.
            if (obj[key] is JValue jvalue && jvalue.Value != null)
                return jvalue.Value.ToString();
            else
                break;
        }
        return defaultValue();
    }
    public string GetValue(string path, string key, Func<string> defaultValue)
    {
        var jobject = GetSection(path);
        return GetValue(jobject, key, defaultValue);
    }
    public int GetValue(JObject obj, string key, Func<int> defaultValue)
    {
        // A stored "5" or 5 parses. Values such as 3.5 or numbers beyond the int range give the
        // default.
        var retval = int.TryParse(GetValue(obj, key, () => null), out var result);
        return retval ? result : defaultValue();
    }
    public int GetValue(string path, string key, Func<int> defaultValue)
    {
        var jobject = GetSection(path);
        return GetValue(jobject, key, defaultValue);
    }
    public bool GetValue(JObject obj, string key, Func<bool> defaultValue)
    {
        // Accepts a JSON true, which becomes "True", as well as the strings the writer stores.
        var retval = bool.TryParse(GetValue(obj, key, () => null), out var result);
        return retval ? result : defaultValue();
    }
    public bool GetValue(string path, string key, Func<bool> defaultValue)
    {
        var jobject = GetSection(path);
        return GetValue(jobject, key, defaultValue);
    }

    /// <summary>
    /// Walks a dotted path such as "a.b" through nested objects. Returns null when any step is
    /// missing or is not an object.
    /// </summary>
    public JObject GetSection(string path)
    {
        var JsonObject = this.Data as JObject;
        foreach (var key in path.Split('.'))
        {
            var result = JsonObject[key] as JObject;
            if (result == null)
            {
                return null;
            }
            JsonObject = result;
        }
        return JsonObject;
    }

    public void Dispose()
    {
    }
}

public class SettingsFileWriter : IDisposable
{
    public string FilePath { get { return _filePath; } }
    public Stream Stream { get { return _stream; } }
    public JObject Document { get { return _data; } }

    readonly string _filePath;
    readonly Stream _stream;
    readonly JObject _data;
    protected bool isNew;
    public SettingsFileWriter(string filePath)
    {
        _filePath = filePath;

        // This is checked before opening because OpenOrCreate creates the file.
        isNew = !File.Exists(FilePath);
        // The file stays locked against all other access until Dispose.
        _stream = new FileStream(FilePath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
        string json = null;
        // The reader is left undisposed because disposing it would close _stream, which Dispose
        // still writes to.
        json = new StreamReader(_stream).ReadToEnd();
        _data = !string.IsNullOrEmpty(json) ? JObject.Parse(json) : new JObject();
    }

    /// <summary>
    /// Every value is stored as a JSON string. For example 5 is stored as "5" and true as "True",
    /// and the reader's TryParse accepts both.
    /// </summary>
    public void SetValue(JObject obj, string key, string value)
    {
        obj[key] = new JValue(value);
    }
    public void SetValue(string path, string key, string value)
    {
        var jobject = GetSection(path);
        SetValue(jobject, key, value);
    }
    public void SetValue(JObject obj, string key, int value)
    {
        SetValue(obj, key, value.ToString());
    }
    public void SetValue(string path, string key, int value)
    {
        var jobject = GetSection(path);
        SetValue(jobject, key, value.ToString());
    }
    public void SetValue(JObject obj, string key, bool value)
    {
        SetValue(obj, key, value.ToString());
    }
    public void SetValue(string path, string key, bool value)
    {
        var jobject = GetSection(path);
        SetValue(jobject, key, value.ToString());
    }

    public JObject GetSection(string path)
    {
        var JsonObject = this.Document as JObject;
        foreach (var key in path.Split('.'))
        {
            var result = JsonObject[key] as JObject;
            if (result == null)
            {
                // A missing step is created. An existing non-object value at that key is replaced
                // by an empty object.
                JsonObject[key] = result = new JObject();
            }
            JsonObject = result;
        }
        return JsonObject;
    }

    public void Dispose()
    {
        var json = _data.ToString();
        _stream.Seek(0, SeekOrigin.Begin);
        // Truncating drops any trailing bytes when the new JSON is shorter than the old.
        _stream.SetLength(0);
        using (var writer = new StreamWriter(_stream))
        {
            writer.Write(json);
        }
        _stream.Dispose();
        // ACL settings are restored only on files this writer created.
        if (isNew)
        {
            FileHelper.TryRestoreAclSettings(new FileInfo(FilePath));
        }
    }
}

public class JsonMapper
{
    public static string Serialize(object instance)
    {
        if (instance == null) return default;

        // Lookup uses the exact runtime type, so a subclass needs its own registration.
        if (Writers.TryGetValue(instance.GetType(), out var serializer))
        {
            var write = new JObject();
            serializer(instance, write);
            return write.ToString();
        }

        throw new Exception("Could not serialize " + instance.GetType().FullName);
    }

    public static T Deserialize<T>(string json)
    {
        if (string.IsNullOrEmpty(json)) return default;

        var obj = JObject.Parse(json);
        if (Readers.TryGetValue(typeof(T), out var deserializer))
        {
            return (T)deserializer(obj);
        }

        throw new Exception("Could not deserialize " + typeof(T).FullName);
    }

    public static JObject ToJObject<T>(T instance, Action<T, JObject> writer)
    {
        if (instance == null) return null;

        var write = new JObject();
        writer(instance, write);

        return write;
    }

    public static JArray ToJArray<T>(T[] instance, Action<T, JObject> writer)
    {
        if (instance == null) return null;

        var write = new JArray();
        foreach (var inst in instance)
        {
            // Null elements stay as null entries, so indices match the source array.
            JObject obj = null;
            if (inst != null)
            {
                obj = new JObject();
                writer(inst, obj);
            }
            write.Add(obj);
        }

        return write;
    }

    public static T GetObjectWith<T>(JObject jtoken, string propertyName, Func<JObject, T> deserializer)
    {
        if (jtoken.TryGetValue(propertyName, out var _jtoken))
        {
            if (_jtoken != null && _jtoken.Type != JTokenType.Null && _jtoken is JObject _jobj)
            {
                return deserializer(_jobj);
            }
        }
        return default;
    }

    public static List<T> GetList<T>(JObject jtoken, string propertyName, Func<JObject, T> deserializer)
    {
        if (jtoken.TryGetValue(propertyName, out var _jtoken))
        {
            if (_jtoken != null && _jtoken.Type != JTokenType.Null && _jtoken is JArray _jobj)
            {
                // Each element is cast to JObject. A non-object element throws
                // InvalidCastException.
                return _jobj.Children().Select(x => deserializer((JObject)x)).ToList();
            }
        }
        return null;
    }

    public static T GetValueAs<T>(JObject jtoken, string propertyName)
    {
        if (jtoken.TryGetValue(propertyName, out var _jtoken))
        {
            if (_jtoken != null && _jtoken.Type != JTokenType.Null)
            {
                return _jtoken.ToObject<T>();
            }
        }
        return default;
    }

    /// <summary>
    /// Checks writers only. A registered reader alone does not count.
    /// </summary>
    public static bool IsRegistered<T>()
    {
        return Writers.ContainsKey(typeof(T));
    }

    public static void RegisterWriter<T>(Type type, Action<T, JObject> serializer)
    {
        // A later registration for the same type replaces the earlier one.
        Writers[type] = (instance, jobj) => serializer((T)instance, jobj);

    }

    public static void RegisterReader<T>(Type type, Func<JObject, T> deserializer)
    {
        Readers[type] = (jobj) => deserializer(jobj);

    }

    public static void RegisterSecondaryWriter<T>(Type type, Action<T, JObject> converter)
    {
        // Used to fill an existing instance from JSON when Json.NET passes one to
        // RegisteredJsonConverter.
        SecondaryWriters[type] = (instance, jobj) => converter((T)instance, jobj);
    }

    public static Dictionary<Type, Action<object, JObject>> Writers = new Dictionary<Type, Action<object, JObject>>();
    public static Dictionary<Type, Func<JObject, object>> Readers = new Dictionary<Type, Func<JObject, object>>();
    public static Dictionary<Type, Action<object, JObject>> SecondaryWriters = new Dictionary<Type, Action<object, JObject>>();
}

public class RegisteredJsonConverter<T> : JsonConverter<T>
{
    public override void WriteJson(JsonWriter writer, T value, JsonSerializer serializer)
    {
        // Looks up the declared T, not the runtime type of value.
        if (JsonMapper.Writers.TryGetValue(typeof(T), out var serialize))
        {
            var json = new JObject();
            serialize(value, json);
            json.WriteTo(writer);
        }
        else
        {
            throw new Exception("Could not serialize " + typeof(T).FullName);
        }
    }

    public override T ReadJson(JsonReader reader, Type objectType, T existingValue, bool hasExistingValue, JsonSerializer serializer)
    {
        if (reader.TokenType == JsonToken.Null)
        {
            return default;
        }
        if (hasExistingValue)
        {
            if (existingValue == null)
            {
                return existingValue;
            }
            // An existing instance is filled in place and returned, not replaced.
            if (JsonMapper.SecondaryWriters.TryGetValue(typeof(T), out var converter))
            {
                var jobj = JObject.Load(reader);
                converter(existingValue, jobj);

                return existingValue;
            }
            else
            {
                throw new Exception("Could not populate " + typeof(T).FullName);
            }
        }
        else
        {
            if (JsonMapper.Readers.TryGetValue(typeof(T), out var deserializer))
            {
                var jobj = JObject.Load(reader);
                return (T)deserializer(jobj);
            }
            else
            {
                throw new Exception("Could not deserialize " + typeof(T).FullName);
            }
        }
    }
}
