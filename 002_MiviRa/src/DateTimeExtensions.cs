/*
 * Converts DateTime values to and from text. A stamp is a date part and a time part joined by a
 * separator, and each part has its own format from StringTable. The file also converts Unix
 * seconds and shows elapsed time. Parse methods throw on bad input, while TryParse methods return
 * false.
 */
using System;
using System.Globalization;

public static class DateTimeExtensions
{
    public static string ToStampString(this DateTime dateTime) => ToDateString(dateTime) + StringTable.egc(39519) + ToTimeString(dateTime);

    public static DateTime ParseStamp(string s)
    {
        // The split is on every '-', so the date and time text must contain no hyphen themselves,
        // or the part count will not be 2.
        string[] parts = s.Split('-', System.StringSplitOptions.None);
        if (parts.Length != 2)
        {
            throw new System.InvalidOperationException(StringTable.egc(39517) + s + StringTable.egc(39434));
        }

        System.DateTime date = ParseDate(parts[0]);
        System.DateTime time = ParseTime(parts[1]);
        // Only the calendar day of the first part and the time of day of the second part are kept.
        return date.Date.Add(time.TimeOfDay);
    }

    public static bool TryParseStamp(string s, out DateTime d)
    {
        d = default(System.DateTime);
        string[] parts = s.Split('-', System.StringSplitOptions.None);
        if (parts.Length != 2)
        {
            return false;
        }

        if (!TryParseDate(parts[0], out System.DateTime date))
        {
            return false;
        }

        if (!TryParseTime(parts[1], out System.DateTime time))
        {
            return false;
        }

        d = date.Date.Add(time.TimeOfDay);
        return true;
    }

    public static string ToDateString(this DateTime d) => d.ToString(StringTable.egc(43953));
    /// <summary>
    /// ParseExact with a null provider reads with the current culture, whereas the TryParse
    /// variants use the invariant culture.
    /// </summary>
    public static DateTime ParseDate(string s) => DateTime.ParseExact(s, StringTable.egc(43846), null);
    public static bool TryParseDate(string s, out DateTime d) => DateTime.TryParseExact(s, StringTable.egc(43861), CultureInfo.InvariantCulture, DateTimeStyles.None, out d);

    public static string ToTimeString(this DateTime d) => d.ToString(StringTable.egc(43878));
    public static DateTime ParseTime(string s) => DateTime.ParseExact(s, StringTable.egc(43893), null);
    public static bool TryParseTime(string s, out DateTime d) => DateTime.TryParseExact(s, StringTable.egc(43896), CultureInfo.InvariantCulture, DateTimeStyles.None, out d);

    /// <summary>
    /// The epoch value has DateTimeKind.Unspecified, so results carry no UTC marker. For example,
    /// 3600 gives one hour past epoch midnight.
    /// </summary>
    public static DateTime FromUnixSeconds(uint v) => new DateTime(1970, 1, 1).AddSeconds(v);
    public static DateTime FromUnixSeconds(long v) => new DateTime(1970, 1, 1).AddSeconds(v);
    /// <summary>
    /// The elapsed part subtracts d from UtcNow, so d is expected in UTC. default(DateTime) returns
    /// fixed text instead.
    /// </summary>
    public static string ToRelativeString(this DateTime d) => d != default(DateTime) ? ToTimeString(d) + StringTable.egc(43798) + (System.DateTime.UtcNow - d).ToString(StringTable.egc(43795)) : StringTable.egc(43811);
}
