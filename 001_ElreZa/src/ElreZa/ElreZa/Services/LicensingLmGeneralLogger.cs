/*
 * Four ILogger adapters over different provider types, plus the NullScope singleton that all four
 * return from BeginScope, so none of them keeps scopes. ConsoleLogger and FileLogger enable every
 * level and forward each call unchanged to their provider. ScopedLogger and EventLogger drop
 * levels below Information, call the formatter themselves and pass the text on with a time taken
 * from their provider.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Logging;

public class ConsoleLogger : ILogger
{
    private readonly TempFileLoggerProvider _provider;

    public ConsoleLogger(TempFileLoggerProvider provider)
    {
        _provider = provider;
    }
    public TempFileLoggerProvider Provider { get { return _provider; } }

    public IDisposable BeginScope<TState>(TState state)
    {
        return NullScope.instance;
    }

    public bool IsEnabled(LogLevel logLevel)
    {
        return true;
    }

    public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception, Func<TState, Exception?, string> formatter)
    {
        // No level check or formatting happens here; the formatter is passed on without being
        // called.
        Provider.Log(logLevel, eventId, state, exception, formatter);
    }
}

public class FileLogger : ILogger
{
    private readonly EventLogLoggerProvider _provider;

    public FileLogger(EventLogLoggerProvider provider)
    {
        _provider = provider;
    }
    public EventLogLoggerProvider Provider { get { return _provider; } }

    public IDisposable BeginScope<TState>(TState state)
    {
        return NullScope.instance;
    }

    public bool IsEnabled(LogLevel logLevel)
    {
        return true;
    }

    public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception, Func<TState, Exception?, string> formatter)
    {
        // The same pass-through as ConsoleLogger.Log.
        Provider.Log(logLevel, eventId, state, exception, formatter);
    }
}

public partial class ScopedLogger : ILogger
{
    private readonly string _categoryName;
    private readonly NotificationLoggerProvider _provider;

    public ScopedLogger(string categoryName, NotificationLoggerProvider provider)
    {
        _categoryName = categoryName;
        _provider = provider;
    }
    public string CategoryName { get { return _categoryName; } }
    public NotificationLoggerProvider Provider { get { return _provider; } }

    public IDisposable BeginScope<TState>(TState state)
    {
        return NullScope.instance;
    }

    public bool IsEnabled(LogLevel logLevel)
    {
        // Information, Warning, Error and Critical pass; LogLevel.None also passes because its
        // value 6 is above Information.
        return logLevel >= LogLevel.Information;
    }

    public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception, Func<TState, Exception?, string> formatter)
    {
        if (!IsEnabled(logLevel))
        {
            return;
        }
        // Looks up the raw message template when the state is a key/value list containing
        // LogHelper.OriginalFormatKey; otherwise FirstOrDefault yields a default pair whose Value
        // is null, leaving messageFormat null.
        string messageFormat = (state as IEnumerable<KeyValuePair<string, object>>)?.FirstOrDefault(value => value.Key == LogHelper.OriginalFormatKey).Value as string;
        // The formatter runs only after the level filter, so messages below Information are never
        // formatted.
        Provider.WriteLog(Provider.Context.CurrentTime, logLevel, eventId, new OptionalString(messageFormat), formatter(state, exception));
    }
}

public partial class EventLogger : ILogger
{
    private readonly LoggerProvider _provider;

    public EventLogger(LoggerProvider provider)
    {
        _provider = provider;
    }
    public LoggerProvider Provider { get { return _provider; } }

    public IDisposable BeginScope<TState>(TState state)
    {
        return NullScope.instance;
    }

    public bool IsEnabled(LogLevel logLevel)
    {
        return logLevel >= LogLevel.Information;
    }

    public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception, Func<TState, Exception?, string> formatter)
    {
        if (!IsEnabled(logLevel))
        {
            return;
        }
        // The entry carries no category or scope, only time, level, event id and text.
        Provider.Config.WriteLogEntry(new MutableLogEntry
        {
            Timestamp = Provider.Sink.CurrentTime,
            Level = logLevel,
            EventId = eventId.Id,
            Message = formatter(state, exception)
        });
    }
}

/// <summary>
/// Scope of the loggers that keep no scopes
/// </summary>
public class NullScope : IDisposable
{
    /// <summary>
    /// The private constructor keeps this the only instance.
    /// </summary>
    public static readonly NullScope instance = new NullScope();

    private NullScope()
    {
    }

    /// <summary>
    /// Does nothing, so disposing it any number of times has no effect.
    /// </summary>
    public void Dispose()
    {
    }
}
