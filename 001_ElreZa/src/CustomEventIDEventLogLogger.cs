/*
 * Writes log messages to the Windows Event Log under a source name taken from ResourceStrings,
 * registering that source first if it does not yet exist, and maps logging levels onto event entry
 * types. Any failure while checking, creating or writing the source is caught and reported through
 * Trace rather than thrown to the caller.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Win32.SafeHandles;
using System;
using System.Diagnostics;
using System.Diagnostics.Eventing.Reader;
using System.Security;
using System.Text;
using AlviTro.Properties;

/// <summary>
/// Logger to write logs to the Windows EventLog.
/// </summary>
public class WindowsEventLogProvider : NotificationRuleBase
{
    public const string WriteEventLogOperation = "WriteWindowsEventLog";
    public const string LicenseServerName = "ElreZa";
    public override string RuleType => ResourceStrings.GetString(74);
    public override void Notify(LogLevel logLevel, int eventId, string message)
    {
        try
        {
            string SourceName = ResourceStrings.GetString(26);
            if (!EventLog.SourceExists(SourceName))
            {
                EventLog.CreateEventSource(SourceName, Resources.EventLogSourceDescription);
            }
            EventLog.WriteEntry(SourceName, message, ToEventLogEntryType(logLevel), eventId);
        }
        catch (Exception e)
        {
            Trace.WriteLine(ResourceStrings.GetString(225) + e);
        }
    }
    protected EventLogEntryType ToEventLogEntryType(LogLevel logLevel)
    {
        // Trace and Debug fold into Information, and Critical into Error. A value outside the
        // enum, such as (LogLevel)7, throws here, and Notify's catch handles it.
        return logLevel switch
        {
            LogLevel.Trace => EventLogEntryType.Information,
            LogLevel.Debug => EventLogEntryType.Information,
            LogLevel.Information => EventLogEntryType.Information,
            LogLevel.Warning => EventLogEntryType.Warning,
            LogLevel.Error => EventLogEntryType.Error,
            LogLevel.Critical => EventLogEntryType.Error,
            LogLevel.None => EventLogEntryType.Information,
            _ => throw new InvalidOperationException($"{ResourceStrings.GetString(183)}{logLevel}{ResourceStrings.GetString(149)}"),
        };
    }
}
