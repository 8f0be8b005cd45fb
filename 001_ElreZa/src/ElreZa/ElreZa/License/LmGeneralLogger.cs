/*
 * LogWriter formats each message into one tab-separated line and hands a LogEntry holding it to
 * its FileLoggerProvider, stamped with the provider clock's time. Scopes live in a per-thread
 * list. The outermost scope takes a new id from a process-wide counter, entries logged on that
 * thread meanwhile carry that id, and closing the last scope writes a message-less entry with the
 * negated id. Scopes must be disposed in reverse order of opening, since Dispose always pops the
 * newest. An entry is marked when any open scope is a LogHelper.MarkerScope.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Microsoft.Extensions.Logging;

public class LogWriter : ILogger
{
    /// <summary>
    /// Each thread has its own scope list; it is created lazily in Scopes because an initializer on
    /// a ThreadStatic field would run on only one thread.
    /// </summary>
    [ThreadStatic]
    private static List<object> _scopes;
    /// <summary>
    /// All threads share this counter, hence Interlocked; since it starts at 1, the first scope id
    /// handed out is 2.
    /// </summary>
    private static int _scopeCounter = 1;
    /// <summary>
    /// Id of this thread's outermost open scope, or 0 when none is open.
    /// </summary>
    [ThreadStatic]
    private static int _currentScopeId;

    private readonly FileLoggerProvider _provider;
    private readonly string _categoryName;

    public LogWriter(FileLoggerProvider provider, string categoryName)
    {
        _provider = provider;
        _categoryName = categoryName;
    }

    protected static List<object> Scopes
    {
        get { return _scopes ?? (_scopes = new List<object>()); }
    }

    protected FileLoggerProvider Provider { get { return _provider; } }

    protected string CategoryName { get { return _categoryName; } }

    /// <summary>
    /// Only the push that brings the list to one item takes a new id, so nested scopes share the
    /// outer id: open A (id 2), then B, and entries inside either carry 2.
    /// </summary>
    public IDisposable BeginScope<TState>(TState state)
    {
        Scopes.Add(state);
        if (_scopes.Count == 1)
        {
            _currentScopeId = Interlocked.Increment(ref _scopeCounter);
        }
        return new LogScope(this);
    }

    public bool IsEnabled(LogLevel logLevel)
    {
        return true;
    }

    public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception, Func<TState, Exception?, string> formatter)
    {
        if (!IsEnabled(logLevel))
        {
            return;
        }
        if (formatter == null)
        {
            throw new ArgumentNullException(ResourceStrings.GetString(3499));
        }
        // Read once so that the entry's Timestamp and the time written inside its text agree.
        DateTime timestamp = Provider.Clock.CurrentTime;
        LogEntry entry = new LogEntry
        {
            Timestamp = timestamp,
            Level = logLevel,
            EventId = eventId.Id,
            Message = FormatEntry(logLevel, eventId, state, exception, formatter, timestamp),
            Category = CategoryName,
            ScopeId = _currentScopeId,
            IsMarked = HasMarkerScope()
        };
        Provider.Write(entry);
    }

    protected string FormatEntry<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception, Func<TState, Exception?, string> formatter, DateTime timestamp)
    {
        string message = formatter(state, exception);
        string exceptionText = "";
        // Tabs are replaced, one resource-defined substring is removed and another is replaced
        // before the text fills one field; with no exception the field is empty but its tab still
        // follows.
        if (exception != null)
        {
            exceptionText = exception.ToString()
                .Replace("\t", ResourceStrings.GetString(3191))
                .Replace(ResourceStrings.GetString(3271), "")
                .Replace(ResourceStrings.GetString(2828), ResourceStrings.GetString(3057));
        }

        // Fields in order are time, level, thread id, category, scope path, exception, event id
        // and message, then a closing resource string; anything that splits these lines on tabs
        // depends on this order.
        StringBuilder builder = new StringBuilder();
        builder.Append(DateFormatter.Format(timestamp)).Append('\t');
        builder.Append(GetLogLevelString(logLevel)).Append('\t');
        builder.Append(Thread.CurrentThread.ManagedThreadId).Append('\t');
        builder.Append(GetCategoryDisplayName(CategoryName)).Append('\t');
        builder.Append(GetScopePath()).Append('\t');
        builder.Append(exceptionText).Append('\t');
        builder.Append(eventId.ToString()).Append('\t');
        builder.Append(message).Append('\t');
        builder.Append(ResourceStrings.GetString(3059));
        return builder.ToString();
    }

    protected string GetLogLevelString(LogLevel logLevel)
    {
        // Unlisted values use their first three letters upper-cased, so LogLevel.None gives "NON";
        // an undefined numeric level such as 42 gives a two-character name, and Substring throws.
        return logLevel switch
        {
            LogLevel.Trace => "TRC",
            LogLevel.Debug => "DBG",
            LogLevel.Information => "INF",
            LogLevel.Warning => "WRN",
            LogLevel.Error => "ERR",
            LogLevel.Critical => "FAT",
            _ => logLevel.ToString().Substring(0, 3).ToUpper(),
        };
    }

    protected string GetCategoryDisplayName(string categoryName)
    {
        // Only the server category's full type name is swapped for a display name; any other
        // category passes through unchanged.
        if (categoryName == typeof(LicenseServerLogCategory).FullName)
        {
            categoryName = ResourceStrings.GetString(12669);
        }
        return categoryName;
    }

    protected string GetScopePath()
    {
        // Joins the open scopes outermost first with '>', for example "Req>Step"; a null state
        // shows as a resource string, and a thread with no list yields an empty path.
        IEnumerable<string> parts = _scopes?.Select(scope => scope?.ToString() ?? ResourceStrings.GetString(2913));
        if (parts == null)
        {
            parts = Array.Empty<string>();
        }
        return string.Join(">", parts);
    }

    protected bool HasMarkerScope()
    {
        List<object> scopes = _scopes;
        if (scopes == null)
        {
            return false;
        }
        return scopes.Any(scope => scope is LogHelper.MarkerScope);
    }

    public class LogScope : IDisposable
    {
        private readonly LogWriter _owner;

        public LogScope(LogWriter owner)
        {
            _owner = owner;
        }

        public LogWriter Owner { get { return _owner; } }

        /// <summary>
        /// Pops the top item whichever scope is disposed, and acts on the list of the thread that
        /// calls Dispose. When the list empties it writes an entry with no message and the negated
        /// id, so id 5 closes with -5, then resets the id so the next outermost scope draws a new
        /// one.
        /// </summary>
        public void Dispose()
        {
            if (_scopes == null)
            {
                return;
            }
            if (_scopes.Count > 0)
            {
                _scopes.RemoveAt(_scopes.Count - 1);
            }
            if (_scopes.Count == 0)
            {
                LogEntry entry = new LogEntry
                {
                    Timestamp = Owner.Provider.Clock.CurrentTime,
                    Message = null,
                    ScopeId = -_currentScopeId
                };
                Owner.Provider.Write(entry);
                _currentScopeId = 0;
            }
        }
    }

    public class LogEntry
    {
        public DateTime Timestamp { get; set; }

        public LogLevel Level { get; set; }

        public int EventId { get; set; }

        public string Message { get; set; }

        public string Category { get; set; }

        public int ScopeId { get; set; }

        public bool IsMarked { get; set; }

        public bool IsServerCategory
        {
            get { return Category == typeof(LicenseServerLogCategory).FullName; }
        }

        public override string ToString()
        {
            // object.ToString gives the type's full name; a null Message, as on scope-closing
            // entries, is replaced by a resource string.
            return string.Concat(base.ToString(), ResourceStrings.GetString(3458), Message ?? ResourceStrings.GetString(3464));
        }
    }
}
