/*
 * Registry of per-type delegates that turn objects into JObjects (Writers), create objects from
 * JObjects (Readers) and patch existing objects from JObjects (Loaders). The Register methods wrap
 * typed callbacks in object-typed lambdas and store them under the given Type, replacing any
 * earlier entry. Serialize and Deserialize look up the exact runtime or requested type, so base
 * and derived types do not match each other, and they throw when no entry exists. The static
 * helpers let those callbacks build and read nested objects, arrays and plain values, mapping
 * missing or null tokens to null or default.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

/// <summary>
/// This is factory class for object <-> json by using functions.
/// </summary>
public class JsonMapper
{
    // Serialize.
    // From object to json.
    public static Dictionary<Type, Action<object, JObject>> Writers = new Dictionary<Type, Action<object, JObject>>();
    // Deserialize.
    // From json to object.
    public static Dictionary<Type, Func<JObject, object>> Readers = new Dictionary<Type, Func<JObject, object>>();
    // Patch.
    public static Dictionary<Type, Action<object, JObject>> Loaders = new Dictionary<Type, Action<object, JObject>>();
    public static string Serialize(object value)
    {
        // A null value yields a null string, not the JSON text null.
        if (value == null)
        {
            return null;
        }
        if (Writers.TryGetValue(value.GetType(), out var build) == false)
        {
            throw new Exception(ResourceStrings.GetString(10845) + value.GetType().FullName);
        }
        var json = new JObject();
        build(value, json);
        // JObject.ToString uses indented formatting by default.
        return json.ToString();
    }
    public static T Deserialize<T>(string json)
    {
        // Null or empty text returns default(T) without consulting Readers; text that is not a
        // JSON object makes JObject.Parse throw.
        if (string.IsNullOrEmpty(json) == false)
        {
            var jsonObject = JObject.Parse(json);

            // The cast on the result throws if the registered reader returns something that is not
            // a T.
            if (Readers.TryGetValue(typeof(T), out var build) == true) {
                return (T)build(jsonObject);
            }
            throw new Exception(ResourceStrings.GetString(10788) + typeof(T).FullName);
        }
        return default;
    }
    public static JObject ToJsonObject<T>(T value, Action<T, JObject> build)
    {
        JObject object_ = null;
        {
            // When value is null, build is never called and the result is null.
            if (value != null)
            {
                var json = new JObject();
                build(value, json);
                object_ = json;
            }
        }
        return object_;
    }
    public static JArray ToJsonArray<T>(T[] values, Action<T, JObject> build)
    {
        JArray array = null;
        {
            if (values != null)
            {
                var array2 = new JArray();
                foreach (var item in values)
                {
                    JObject object_ = null;
                    // Null items are still added as null entries, so the array keeps the same
                    // length and order as the input.
                    if (item != null)
                    {
                        object_ = new JObject();
                        build(item, object_);
                    }
                    array2.Add(object_);
                }
                array = array2;
            }
        }
        return array;
    }
    public static T GetObject<T>(JObject rootObject, string key, Func<JObject, T> build)
    {
        T result = default(T);
        {
            var token = rootObject[key];
            if (token != null && !(token.Type == JTokenType.Null))
            {
                // A token of any other type, such as an array or a number, is ignored and
                // default(T) is returned.
                if (token is JObject @object)
                {
                    result = build(@object);
                }
            }
        }
        return result;
    }
    public static List<T> GetList<T>(JObject rootObject, string key, Func<JObject, T> build)
    {
        List<T> result = null;
        {
            if (rootObject[key] is JToken l && !(l == null || l.Type == JTokenType.Null)) {
                if (l is JArray array) {
                    // Each element is cast to JObject, so a JSON null or a non-object element in
                    // the array throws InvalidCastException.
                    result = array.Children().Select(v => build((JObject)v)).ToList();
                }
            }
        }
        return result;
    }
    public static T GetValue<T>(JObject rootObject, string key)
    {
        T result = default(T);
        {
            if (rootObject[key] is JToken token && !(token == null || token.Type == JTokenType.Null))
            {
                // A token that cannot be converted to T makes ToObject throw.
                result = token.ToObject<T>();
            }
        }
        return result;
    }
    public static bool IsRegistered<T>()
    {
        // Only Writers is checked, so a type with just a reader or loader registered reports
        // false.
        return Writers.ContainsKey(typeof(T));
    }
    public static void RegisterWriter<T>(Type type, Action<T, JObject> build)
    {
        // The key type and T are separate; if a value of the key type is not a T, the cast throws
        // when Serialize runs.
        Writers[type] = (object value, JObject object_) =>
        {
            build((T)value, object_);
        };
    }
    public static void RegisterReader<T>(Type type, Func<JObject, T> build)
    {
        Readers[type] = (JObject object_) =>
        {
            return build(object_);
        };
    }
    public static void RegisterLoader<T>(Type type, Action<T, JObject> build)
    {
        Loaders[type] = (object value, JObject object_) =>
        {
            build((T)value, object_);
        };
    }
}
