/*
 * Stores and reads typed settings in a ConfigStore whose values are strings. Each Set method turns
 * a value into text and hands it to TryAdd. Each Get or Enumerate method reads the raw text and
 * passes it to a TryCast helper, which calls the caller's defaultValue factory when the text is
 * missing or will not parse. The Get methods look up one entry by name, type and contentIn. The
 * Enumerate methods take two-part keys from GetAll(contentIn, name) or three-part keys from
 * GetAll(name), and they are lazy Select projections, so parsing and default calls happen only as
 * the result is enumerated.
 */
using System;
using System.Linq;

public static class StoreExtensions
{
    /// <summary>
    /// int.ToString and int.TryParse both use the current culture, so a value written and read
    /// under the same culture reads back unchanged.
    /// </summary>
    public static void SetInt(this ConfigStore k, string name, string type, string contentIn, int valueIn)
    {
        k.TryAdd(name, type, contentIn, valueIn.ToString());
    }

    public static int GetInt(this ConfigStore k, string name, string type, string contentIn, Func<int> defaultValue)
    {
        // The store lookup gets a factory that yields null, so the typed default is applied only
        // by TryCastInt. For example, "42" gives 42, while null, "abc" or an overflowing
        // "2147483648" all call defaultValue.
        return TryCastInt(k.Get(name, type, contentIn, () => null), defaultValue);
    }

    public static System.Collections.Generic.IEnumerable<(string values, int value)> EnumerateInts(this ConfigStore k, string contentIn, string name, Func<int> defaultValue)
    {
        // The first tuple element is the store's Item1 as returned, and only Item2 is parsed;
        // defaultValue may be called once for each entry that does not parse.
        return k.GetAll(contentIn, name).Select(value => (value.Item1, TryCastInt(value.Item2, defaultValue)));
    }

    public static System.Collections.Generic.IEnumerable<(string type, string contentIn, int value)> EnumerateGroupedInts(this ConfigStore k, string name, Func<int> defaultValue)
    {
        return k.GetAll(name).Select(value => (value.Item1, value.Item2, TryCastInt(value.Item3, defaultValue)));
    }

    public static void SetBool(this ConfigStore k, string name, string type, string contentIn, bool valueIn)
    {
        // bool.ToString writes "True" or "False", and bool.TryParse accepts these regardless of
        // case, so the value reads back unchanged.
        k.TryAdd(name, type, contentIn, valueIn.ToString());
    }

    public static bool GetBool(this ConfigStore k, string name, string type, string contentIn, Func<bool> defaultValue)
    {
        return TryCastBool(k.Get(name, type, contentIn, () => null), defaultValue);
    }

    public static System.Collections.Generic.IEnumerable<(string values, bool value)> EnumerateBools(this ConfigStore k, string contentIn, string name, Func<bool> defaultValue)
    {
        return k.GetAll(contentIn, name).Select(value => (value.Item1, TryCastBool(value.Item2, defaultValue)));
    }

    public static System.Collections.Generic.IEnumerable<(string type, string contentIn, bool value)> EnumerateGroupedBools(this ConfigStore k, string name, Func<bool> defaultValue)
    {
        return k.GetAll(name).Select(value => (value.Item1, value.Item2, TryCastBool(value.Item3, defaultValue)));
    }

    public static void SetDateTime(this ConfigStore k, string name, string type, string contentIn, DateTime valueIn)
    {
        // Writing and reading both go through DateFormatter, so the stored text matches the format
        // that TryCastDateTime parses.
        k.TryAdd(name, type, contentIn, DateFormatter.ToString(valueIn));
    }

    public static DateTime GetDateTime(this ConfigStore k, string name, string type, string contentIn, Func<DateTime> defaultValue)
    {
        return TryCastDateTime(k.Get(name, type, contentIn, () => null), defaultValue);
    }

    public static System.Collections.Generic.IEnumerable<(string values, DateTime value)> EnumerateDateTimes(this ConfigStore k, string contentIn, string name, Func<DateTime> defaultValue)
    {
        return k.GetAll(contentIn, name).Select(value => (value.Item1, TryCastDateTime(value.Item2, defaultValue)));
    }

    public static System.Collections.Generic.IEnumerable<(string type, string contentIn, DateTime value)> EnumerateGroupedDateTimes(this ConfigStore k, string name, Func<DateTime> defaultValue)
    {
        return k.GetAll(name).Select(value => (value.Item1, value.Item2, TryCastDateTime(value.Item3, defaultValue)));
    }

