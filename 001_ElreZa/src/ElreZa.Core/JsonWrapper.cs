/*
 * Read-only helper that pulls typed values out of a JObject by a dotted path. It returns the
 * caller's default when the path is missing or the token has the wrong JSON type. GetToken walks
 * the path one segment at a time, and every getter goes through it. GetObject and GetObjectList
 * wrap any objects they find in new wrappers and put empty JObjects in place of missing or
 * non-object tokens, so neither returns null.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

/// <summary>
/// A JObject wrapper that could extract value easily.
/// </summary>
public class JsonWrapper
{
    public JsonWrapper(JObject rootToken)
    {
        this.Json = rootToken;
    }
    public JObject Json{
        get;
    }


    public bool IsObject => this.Json.Type == JTokenType.Object;

    // Extraction methods.
    public JsonWrapper GetObject(string key)
    {
        return new JsonWrapper(this.GetToken(key) as JObject ?? new JObject());
    }
    public List<JsonWrapper> GetObjectList(string key)
    {
        var values = new List<JsonWrapper>();
        if (this.GetToken(key) is JArray array)
        {
            for (int i = 0; array != null && i < array.Count; i++)
            {
                values.Add(new JsonWrapper(array[i] as JObject ?? new JObject()));
            }
        }
        return values;
    }
    public string GetString(string key, string defaultValue)
    {
        JToken t = this.GetToken(key);
        // Only a JValue holding a string counts, so a number or bool at the key returns
        // defaultValue instead of its text.
        string stringValue = !(t != null && t.Type != JTokenType.Null && t is JValue value) ? null : value.Value as string;
        if (stringValue is null == true)
        {
            stringValue = defaultValue;
        }
        return stringValue;
    }
    public int GetInt(string key, int defaultValue)
    {
        // Only JSON integer tokens are accepted; a float such as 3.0 or the string "3" returns
        // defaultValue.
        JValue value = this.GetToken(key) is JToken t && t.Type == JTokenType.Integer ? t as JValue : null;
        if (value is null)
        {
            return defaultValue;
        }
        // An integer outside the int range makes Convert.ToInt32 throw OverflowException.
        return System.Convert.ToInt32(value.Value);
    }
    public int GetClampedInt(string key, int minValue, int maxValue, int defaultValue)
    {
        int? value = this.GetToken(key) is JToken t && t.Type == JTokenType.Integer && t is JValue ? new int?(System.Convert.ToInt32((t as JValue).Value)) : null;
        if (value is null)
        {
            return defaultValue;
        }
        // Example: with min 0 and max 10, a stored 15 returns 10, -3 returns 0 and 7 returns 7.
        if (value.Value < minValue)
        {
            value = new int?(minValue);
        }
        else if (value.Value > maxValue)
        {
            value = new int?(maxValue);
        }
        return value.Value;
    }
    public bool GetBool(string key, bool defaultValue)
    {
        JValue value = this.GetToken(key) is JToken t && t.Type == JTokenType.Boolean ? t as JValue : null;
        if (value is null)
        {
            return defaultValue;
        }
        return System.Convert.ToBoolean(value.Value);
    }
    /// <summary>
    /// Returns the token at the given path, or null when a part of the path is missing.
    /// </summary>
    /// <param name="key">Path of the token. Split by '.'.</param>
    /// <returns></returns>
    JToken GetToken(string key)
    {
        JToken jObjectValue = this.Json;
        foreach (var s in key.Split('.'))
        {
            // A missing segment returns null. Indexing a JValue or JArray with a string key
            // throws, so a path running through a non-object value throws instead. A JSON null at
            // the last segment is returned as a token, and the getters treat it as absent.
            if (!(jObjectValue[s] is JToken token) || token == null)
            {
                return null;
            }
            jObjectValue = token;
        }
        return jObjectValue;
    }
}
