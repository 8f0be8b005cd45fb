/*
 * Formats a TimeSpan as localized "days hours minutes seconds" text. Leading zero units are
 * skipped, but every unit after the first printed one is kept. For example, 1 hour 5 seconds gives
 * "1 <hours> 0 <minutes> 5 <seconds>". Seconds are always printed, so a zero span gives "0
 * <seconds>". A negative span fails every guard and prints only its total seconds, e.g. -90.
 */
using System;
using System.Text;

public static class TimeSpanFormatExtensions
{
    public static string ToReadableString(this TimeSpan Obj)
    {
        StringBuilder SB;

        int TotalDays, TotalHours, TotalMinutes;
        int NumHours, NumMinutes, NumSeconds;

        TotalDays = (int)Obj.TotalDays;
        TotalHours = (int)Obj.TotalHours;
        TotalMinutes = (int)Obj.TotalMinutes;

        NumHours = TotalHours;
        NumMinutes = TotalMinutes;
        NumSeconds = (int)Obj.TotalSeconds;
        SB = new StringBuilder();

        // Once days are printed, the smaller units switch from totals to their within-day
        // components.
        if (TotalDays > 0)
        {
            SB.Append(TotalDays.ToString()).Append(" ").Append(MiviRa.Properties.Resources.eth).Append(" ");
            NumHours = Obj.Hours; NumMinutes = Obj.Minutes; NumSeconds = Obj.Seconds;
        }

        if (SB.Length > 0 || NumHours > 0)
        {
            SB.Append(NumHours.ToString()).Append(" ").Append(MiviRa.Properties.Resources.eti).Append(" ");
            NumMinutes = Obj.Minutes; NumSeconds = Obj.Seconds;
        }

        if (SB.Length > 0 || NumMinutes > 0)
        {
            SB.Append(NumMinutes.ToString()).Append(" ").Append(MiviRa.Properties.Resources.etp).Append(" ");
            NumSeconds = Obj.Seconds;
        }

        SB.Append(NumSeconds.ToString()).Append(" ").Append(MiviRa.Properties.Resources.etu);

        return SB.ToString();
    }
}