    public static void SetTimeSpan(this ConfigStore k, string name, string type, string contentIn, TimeSpan valueIn)
    {
        // TimeSpan.ToString writes the constant format, for example "1.02:03:04" for 1 day 2 h 3
        // min 4 s, which TimeSpan.TryParse reads back.
        k.TryAdd(name, type, contentIn, valueIn.ToString());
    }

    public static TimeSpan GetTimeSpan(this ConfigStore k, string name, string type, string contentIn, Func<TimeSpan> defaultValue)
    {
        return TryCastTimeSpan(k.Get(name, type, contentIn, () => null), defaultValue);
    }

    public static System.Collections.Generic.IEnumerable<(string values, TimeSpan value)> EnumerateTimeSpans(this ConfigStore k, string contentIn, string name, Func<TimeSpan> defaultValue)
    {
        return k.GetAll(contentIn, name).Select(value => (value.Item1, TryCastTimeSpan(value.Item2, defaultValue)));
    }

    public static System.Collections.Generic.IEnumerable<(string type, string contentIn, TimeSpan value)> EnumerateGroupedTimeSpans(this ConfigStore k, string name, Func<TimeSpan> defaultValue)
    {
        return k.GetAll(name).Select(value => (value.Item1, value.Item2, TryCastTimeSpan(value.Item3, defaultValue)));
    }

    public static void SetBytes(this ConfigStore k, string name, string type, string contentIn, byte[] valueIn)
    {
        // An empty array is stored as "", which GetBytes returns as an empty array rather than the
        // default. A null array makes ToBase64String throw.
        k.TryAdd(name, type, contentIn, System.Convert.ToBase64String(valueIn));
    }

    public static byte[] GetBytes(this ConfigStore k, string name, string type, string contentIn, Func<byte[]> defaultValue)
    {
        return TryCastByteArray(k.Get(name, type, contentIn, () => null), defaultValue);
    }

    public static System.Collections.Generic.IEnumerable<(string values, byte[] value)> EnumerateBytes(this ConfigStore k, string contentIn, string name, Func<byte[]> defaultValue)
    {
        return k.GetAll(contentIn, name).Select(value => (value.Item1, TryCastByteArray(value.Item2, defaultValue)));
    }

    public static System.Collections.Generic.IEnumerable<(string type, string contentIn, byte[] value)> EnumerateGroupedBytes(this ConfigStore k, string name, Func<byte[]> defaultValue)
    {
        return k.GetAll(name).Select(value => (value.Item1, value.Item2, TryCastByteArray(value.Item3, defaultValue)));
    }

    private static int TryCastInt(string wsKeyValue, Func<int> defaultValue)
    {
        int attributeValue;
        if (!int.TryParse(wsKeyValue, out attributeValue))
        {
            attributeValue = defaultValue();
        }
        return attributeValue;
    }

    private static bool TryCastBool(string wsKeyValue, Func<bool> defaultValue)
    {
        bool attributeValue;
        if (!bool.TryParse(wsKeyValue, out attributeValue))
        {
            attributeValue = defaultValue();
        }
        return attributeValue;
    }

    /// <summary>
    /// Null or empty text skips parsing; any exception from DateFormatter.ToDateTime is swallowed,
    /// so bad text yields defaultValue instead of an error.
    /// </summary>
    private static DateTime TryCastDateTime(string wsKeyValue, Func<DateTime> defaultValue)
    {
        if (!string.IsNullOrEmpty(wsKeyValue))
        {
            try
            {
                return DateFormatter.ToDateTime(wsKeyValue);
            }
            catch (Exception) {} //apenas seguiremos con el valor por defecto
        }
        return defaultValue();
    }

    private static TimeSpan TryCastTimeSpan(string wsKeyValue, Func<TimeSpan> defaultValue)
    {
        TimeSpan attributeValue;
        if (!TimeSpan.TryParse(wsKeyValue, out attributeValue))
        {
            attributeValue = defaultValue();
        }
        return attributeValue;
    }

    /// <summary>
    /// Unlike the other helpers, this one keeps a missing value apart from an empty one. Only null
    /// calls defaultValue, "" means an empty array, and other text is decoded; invalid Base64 is
    /// not caught, so FormatException reaches the caller.
    /// </summary>
    private static byte[] TryCastByteArray(string wsKeyValue, Func<byte[]> defaultValue)
    {
        switch (wsKeyValue)
        {
            case null:
                return defaultValue();
            case "":
                return System.Array.Empty<byte>();
            default:
                return System.Convert.FromBase64String(wsKeyValue);
        }
    }
}
