/*
 * Extension methods give ILogger one call per level and argument shape, and nearly all of them
 * funnel into LogCore. LogCore wraps the time from the static HostInfo clock, an error code, the
 * format text and its arguments in a LogMessage state. Structured calls build a DiagnosticRecord
 * instead and always log at Debug. BeginEventScope opens a scope holding the event id and logs
 * structured markers when it opens and, through LogScope, when it is disposed. HostInfo must be
 * set first, for example by constructing a LogFormatter; reading CurrentTime through a null
 * HostInfo throws NullReferenceException.
 */
using System;
using System.Linq;
using Microsoft.Extensions.Logging;

public static partial class LogState {
    /// <summary>
    /// Shared by every call in this class; each assignment replaces the previous clock.
    /// </summary>
    static IExpirable hostInfo;

    public static IExpirable HostInfo {
        get => hostInfo; set => hostInfo = value;
    }

    /// <summary>
    /// The Event/Category/Exception/plain variants per level differ only in which of event id,
    /// error code and exception they pass. Missing ones become event id 0, LicenseToken.Empty or
    /// null.
    /// </summary>
    public static void LogDebugEventException(this ILogger logger, EventId eventId, Exception exception, string message, params object[]  args) {
        LogCore(logger, LogLevel.Debug, eventId, LicenseToken.Empty, exception, message, args);
    }
    public static void LogDebugEvent(this ILogger logger, EventId eventId, string message, params object[] args) {
        LogWithLevelEvent(logger, LogLevel.Debug, eventId, message, args);
    }
    public static void LogDebugCategory(this ILogger logger, EventId eventId, LicenseToken errorCode, string message, params object[] args) {
        LogWithLevelCategory(logger, LogLevel.Debug, eventId, errorCode, message, args);
    }
    public static void LogDebugException(this ILogger logger, Exception exception, string message, params object[] args) {
        LogWithLevelException(logger, LogLevel.Debug, exception, message, args);
    }
    public static void LogDebug(this ILogger logger, string message, params object[] args) {
        LogWithLevel(logger, LogLevel.Debug, message, args);
    }

    /// <summary>
    /// Each ArrayHolder argument is replaced by its Array, so (3, holder) becomes [3,
    /// holder.Array]. A null params array stays null. The record also stores eventId.Id and the
    /// HostInfo time.
    /// </summary>
    public static void LogStructured(this ILogger logger, EventId eventId, params object[] message) {
        var args = message;
        if(args != null) {
            args = message.Select(m => m is ArrayHolder holder ? holder.Array : m).ToArray();
        }
        message = args;
        logger.Log<DiagnosticRecord>(LogLevel.Debug, eventId, new DiagnosticRecord(HostInfo.CurrentTime, eventId.Id, message), null, FormatState);
    }

    /// <summary>
    /// Same unwrapping as LogStructured, but attaches the exception. Note the exception comes
    /// before the event id here.
    /// </summary>
    public static void LogStructuredException(this ILogger logger, Exception exception, EventId eventId, params object[] message) {
        var args = message;
        if(args != null) {
            args = message.Select(m => m is ArrayHolder holder ? holder.Array : m).ToArray();
        }
        message = args;
        logger.Log<DiagnosticRecord>(LogLevel.Debug, eventId, new DiagnosticRecord(HostInfo.CurrentTime, eventId.Id, message), exception, FormatState);
    }

    public static void LogTraceEventException(this ILogger logger, EventId eventId, Exception exception, string message, params object[] args) {
        LogCore(logger, LogLevel.Trace, eventId, LicenseToken.Empty, exception, message, args);
    }
    public static void LogTraceEvent(this ILogger logger, EventId eventId, string message, params object[] args) {
        LogWithLevelEvent(logger, LogLevel.Trace, eventId, message, args);
    }
    public static void LogTraceCategory(this ILogger logger, EventId eventId, LicenseToken errorCode, string message, params object[] args) {
        LogWithLevelCategory(logger, LogLevel.Trace, eventId, errorCode, message, args);
    }
    public static void LogTraceException(this ILogger logger, Exception exception, string message, params object[] args) {
        LogWithLevelException(logger, LogLevel.Trace, exception, message, args);
    }
    public static void LogTrace(this ILogger logger, string message, params object[] args) {
        LogWithLevel(logger, LogLevel.Trace, message, args);
    }

