using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Diagnostics;
using Microsoft.Extensions.Logging;

/// <summary>
/// Formats each entry as one tab-separated line and queues it on the provider; the open scopes are
/// tracked per thread.
/// </summary>
public class ScopedLogger : ILogger
{
    public ScopedLogger(FileLoggerProvider fileLoggerProvider, string categoryName)
    {
        this.fileLoggerProvider = fileLoggerProvider;
        this.categoryName = categoryName;
    }

    #region Parameters

    /// <summary>
    /// Holds the states of the scopes that are currently open
    /// </summary>
    [ThreadStatic]
    protected static List<object> scopes;

    /// <summary>
    /// Internal incremental counter to use with the nested level of scopes
    /// </summary>
    private protected static int nestedLevelsCounter = 1;

    /// <summary>
    /// Current nested level, reset when the last scope is disposed
    /// </summary>
    [ThreadStatic]
    private static int nestedLevel;

    private readonly FileLoggerProvider fileLoggerProvider;

    private readonly string categoryName;

    /// <summary>
    /// The states of the open scopes, created on first use
    /// </summary>
    protected static List<object> Scopes => scopes ?? (scopes = new List<object>());

    protected FileLoggerProvider Sink => this.fileLoggerProvider;

    /// <summary>
    /// The name of the logger's category
    /// </summary>
    protected string CategoryName => categoryName;

    #endregion Parameters
    #region ILogger methods

    /// <summary>
    /// Mark the started of a scope
    /// </summary>
    /// <typeparam name="TState"></typeparam>
    /// <param name="state"></param>
    /// <returns>Returns a <see cref="IDisposable"/> with the corresponding scope</returns>
    public IDisposable BeginScope<TState>(TState state)
    {
        // Goes through Scopes because a [ThreadStatic] field starts null on every thread; the
        // first scope on a thread creates the list.
        var dataStorage = Scopes;
        dataStorage.Add(state);
        // Only the outermost scope on a thread draws a new id, and nested scopes reuse it. The
        // shared counter starts at 1, so ids begin at 2 and 0 means no scope.
        if (ScopedLogger.scopes.Count == 1)
        {
            // The first open scope gets a new nested level
            nestedLevel = Interlocked.Increment(ref nestedLevelsCounter);
        }
        // The handle does not record which state it added; disposing removes the last entry, so
        // scopes must be disposed in reverse order of opening.
        return new ScopeHandle(this);
    }

    /// <summary>
    /// All log levels are enabled
    /// </summary>
    /// <param name="logLevel"></param>
    /// <returns>Always true.</returns>
    public bool IsEnabled(LogLevel logLevel)
    {
        // Every level passes, so the guard in Log never skips an entry.
        return true;
    }

