/*
 * Stores and reads typed values in an ILicenseRegistry, whose entries are strings addressed by
 * source, department and name. For each of int, bool, DateTime, TimeSpan and byte[] a setter turns
 * the value into text, a getter asks the registry with a null default and parses what comes back,
 * and two enumerators parse every named pair of a department or every triple of a source.
 * Unparseable or null text yields the caller's default delegate, called only then; binary text is
 * the one case where bad input throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public static class SettingsValueExtensions
{
    public static void SetValue(this ILicenseRegistry dictionary, string source, string department, string name,
        int value)
    {
        // Written as decimal text; 42 is stored as "42" and read back by int.TryParse.
        dictionary.SetValue(source, department, name, value.ToString());
    }

    public static int GetValue(this ILicenseRegistry dictionary, string source, string department, string name,
        Func<int> defaultValue)
    {
        // Null or non-numeric text such as "abc" fails int.TryParse, so defaultValue supplies the
        // result; "12" gives 12.
        return dictionary.GetValue(source, department, name, () => null as string).TryParseInt(defaultValue);
    }

    public static IEnumerable<(string key, int value)> EnumerateIntPairs(this ILicenseRegistry dictionary, string source, string department,
        Func<int> defaultValue)
    {
        // Select is lazy, so parsing and any default calls happen during enumeration, once per
        // entry on each pass.
        return dictionary.GetNamedPairs(source, department).Select(entry => (entry.Item1, entry.Item2.TryParseInt(defaultValue)));
    }

    public static IEnumerable<(string entryKey, string key, int value)> EnumerateIntTriples(this ILicenseRegistry dictionary,
        string source, Func<int> defaultValue)
    {
        // Item1 and Item2 pass through unchanged as entryKey and key; only Item3 is parsed.
        return dictionary.GetTripleEntries(source).Select(entry => (entry.Item1, entry.Item2, entry.Item3.TryParseInt(defaultValue)));
    }

    public static void SetValue(this ILicenseRegistry dictionary, string source, string department, string name,
        bool value)
    {
        // bool.ToString writes "True" or "False", which bool.TryParse accepts regardless of case.
        dictionary.SetValue(source, department, name, value.ToString());
    }

    public static bool GetValue(this ILicenseRegistry dictionary, string source, string department, string name,
        Func<bool> defaultValue)
    {
        // Only true/false text parses; "1", "yes", empty or null fall back to defaultValue.
        return dictionary.GetValue(source, department, name, () => null as string).TryParseBoolean(defaultValue);
    }

    public static IEnumerable<(string key, bool value)> EnumerateBoolPairs(this ILicenseRegistry dictionary, string source, string department,
        Func<bool> defaultValue)
    {
        return dictionary.GetNamedPairs(source, department).Select(entry => (entry.Item1, entry.Item2.TryParseBoolean(defaultValue)));
    }

    public static IEnumerable<(string entryKey, string key, bool value)> EnumerateBoolTriples(this ILicenseRegistry dictionary,
       string source, Func<bool> defaultValue)
    {
        return dictionary.GetTripleEntries(source).Select(entry => (entry.Item1, entry.Item2, entry.Item3.TryParseBoolean(defaultValue)));
    }

    public static void SetValue(this ILicenseRegistry dictionary, string source, string department, string name, DateTime value)
    {
        // Dates are written by ToStampString and read by ParseStamp, so those two formats must
        // stay matched for values to round-trip.
        dictionary.SetValue(source, department, name, DateTimeExtensions.ToStampString(value));
    }

    public static DateTime GetValue(this ILicenseRegistry dictionary, string source, string department, string name, Func<DateTime> defaultValue)
    {
        return dictionary.GetValue(source, department, name, () => null as string).TryParseDateTime(defaultValue);
    }

    public static IEnumerable<(string key, DateTime value)> EnumerateDatePairs(this ILicenseRegistry dictionary, string source, string department,
        Func<DateTime> defaultValue)
    {
        return dictionary.GetNamedPairs(source, department).Select(entry => (entry.Item1, entry.Item2.TryParseDateTime(defaultValue)));
    }

    public static IEnumerable<(string entryKey, string key, DateTime value)> EnumerateDateTriples(this ILicenseRegistry dictionary,
       string source, Func<DateTime> defaultValue)
    {
        return dictionary.GetTripleEntries(source).Select(entry => (entry.Item1, entry.Item2, entry.Item3.TryParseDateTime(defaultValue)));
    }

    public static void SetValue(this ILicenseRegistry dictionary, string source, string department, string name, TimeSpan value)
    {
        // The default TimeSpan format writes 1 day 2 hours as "1.02:00:00", which
        // TimeSpan.TryParse reads back.
        dictionary.SetValue(source, department, name, value.ToString());
    }

    public static TimeSpan GetValue(this ILicenseRegistry dictionary, string source, string department, string name, Func<TimeSpan> defaultValue)
    {
        return dictionary.GetValue(source, department, name, () => null as string).TryParseTimeSpan(defaultValue);
    }

    public static IEnumerable<(string key, TimeSpan value)> EnumerateTimeSpanPairs(this ILicenseRegistry dictionary, string source, string department,
        Func<TimeSpan> defaultValue)
    {
        return dictionary.GetNamedPairs(source, department).Select(entry => (entry.Item1, entry.Item2.TryParseTimeSpan(defaultValue)));
    }

    public static IEnumerable<(string entryKey, string key, TimeSpan value)> EnumerateTimeSpanTriples(this ILicenseRegistry dictionary,
       string source, Func<TimeSpan> defaultValue)
    {
        return dictionary.GetTripleEntries(source).Select(entry => (entry.Item1, entry.Item2, entry.Item3.TryParseTimeSpan(defaultValue)));
    }

    public static void SetValue(this ILicenseRegistry dictionary, string source, string department, string name, byte[] value)
    {
        // An empty array is stored as "", which TryParseBinary maps back to an empty array rather
        // than to the default.
        dictionary.SetValue(source, department, name, Convert.ToBase64String(value));
    }

    public static byte[] GetValue(this ILicenseRegistry dictionary, string source, string department, string name, Func<byte[]> defaultValue)
    {
        // Null text gives the default, empty text an empty array, any other text is
        // Base64-decoded.
        return dictionary.GetValue(source, department, name, () => null as string).TryParseBinary(defaultValue);
    }

    public static IEnumerable<(string key, byte[] value)> EnumerateBytePairs(this ILicenseRegistry dictionary, string source, string department,
        Func<byte[]> defaultValue)
    {
        return dictionary.GetNamedPairs(source, department).Select(entry => (entry.Item1, entry.Item2.TryParseBinary(defaultValue)));
    }

    public static IEnumerable<(string entryKey, string key, byte[] value)> EnumerateByteTriples(this ILicenseRegistry dictionary,
       string source, Func<byte[]> defaultValue)
    {
        return dictionary.GetTripleEntries(source).Select(entry => (entry.Item1, entry.Item2, entry.Item3.TryParseBinary(defaultValue)));
    }

    private static int TryParseInt(this string text, Func<int> defaultValue)
    {
        // Because the default is a delegate, its cost or side effects occur only when parsing
        // fails.
        return int.TryParse(text, out int v) ? v : defaultValue.Invoke();
    }

    private static bool TryParseBoolean(this string text, Func<bool> defaultValue)
    {
        return bool.TryParse(text, out bool v) ? v : defaultValue.Invoke();
    }

    private static DateTime TryParseDateTime(this string text, Func<DateTime> defaultValue)
    {
        // Null or empty text skips parsing; any exception from ParseStamp is swallowed so a
        // malformed stamp yields the default.
        if (!string.IsNullOrEmpty(text))
            try
            {
                return DateTimeExtensions.ParseStamp(text);
            }
            catch (Exception) { }

        return defaultValue.Invoke();
    }

    private static TimeSpan TryParseTimeSpan(this string text, Func<TimeSpan> defaultValue)
    {
        return TimeSpan.TryParse(text, out var v) ? v : defaultValue();
    }

    private static byte[] TryParseBinary(this string text, Func<byte[]> defaultValue)
    {
        // Unlike the other parsers, failures are not caught here: text that is not Base64, such as
        // "abc", makes Convert.FromBase64String throw FormatException.
        return text switch
        {
            null => defaultValue(),
            "" => Array.Empty<byte>(),
            _ => Convert.FromBase64String(text)
        };
    }
}
