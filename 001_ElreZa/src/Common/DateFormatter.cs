using System;
using System.Globalization;

/// <summary>
/// Text forms of the server's times: log lines, stored values and file names
/// </summary>
public static class DateFormatter
{
    /// <summary>Log form, to the millisecond</summary>
    public static string Format(DateTime time)
    {
        return time.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
    }

    /// <summary>Log form of a time stamp</summary>
    public static string ToTimestampSpec(DateTime time)
    {
        return Format(time);
    }

    /// <summary>Reads a time that a client sends (the log form or ISO 8601)</summary>
    public static DateTime FromServerString(string text)
    {
        return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
    }

    /// <summary>Time of a UNIX time stamp (seconds since 1970)</summary>
    public static DateTime FromTimestamp(long seconds)
    {
        return DateTime.UnixEpoch.AddSeconds(seconds);
    }

    /// <summary>Sortable form, to the second</summary>
    public static string FormatDateTime(DateTime time)
    {
        return time.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
    }

    /// <summary>Day form, as used in file names</summary>
    public static string FormatDate(DateTime time)
    {
        return time.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
    }

    /// <summary>Stored form that keeps the kind of the time</summary>
    public static string ToString(DateTime time)
    {
        return time.ToString("o", CultureInfo.InvariantCulture);
    }

    /// <summary>Reads the stored form</summary>
    public static DateTime ToDateTime(string text)
    {
        return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
    }
}
