/*
 * Sends structured log events to two sinks. TempFileLoggerProvider writes each event whose id is
 * not excluded to a new UTF-16 temp file and starts a viewer program on it. EventLogLoggerProvider
 * handles only event ids found in its static s_eventIds table. Each table entry can drop an event
 * by minimum level or by a value filter, can throttle it per day or per hour using timestamps kept
 * in an INI file, and turns the event's structured values into Windows Event Log insertion strings
 * through its own list of formatters. Both providers pass themselves to the loggers they create,
 * and errors inside the two write methods are caught and sent to Trace.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using IxteNix;
using PellaRix;



using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using ElreZa.Controllers;
using FenritorWin32Services;
using FenritorCommon;

public class TempFileLoggerProvider : ILoggerProvider, IDisposable
{
    /// <summary>
    /// Event ids this provider skips. Both ids also appear in the event log table, so they can
    /// still reach the event log.
    /// </summary>
    private static readonly System.Collections.Generic.HashSet<int> exclude = new System.Collections.Generic.HashSet<int>
    {
            20000030,
            10000060
    };

    public ILogger CreateLogger(string categoryName)
    {
        return new ConsoleLogger(this);
    }

    public void Dispose()
    {}

    internal void Log<TState>(Microsoft.Extensions.Logging.LogLevel logLevel, Microsoft.Extensions.Logging.EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
    { 
        // The id is checked first, so excluded events never run the formatter or create a temp
        // file.
        if (exclude.Contains(eventId.Id))
        {
            return;
        }
        WriteAndOpenTempLog(logLevel, eventId, formatter(state, exception));
    }

    protected  void WriteAndOpenTempLog(Microsoft.Extensions.Logging.LogLevel logLevel, Microsoft.Extensions.Logging.EventId eventId, string message)
    {
        try
        {
            string tempfile;
            // GetTempFileName creates a new empty file with a unique name, which is then reopened
            // with Create and overwritten, so each logged event gets its own file.
            tempfile = Path.GetTempFileName();
            // Encoding.Unicode writes UTF-16 with a byte order mark at the start of the new file,
            // and a buffer size of -1 selects the default buffer.
            using (FileStream tempStream = new FileStream(tempfile, System.IO.FileMode.Create, System.IO.FileAccess.Write, FileShare.Read))
            using (StreamWriter tempWription = new StreamWriter(tempStream, Encoding.Unicode, -1))
            {
                // The file has three lines: the numeric event id, then the level label joined to a
                // resource-string footer, then the formatted message.
                tempWription.WriteLine(eventId.Id.ToString());
                tempWription.WriteLine(GetLevelLabel(logLevel) + " : " + TempFileLoggerProvider.GetEntryFooter());
                tempWription.WriteLine(message);
            }

            // The viewer is looked for under the folder that Common.GetIniFolder returns. Its
            // argument is a resource-string prefix, then the temp path, then a closing double
            // quote, so the path is quoted only if the prefix supplies the opening quote.
            var AppPath = System.IO.Path.Combine(Common.GetIniFolder(), "FenritorTracePad");
            var ProcessArgument = ResourceStrings.GetString(5288) + tempfile + @"""";
            ProcessStartInfo processStartInfo = new ProcessStartInfo(AppPath, ProcessArgument);
            Process.Start(processStartInfo);
        }
        catch (Exception ex)
        {
            // Any failure, from creating the file to starting the process, is swallowed after a
            // Trace line, so this method does not throw back into Log.
            Trace.WriteLine("Can not trace to file\t" + ex.ToString());
        }
    }

    protected static string GetEntryFooter()
    {
        return ResourceStrings.GetString(4931);
    }

    protected static string GetLevelLabel(Microsoft.Extensions.Logging.LogLevel logLevel)
    {
        // Collapses six levels into three labels. Trace, Debug, Information and None share the
        // debugging label, Warning gets the warnings label, and Error and Critical get the errors
        // label. Any value outside the enum throws.
        switch (logLevel)
        { 
            case Microsoft.Extensions.Logging.LogLevel.Trace:
                return LicenseCommon.LoggingLevelNameDebugging;
            case Microsoft.Extensions.Logging.LogLevel.Debug:
                return LicenseCommon.LoggingLevelNameDebugging;
            case Microsoft.Extensions.Logging.LogLevel.Information:
                return LicenseCommon.LoggingLevelNameDebugging;
            case Microsoft.Extensions.Logging.LogLevel.Warning:
                return LicenseCommon.LoggingLevelNameWarnings;
            case Microsoft.Extensions.Logging.LogLevel.Error:
                return LicenseCommon.LoggingLevelNameErrors;
            case Microsoft.Extensions.Logging.LogLevel.Critical:
                return LicenseCommon.LoggingLevelNameErrors;
            case Microsoft.Extensions.Logging.LogLevel.None:
                return LicenseCommon.LoggingLevelNameDebugging;
            default:
                {
                    throw new InvalidOperationException($"Unsupported log level {logLevel}");
                }
        }
    }
}

public class EventLogLoggerProvider : ILoggerProvider, IDisposable
{
    /// <summary>
    /// The event source name, used both to check or create the source registration and to write
    /// each entry.
    /// </summary>
    public const string LicensingSourceName = "FenritorLicensing";
    /// <summary>
    /// Folder for the throttle INI file: the CommonApplicationData path plus a subfolder named by a
    /// resource string, worked out once when the class is initialised.
    /// </summary>
    private static string LicenceStorageFolder = System.IO.Path.Combine( Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), ResourceStrings.GetString(5278));
    private const string m_LogTimestampsSettingsFile = "EventLogTimeStamps";

    /// <summary>
    /// Describes how one logging event id maps onto an event log entry. EventCode becomes the
    /// entry's instance id, and each formatter, in order, produces one insertion string from the
    /// event's value array.
    /// </summary>
    protected class EventDefinition
    {
        private readonly uint m_EventCode;
        private readonly Func<object[], object>[] m_Formatters;

        public EventDefinition(uint eventCode, params Func<object[], object>[] formatters)
        {
            m_EventCode = eventCode;
            m_Formatters = formatters;
        }

        public uint EventCode => m_EventCode;
        public Func<object[], object>[] Formatters => m_Formatters;
        /// <summary>
        /// These are optional controls. MinimumLevel drops lower levels, Frequency throttles,
        /// MessageBuilder picks the throttle key, and Filter drops events whose values it rejects.
        /// </summary>
        public LogLevel? MinimumLevel { get; set; }
        public ThrottleMode Frequency { get; set; }
        public Func<Microsoft.Extensions.Logging.EventId, object[], string> MessageBuilder { get; set; }
        public Func<object[], bool> Filter { get; set; }
    }

    /// <summary>
    /// Sets how often one throttle key may produce an entry. Always is the default for an unset
    /// Frequency because its value is 0.
    /// </summary>
    protected enum ThrottleMode
    {
        Always = 0,
        PerDay = 1,
        PerHour = 2,
    }

    /// <summary>
    /// Keyed by the Microsoft.Extensions.Logging EventId.Id. This provider ignores any id not found
    /// here.
    /// </summary>
    private readonly static Dictionary<int, EventDefinition > s_eventIds;
    private readonly IExpirable m_Settings;

    static EventLogLoggerProvider()
    {
        s_eventIds = new System.Collections.Generic.Dictionary<int, EventDefinition >();
        // In every entry the first insertion string is the cached licensing name. The other
        // formatters pick values by position, so index n reads the nth structured value once the
        // original-format entry is removed. Entries may reorder or skip values; for example,
        // 20000030 emits values 0, 2 and 1.
        s_eventIds[10000010] = new(1073742925u, new Func<object[], object>[]
            {
                /* 0 */ LogEventLicencingName,
                /* 1 */ (values) => values[0],
                /* 2 */ (values) => values[1],
                /* 3 */ (values) => values[2],
            });
        s_eventIds[10000040] = new(1073742926u, new Func<object[], object>[]
            {
                /* 0 */ LogEventLicencingName,
            });
        s_eventIds[20000020] = new(1073742927u, new Func<object[], object>[]
            {
                /* 0 */ LogEventLicencingName,
                /* 1 */ (values) => values[0],
                /* 2 */ (values) => values[1],
                /* 3 */ (values) => values[2],
                /* 4 */ (values) => values[3],
                /* 5 */ (values) => values[4],
            });

        s_eventIds[20000030] = new(2147484752u, new Func<object[], object>[]
            {
                /* 0 */ LogEventLicencingName,
                /* 1 */ (values) => values[0],
                /* 2 */ (values) => values[2],
                /* 3 */ (values) => values[1],
            })
        {
            Frequency = ThrottleMode.PerDay,
            MessageBuilder = (Microsoft.Extensions.Logging.EventId eventId, object[] values) =>
            {
                // The throttle key for 20000030 includes values[2], so each distinct value gets
                // its own once-per-day allowance. For example, a values[2] of X is keyed as the id
                // text plus the resource string plus X.
                return eventId.Id.ToString() + ResourceStrings.GetString(4929) + values[2].ToString();
            }
        };
        s_eventIds[10000070] = new(1073742930u, new Func<object[], object>[]
            {
                /* 0 */ LogEventLicencingName,
                /* 1 */ (values) => values[1],
                /* 2 */ (values) => values[2],
                /* 3 */ (values) => values[7],
            })
        {
            // Only events whose values[1] is the Printer resource type are logged. object.Equals
            // on boxed enums needs the same enum type, so a plain integer would not match.
            Filter = (values) => object.Equals(values[1], PellaRix.LicenseResourceType.Printer),
        };
        s_eventIds[20000120] = new(1073742932u, new Func<object[], object>[]
            {
                /* 0 */ LogEventLicencingName,
                /* 1 */ (values) => values[1],
                /* 2 */ (values) => values[2],
                /* 3 */ (values) => values[5],
            });
        s_eventIds[10000060] = new(3221226577u, new Func<object[], object>[]
            {
                /* 0 */ LogEventLicencingName,
                /* 1 */ (values) => values[2],
                /* 2 */ (values) => values[4],
            })
        {
            // Below Error this event is dropped before its values are extracted.
            MinimumLevel = Microsoft.Extensions.Logging.LogLevel.Error,
        };
        s_eventIds[20000140] = new(2147484757u, new Func<object[], object>[]
            {
                /* 0 */ LogEventLicencingName,
                /* 1 */ (values) => values[1],
                /* 2 */ (values) => values[3],
                /* 3 */ (values) => values[4],
                /* 4 */ (values) => (int)(TimeSpan.FromSeconds((int)values[2]).TotalDays + 0.5),
            });

        s_eventIds[20000150] = new(2147484758u, new Func<object[], object>[]
            {
                /* 0 */ LogEventLicencingName,
                /* 1 */ (values) => values[1],
                /* 2 */ (values) => values[3],
            });
        s_eventIds[20000160] = new(1073742936u, new Func<object[], object>[]
            {
                /* 0 */ LogEventLicencingName,
                /* 1 */ (values) => values[1],
                /* 2 */ (values) => values[2],
                /* 3 */ (values) => values[3],
            });
        s_eventIds[20000170] = new(2147484759u, new Func<object[], object>[]
            {
                /* 0 */ LogEventLicencingName,
                /* 1 */ (values) => values[1],
                /* 2 */ (values) => values[2],
            });
        s_eventIds[90000050] = new(2147484766u, new Func<object[], object>[]
            {
                /* 0 */ LogEventLicencingName,
                /* 1 */ (values) => values[0],
                /* 2 */ (values) => values[1],
            })
        {
            // This entry is PerDay with no MessageBuilder, so its throttle key is just the id text
            // "90000050".
            Frequency = ThrottleMode.PerDay,
        };
        s_eventIds[20000180] = new(1073742944u, new Func<object[], object>[]
            {
                /* 0 */ LogEventLicencingName,
                /* 1 */ (values) => values[1],
                /* 2 */ (values) => values[4],
                /* 3 */ (values) => values[2],
                /* 4 */ (values) => values[3],
            })
        {
            // PerHour allows at most one entry for each hour key that ShouldLog builds.
            Frequency = ThrottleMode.PerHour,
        };
        s_eventIds[20000190] = new(3221226593u, new Func<object[], object>[]
            {
                /* 0 */ LogEventLicencingName,
                /* 1 */ (values) => values[1],
                /* 2 */ (values) => values[4],
                /* 3 */ (values) => values[2],
            })
        {
            MinimumLevel = Microsoft.Extensions.Logging.LogLevel.Error,
        };
        s_eventIds[20000200] = new(2147484770u, new Func<object[], object>[]
            {
                /* 0 */ LogEventLicencingName,
                /* 1 */ (values) => values[0],
                /* 2 */ (values) => values[1],
                /* 3 */ (values) => values[2],
            })
        {
            MinimumLevel = Microsoft.Extensions.Logging.LogLevel.Error,
        };
    }

    /// <summary>
    /// settings supplies CurrentTime for throttling, and the class uses it nowhere else.
    /// </summary>
    public EventLogLoggerProvider(IExpirable settings)
    {
        m_Settings = settings;
    }

    protected IExpirable Settings => this.m_Settings;

    public ILogger CreateLogger(string categoryName)
    {
        // Each created logger gets this provider, whatever its category.
        return new FileLogger(this);
    }

    public void Dispose()
    {}

    internal void Log<TState>(LogLevel logLevel, Microsoft.Extensions.Logging.EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
    {
        // The order matters. The cheap id lookup and level check run before values are built, and
        // Filter runs before ShouldLog, so rejected events never update the stored timestamp.
        if (!s_eventIds.TryGetValue(eventId.Id, out EventDefinition eventData))
        {
            return;
        }
        if (eventData.MinimumLevel.HasValue && logLevel < eventData.MinimumLevel.Value)
        {
            return;
        }
        // Structured state from message templates is a list of name/value pairs. Dropping the
        // original-format entry leaves only the placeholder values, in template order. Any other
        // kind of state gives an empty array, and then formatters that index into values fail
        // inside WriteEventLogEntry's catch.
        object[] values = (state as IEnumerable<KeyValuePair<string, object>>)?.Where(value => value.Key != LogHelper.OriginalFormatKey).Select(value => value.Value).ToArray() ?? Array.Empty<object>();
        if (eventData.Filter != null && !eventData.Filter(values))
        {
            return;
        }
        if (ShouldLog(eventId, eventData, values))
        {
            WriteEventLogEntry(logLevel, eventId, formatter(state, exception), eventData, values);
        }
    }

    protected void WriteEventLogEntry(LogLevel logLevel, Microsoft.Extensions.Logging.EventId eventId, string message, EventDefinition eventData, object[] values)
    {
        try
        {
            // A missing source is registered with the resource string passed as
            // CreateEventSource's log name argument. This typically needs administrator rights,
            // and any failure here ends in the catch below.
            var eventLogExists = System.Diagnostics.EventLog.SourceExists(LicensingSourceName);
            if(eventLogExists != true)
            {
                var sourceDesc = ElreZa.Properties.Resources.EventLogSourceDescription;
                EventLog.CreateEventSource(LicensingSourceName, sourceDesc);
            }

            // EventCode is the instance id, GetEventId gives the category number, and GetEntryType
            // gives the entry type.
            var eventInstance = new EventInstance(eventData.EventCode, GetEventId(logLevel), GetEntryType(logLevel));
            var eventLogData = new string[eventData.Formatters.Length];
            int i;
            for(i=0; i < eventData.Formatters.Length; i++)
            {
                // A formatter that returns null becomes an empty string, so the array has no null
                // slots.
                eventLogData[i] = eventData.Formatters[i](values)?.ToString()??"";
            }
            System.Diagnostics.EventLog.WriteEvent(LicensingSourceName, eventInstance, eventLogData);
        }
        catch (Exception ex)
        {
            System.Diagnostics.Trace.WriteLine("Can not log message to EventLog\t" + ex.ToString());
        }
    }

    static private string licenseServiceName = null;
    /// <summary>
    /// Computed once and then cached: the uppercased LicenseInteropClient.ErrorMessage value
    /// followed by a tab. The args parameter is ignored.
    /// </summary>
    protected static string LogEventLicencingName(object[] args) => (licenseServiceName ??= LicenseInteropClient.ErrorMessage.ToUpper() + "\t");

    /// <summary>
    /// Trace, Debug, Information and None map to Information, Warning maps to Warning, and Error
    /// and Critical map to Error. Unknown values throw, and the caller's catch absorbs that.
    /// </summary>
    protected static EventLogEntryType GetEntryType(LogLevel logLevel)
    {
        switch (logLevel)
        {
            case LogLevel.Trace:
                return EventLogEntryType.Information;
            case LogLevel.Debug:
                return EventLogEntryType.Information;
            case LogLevel.Information:
                return EventLogEntryType.Information;
            case LogLevel.Warning:
                return EventLogEntryType.Warning;
            case LogLevel.Error:
                return EventLogEntryType.Error;
            case LogLevel.Critical:
                return EventLogEntryType.Error;
            case LogLevel.None:
                return EventLogEntryType.Information;
            default:
                {
                    throw new InvalidOperationException($"Unsupported log level {logLevel}");
                }
        }
    }

    /// <summary>
    /// The category number per level is 1 for Trace, Debug, Information and None, 3 for Warning,
    /// and 2 for Error and Critical.
    /// </summary>
    protected static int GetEventId(LogLevel logLevel)
    {
        switch (logLevel)
        {
            case Microsoft.Extensions.Logging.LogLevel.Trace:
                return 1;
            case Microsoft.Extensions.Logging.LogLevel.Debug:
                return 1;
            case Microsoft.Extensions.Logging.LogLevel.Information:
                return 1;
            case Microsoft.Extensions.Logging.LogLevel.Warning:
                return 3;
            case Microsoft.Extensions.Logging.LogLevel.Error:
                return 2;
            case Microsoft.Extensions.Logging.LogLevel.Critical:
                return 2;
            case Microsoft.Extensions.Logging.LogLevel.None:
                return 1;
            default:
                {
                    throw new InvalidOperationException($"Unsupported log level {logLevel}");
                }
        }
    }

    protected bool ShouldLog(Microsoft.Extensions.Logging.EventId eventId, EventDefinition eventData, object[] values)
    {
            // The throttle key defaults to the id text. The INI value under that key holds the
            // last stamp written, or is empty if there is none.
            string eventLogTimeStamp = eventData.MessageBuilder?.Invoke(eventId, values)??(eventId.Id.ToString());
            var logvalue = IniFileReader.ReadIni(LicenceStorageFolder, m_LogTimestampsSettingsFile, eventLogTimeStamp, "");
            var logTimeStampCheck = false;
            string currentstamp = null;
            switch (eventData.Frequency)
            {
                case ThrottleMode.Always: 
                {
                    // Always allows logging but leaves currentstamp null, so nothing is written
                    // back.
                    logTimeStampCheck = true;  
                    break;
                }
                case ThrottleMode.PerDay:
                {
                    // PerDay compares today's formatted date with the stored one. A stamp from
                    // yesterday differs, so the event is logged and today's stamp is saved; a
                    // second call later today matches and is suppressed.
                    currentstamp = DateFormatter.FormatDate(this.Settings.CurrentTime);
                    if(currentstamp != logvalue)
                    {
                        logTimeStampCheck = true;  
                    }
                    break;
                }
                case ThrottleMode.PerHour:
                {
                    // The first 13 characters of the formatted date-time serve as the hour key.
                    // The formatted string must be at least 13 characters long, or Substring
                    // throws.
                    currentstamp = DateFormatter.FormatDateTime(this.Settings.CurrentTime).Substring(0, 13);
                    if(currentstamp != logvalue)
                    {
                        logTimeStampCheck = true;  
                    }
                    break;
                }
            }
            if(logTimeStampCheck)
            { 
                // A stamp is written only when logging is allowed and the throttle mode produced
                // one, so Always entries never touch the INI file.
                if(!string.IsNullOrEmpty(currentstamp))
                {
                    IniFileReader.WriteIni(LicenceStorageFolder, m_LogTimestampsSettingsFile, eventLogTimeStamp, currentstamp);
                }
            }
        return logTimeStampCheck;
    }
}