    public static void LogInformationEventException(this ILogger logger, EventId eventId, Exception exception, string message, params object[] args) {
        LogCore(logger, LogLevel.Information, eventId, LicenseToken.Empty, exception, message, args);
    }
    public static void LogInformationEvent(this ILogger logger, EventId eventId, string message, params object[] args) {
        LogWithLevelEvent(logger, LogLevel.Information, eventId, message, args);
    }
    public static void LogInformationCategory(this ILogger logger, EventId eventId, LicenseToken errorCode, string message, params object[] args) {
        LogWithLevelCategory(logger, LogLevel.Information, eventId, errorCode, message, args);
    }
    public static void LogInformationException(this ILogger logger, Exception exception, string message, params object[] args) {
        LogWithLevelException(logger, LogLevel.Information, exception, message, args);
    }
    public static void LogInformation(this ILogger logger, string message, params object[] args) {
        LogWithLevel(logger, LogLevel.Information, message, args);
    }

    public static void LogWarningEventException(this ILogger logger, EventId eventId, Exception exception, string message, params object[] args) {
        LogCore(logger, LogLevel.Warning, eventId, LicenseToken.Empty, exception, message, args);
    }
    public static void LogWarningEvent(this ILogger logger, EventId eventId, string message, params object[] args) {
        LogWithLevelEvent(logger, LogLevel.Warning, eventId, message, args);
    }
    public static void LogWarningCategory(this ILogger logger, EventId eventId, LicenseToken errorCode, string message, params object[] args) {
        LogWithLevelCategory(logger, LogLevel.Warning, eventId, errorCode, message, args);
    }
    public static void LogWarningException(this ILogger logger, Exception exception, string message, params object[] args) {
        LogWithLevelException(logger, LogLevel.Warning, exception, message, args);
    }
    public static void LogWarning(this ILogger logger, string message, params object[] args) {
        LogWithLevel(logger, LogLevel.Warning, message, args);
    }

    public static void LogErrorEventException(this ILogger logger, EventId eventId, Exception exception, string message, params object[] args) {
        LogCore(logger, LogLevel.Error, eventId, LicenseToken.Empty, exception, message, args);
    }
    public static void LogErrorEvent(this ILogger logger, EventId eventId, string message, params object[] args) {
        LogWithLevelEvent(logger, LogLevel.Error, eventId, message, args);
    }
    public static void LogErrorCategory(this ILogger logger, EventId eventId, LicenseToken errorCode, string message, params object[] args) {
        LogWithLevelCategory(logger, LogLevel.Error, eventId, errorCode, message, args);
    }
    public static void LogErrorException(this ILogger logger, Exception exception, string message, params object[] args) {
        LogWithLevelException(logger, LogLevel.Error, exception, message, args);
    }
    public static void LogError(this ILogger logger, string message, params object[] args) {
        LogWithLevel(logger, LogLevel.Error, message, args);
    }

    public static void LogCriticalEventException(this ILogger logger, EventId eventId, Exception exception, string message, params object[] args) {
        LogCore(logger, LogLevel.Critical, eventId, LicenseToken.Empty, exception, message, args);
    }
    public static void LogCriticalEvent(this ILogger logger, EventId eventId, string message, params object[] args) {
        LogWithLevelEvent(logger, LogLevel.Critical, eventId, message, args);
    }
    public static void LogCriticalCategory(this ILogger logger, EventId eventId, LicenseToken errorCode, string message, params object[] args) {
        LogWithLevelCategory(logger, LogLevel.Critical, eventId, errorCode, message, args);
    }
    public static void LogCriticalException(this ILogger logger, Exception exception, string message, params object[] args) {
        LogWithLevelException(logger, LogLevel.Critical, exception, message, args);
    }
    public static void LogCritical(this ILogger logger, string message, params object[] args) {
        LogWithLevel(logger, LogLevel.Critical, message, args);
    }

    /// <summary>
    /// Passes 0, which converts implicitly to an EventId with id 0.
    /// </summary>
    public static void LogWithLevel(this ILogger logger, LogLevel logLevel, string message, params object[] args) {
        LogCore(logger, logLevel, 0, LicenseToken.Empty, null, message, args);
    }
    public static void LogWithLevelEvent(this ILogger logger, LogLevel logLevel, EventId eventId, string message, params object[] args) {
        LogCore(logger, logLevel, eventId, LicenseToken.Empty, null, message, args);
    }
    public static void LogWithLevelCategory(this ILogger logger, LogLevel logLevel, EventId eventId, LicenseToken errorCode, string message, params object[] args) {
        LogCore(logger, logLevel, eventId, errorCode, null, message, args);
    }
    public static void LogWithLevelException(this ILogger logger, LogLevel logLevel, Exception exception, string message, params object[] args) {
        LogCore(logger, logLevel, 0, LicenseToken.Empty, exception, message, args);
    }