    /// <summary>
    /// Formats the log entry and hands it to the provider
    /// </summary>
    /// <typeparam name="TState"></typeparam>
    /// <param name="logLevel"></param>
    /// <param name="eventId"></param>
    /// <param name="state"></param>
    /// <param name="exception"></param>
    /// <param name="formatter"></param>
    public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter) 
    {
        if (!IsEnabled(logLevel))
        {
            return;
        }

        if (formatter == null)
        {
            throw new ArgumentNullException(nameof(formatter));
        }

        // The same timestamp is used for the record and for the formatted text, so the two agree.
        var timeStamp = Sink.HostInfo.Now;
        var logRecord = new LogEntry()
        {
            Timestamp = timeStamp,
            Level = logLevel,
            EventId = eventId.Id,
            Message = FormatMessage(logLevel, eventId, state, exception, formatter, timeStamp),
            Category = CategoryName,
            ScopeId = nestedLevel,
            HasScopes = HasScopes()
        };

        Sink.Enqueue(logRecord);
    }

    /// <summary>
    /// Produces the output string that will be written by the logger, 
    /// adding Data and LogLevel to the front of the output string.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="logLevel"></param>
    /// <param name="eventId"></param>
    /// <param name="state"></param>
    /// <param name="exception"></param>
    /// <param name="formatter"></param>
    /// <returns></returns>
    protected string FormatMessage<T>(
        LogLevel logLevel,
        EventId eventId,
        T state,
        Exception exception,
        Func<T, Exception, string> formatter,
        DateTime timeStamp)
    {
        string logString = formatter(state, exception);

        string exceptionText = "";
        if (exception != null)
        {
            // The text is flattened to one line because tabs separate fields: "A\r\n at B" becomes
            // "A at B", and "A\n at B" becomes "A <-  at B".
            exceptionText = exception.ToString().Replace('\t', ' ').Replace("\r\n", "").Replace("\n", " <- ");
        }

        // The field order is stamp, level, thread id, category, scopes, exception, event id,
        // message, each ending with a tab, then a newline; logString is appended as is.
        StringBuilder builder = new StringBuilder();
        //MESSAGE VALUE SHOULD NEVER HAVE THE TAB CHAR
        //SINCE IT IS USED AS SEPERATOR FROM ONE FOLE TO THE NEXT FOR HUMAN READBILITY
        builder.Append($"{DateTimeExtensions.ToStampString(timeStamp)}\t");

        builder.Append($"{LevelName(logLevel)}\t");

        // The thread id lets interleaved lines from different threads be told apart.
        builder.Append(Thread.CurrentThread.ManagedThreadId + "\t");

        builder.Append($"{NormalizeCategory(CategoryName)}\t");

        builder.Append($"{FormatScopes()}\t");

        builder.Append($"{exceptionText}\t");

        builder.Append($"{eventId.ToString()}\t");

        builder.Append($"{logString}\t");

        builder.Append($"\n");

        return builder.ToString();
    }

    /// <summary>
    /// Normalizes log level messages to three capital letters
    /// </summary>
    /// <param name="logLevel"></param>

    protected string LevelName(LogLevel logLevel)
    {
        switch (logLevel)
        {
            case LogLevel.Trace:
                return "TRC";
            case LogLevel.Debug:
                return "DBG";
            case LogLevel.Information:
                return "INF";
            case LogLevel.Warning:
                return "WRN";
            case LogLevel.Error:
                return "ERR";
            case LogLevel.Critical:
                return "CRT";
        }

        // This is the fallback for values without a case, for example LogLevel.None gives "NON".
        return logLevel.ToString().Substring(0, 3).ToUpper();
    }

    /// <summary>
    /// Shortens the category name of the service's own logs
    /// </summary>
    /// <param name="category"></param>

    protected string NormalizeCategory(string category)
    {
        // Only the exact full type name is shortened, and any other category passes through
        // unchanged.
        if (category == typeof(LicenseServerLogCategory).FullName)
        {
            category = "LSSVCCTRL";
        }

        
        return category;
    }

    /// <summary>
    /// Compute string containing the separator for every nested scope/loops
    /// </summary>

    protected string FormatScopes()
    {
        string sep = new string('>', 1);
        {
            // Reads this thread's scopes, for example "A>B>C". A null state prints as "NULL", and
            // with no list the result is an empty string.
            IEnumerable<string> enums = scopes?.Select(s => s?.ToString() ?? "NULL");
            return string.Join(sep, enums ?? Array.Empty<string>());
        }
    }

    /// <summary>
    /// Check if one of the open scopes holds an event id
    /// </summary>

    protected bool HasScopes()
    {
        if (scopes == null) return false;
        // Only EventIdState entries count, and other scope states leave HasScopes false.
        return scopes.Any<object>(s => s is LogState.EventIdState);
    }

    #endregion ILogger methods

    #region Internal classes
    /// <summary>
    /// A logger scope; disposing it closes the last opened scope.
    /// When no scope is left, a reset entry is sent and the <see cref="nestedLevel"/> is set to zero.
    /// </summary>
    public class ScopeHandle : IDisposable
    {
        public ScopeHandle(ScopedLogger fileLogger)
        {
            this.fileLogger = fileLogger;
        }

        private readonly ScopedLogger fileLogger;

        /// <summary>
        /// The the parent <see cref="ScopedLogger"/> of this scope. 
        /// </summary>

        public ScopedLogger Owner => fileLogger;

        /// <summary>
        /// Mark the end of a scope.
        /// At the end of all scopes reset the <see cref="nestedLevel"/> to zero
        /// (by sending an entry with a negative <see cref="nestedLevel"/>)
        /// </summary>

        public void Dispose()
        {
            var scopes = ScopedLogger.scopes;
            // No list exists on this thread, for example when disposed on a thread that never
            // opened a scope, so nothing is done.
            if (scopes == null)
            {
                return;
            }

            var length = ScopedLogger.scopes.Count;
            // An extra Dispose on an empty list removes nothing but still sends another end entry,
            // this time with ScopeId 0.
            if (length > 0)
            {
                ScopedLogger.scopes.RemoveAt(ScopedLogger.scopes.Count - 1);
            }

            // Closing the outermost scope sends an entry with a null Message and the negated id,
            // for example -5 for scope 5.
            if (ScopedLogger.scopes.Count == 0)
            {
                // For last end of the scope reset the scope level to zero to be use with the next scope
                LogEntry ld = new LogEntry()
                {
                    Timestamp = Owner.Sink.HostInfo.Now,
                    Message = null,
                    ScopeId = -nestedLevel
                };
                Owner.Sink.Enqueue(ld);
                // The reset comes after Enqueue so that the end entry still carries the old id.
                nestedLevel = 0;
            }
        }
    } // end of  public class ScopeHandle : IDisposable

    /// <summary>Represents a log line entry with all parameters</summary>
    public class LogEntry
    {
        public DateTime Timestamp { get; set; }

        public LogLevel Level { get; set; }

        public int EventId { get; set; }

        public string Message { get; set; }

        public string Category { get; set; }

        /// <summary>
        /// Positive inside a scope, 0 outside any scope, negative on the end-of-scope entry.
        /// </summary>
        public int ScopeId { get; set; }

        public bool HasScopes { get; set; }

        /// <summary>Test if the logs come from the internal server log</summary>
        public bool IsSystemCategory => (Category == typeof(LicenseServerLogCategory).FullName);
        public override string ToString()
        {
            // base.ToString() gives the type name, so the result is "ScopedLogger+LogEntry"
            // followed by the message, or nothing after it when Message is null.
            return base.ToString()+(this.Message ?? "");
        }
    } // end of public class LogEntry
    #endregion
}