    /// <summary>
    /// Only the logger is checked for null. Text is not formatted here; the provider calls
    /// FormatState later, which invokes LogMessage.ToString. The timestamp, however, is taken at
    /// call time.
    /// </summary>
    public static void LogCore(this ILogger logger, LogLevel logLevel, EventId eventId, LicenseToken errorCode, Exception exception, string message, params object[] args) {
        if (logger == null) {
            throw new ArgumentNullException(nameof(logger));
        }
        logger.Log<LogMessage>(logLevel, eventId, new LogMessage(HostInfo.CurrentTime, errorCode, message, args), exception, FormatState);
    }

    /// <summary>
    /// The scope state is a LogMessage with an empty code; how it appears depends on the provider
    /// that handles scopes.
    /// </summary>
    public static IDisposable BeginMessageScope(this ILogger logger, string message, params object[] args) {
        if (logger == null) {
            throw new System.ArgumentNullException(nameof(logger));
        }
        return logger.BeginScope(new LogMessage(HostInfo.CurrentTime, LicenseToken.Empty, message, args));
    }

    public static IDisposable BeginEventScope(this ILogger logger, EventId eventId) {
        ILogger current = logger;
        if (current == null) {
            throw new System.ArgumentNullException(nameof(logger));
        }
        // The inner scope begins before the start marker is logged, so the marker with event id
        // 1001000010 and the scope's id is recorded inside that scope.
        IDisposable result = new LogScope(logger, eventId, logger.BeginScope(new EventIdState(eventId)));
        LogStructured(logger, 1001000010, eventId.Id);
        return result;
    }

    /// <summary>
    /// Generic so it fits the formatter parameter of Log&lt;T&gt;. The exception is ignored, and
    /// the text is just the state's ToString.
    /// </summary>
    private static string FormatState<T0>(T0 state, Exception error) {
        return state.ToString();
    }


    /// <summary>
    /// Pairs an end marker with disposal of the inner scope. Dispose has no guard, so each call
    /// logs another marker.
    /// </summary>
    public class LogScope : IDisposable {
        readonly ILogger logger;
        readonly EventId id;
        protected IDisposable InnerScope;

        public LogScope(ILogger logger, EventId id, IDisposable current) {
            this.logger = logger;
            this.id = id;
            this.InnerScope = current;
        }

        public void Dispose() {
            // The end marker (1001000020) is logged before the inner scope is disposed, so it
            // still falls inside the scope, mirroring the start marker.
            LogStructured(logger, 1001000020, id.Id);
            InnerScope?.Dispose();
        }
    }
}

/// <summary>
/// A log message with its time, its subject and its format arguments; written as the formatted text.
/// </summary>
public class LogMessage {
    public LogMessage(DateTime timestamp, LicenseToken subject, string format, object[] args) {
        Timestamp = timestamp;
        Subject = subject;
        Format = format;
        Args = args;
    }

    public DateTime Timestamp { get; }
    public LicenseToken Subject { get; }
    public string Format { get; }
    public object[] Args { get; }

    /// <summary>
    /// With Format "Seat {0} of {1}" and Args [2, 5], the text is "Seat 2 of 5". A Subject value of
    /// "X" gives "X: Seat 2 of 5". With no args, Format is returned untouched, so braces in it are
    /// not interpreted.
    /// </summary>
    public override string ToString() {
        string text = Args != null && Args.Length > 0 ? string.Format(Format, Args) : Format;
        return string.IsNullOrEmpty(Subject.Value) ? text : Subject.Value + ": " + text;
    }
}

/// <summary>
/// The clock of the monitor's log: UTC now. Creating it makes it the clock of LogState.
/// </summary>
public class LogFormatter : IExpirable {
    /// <summary>
    /// Every instance returns the same UTC time, so the last one constructed serves equally as the
    /// clock.
    /// </summary>
    public LogFormatter() {
        LogState.HostInfo = this;
    }

    /// <summary>
    /// Times taken through HostInfo therefore carry DateTimeKind.Utc.
    /// </summary>
    public DateTime CurrentTime => DateTime.UtcNow;
}
