/*
 * Writes log entries to daily files from one background task. Loggers made by the provider pass
 * entries to Write, which puts them on a blocking queue. A long-running task started in the
 * constructor takes them off in order through WriteEntry. With splitting on, entries with a
 * positive scope id are held per scope until an entry with the negated id arrives; the held group
 * is then written or dropped as a whole. Each written message opens, or reuses, the file for its
 * timestamp's date, and opening a different file deletes dated files past the retention period.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

public class LoggerSettings {
    public const string ProviderName = "FileLogger";

    /// <summary>
    /// A relative path; the provider constructor roots it under the common application data folder,
    /// and dated names are built from it.
    /// </summary>
    string filePath = "uu-web-license";
    int retentionDays = 7;
    bool filterEnabled;
    bool enableSplitting;
    int[] includedEventIds = Array.Empty<int>();
    int[] excludedEventIds = Array.Empty<int>();
    bool isEnabled;

    public string FilePath {
        get => filePath; set => filePath = value;
    }

    public int RetentionDays {
        get => retentionDays; set => retentionDays = value;
    }

    public bool FilterEnabled {
        get => filterEnabled; set => filterEnabled = value;
    }

    public bool EnableSplitting {
        get => enableSplitting; set => enableSplitting = value;
    }

    public int[] IncludedEventIds {
        get => includedEventIds; set => includedEventIds = value;
    }

    public int[] ExcludedEventIds {
        get => excludedEventIds; set => excludedEventIds = value;
    }

    public bool IsEnabled {
        get => isEnabled; set => isEnabled = value;
    }

    /// <summary>
    /// Scalar keys that are missing keep the current field values. Missing arrays become empty and
    /// replace any earlier list. FilePath and IsEnabled are not read here. Returns the same
    /// instance so calls can be chained.
    /// </summary>
    public LoggerSettings LoadFromConfiguration(IConfigurationSection configuration) {
        // Each key sets the field named on its line: "AddTimestamp" drives FilterEnabled and
        // "FullMessage" drives EnableSplitting.
        retentionDays = configuration.GetValue("RetainPeriodDays", retentionDays);
        filterEnabled = configuration.GetValue("AddTimestamp", filterEnabled);
        enableSplitting = configuration.GetValue("FullMessage", enableSplitting);
        IncludedEventIds = configuration.GetSection("IncludeEventIds").Get<int[]>() ?? Array.Empty<int>();
        ExcludedEventIds = configuration.GetSection("IgnoreEventIds").Get<int[]>() ?? Array.Empty<int>();
        return this;
    }
}

[ProviderAlias("File")]
public class FileLoggerProvider : ILoggerProvider, IDisposable {
    public const string LogFileHeader = "#### ElreZa LOG FILE";

    readonly LoggerSettings options;
    readonly IExpirable clock;
    string fileName;
    protected readonly Task WriterTask;
    protected readonly BlockingCollection<LogWriter.LogEntry> messageQueue = new();
    /// <summary>
    /// Held entries keyed by the absolute scope id. They stay here until the matching negative
    /// scope id flushes them.
    /// </summary>
    protected readonly Dictionary<int, List<LogWriter.LogEntry>> pendingMessages = new();
    protected FileStream CurrentStream;


    public FileLoggerProvider(LoggerSettings options, IExpirable clock) {
        this.options = options;
        this.clock = clock;

        ResolvedFilePath = options.FilePath;
        if (!Path.IsPathRooted(ResolvedFilePath)) {
            ResolvedFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), ResolvedFilePath);
        }

        // Started last so ResolvedFilePath is already set when the writer task builds file names
        // from it.
        WriterTask = Task.Factory.StartNew(Process, TaskCreationOptions.LongRunning);
    }

    public LoggerSettings Settings => options;

    public IExpirable Clock => clock;

    protected string ResolvedFilePath {
        get => fileName;
        private set => fileName = value;
    }

    public ILogger CreateLogger(string categoryName) {
        return new LogWriter(this, categoryName);
    }


    /// <summary>
    /// CompleteAdding lets GetConsumingEnumerable end once the queue is drained. The wait is capped
    /// at three seconds, its exceptions are ignored, and the stream is closed afterwards.
    /// </summary>
    public void Dispose() {
        messageQueue.CompleteAdding();

        try {
            WriterTask.Wait(TimeSpan.FromSeconds(3));
        } catch (Exception) {
        }

        CurrentStream?.Dispose();
        CurrentStream = null;
    }

    /// <summary>
    /// Entries arriving after Dispose has started are dropped. If Add throws because adding
    /// completed between the check and the call, the exception is swallowed and the entry is lost.
    /// </summary>
    internal void Write(LogWriter.LogEntry item) {
        if (!messageQueue.IsAddingCompleted) {
            try {
                messageQueue.Add(item);
                return;
            } catch (Exception) {
            }
        }
    }

    protected void ProcessQueue() {
        foreach (var item in messageQueue.GetConsumingEnumerable()) {
            WriteEntry(item);
        }
    }

    /// <summary>
    /// With splitting on, ScopeId 5 adds the entry to group 5, and a later ScopeId -5 flushes group
    /// 5. The closing entry itself is not written. Exceptions are swallowed so one bad entry cannot
    /// end the queue loop.
    /// </summary>
    protected void WriteEntry(LogWriter.LogEntry item) {
        try {
            if (item.ScopeId != 0 && Settings.EnableSplitting) {
                var id = Math.Abs(item.ScopeId);
                if (!pendingMessages.TryGetValue(id, out var list)) {
                    pendingMessages[id] = list = new List<LogWriter.LogEntry>();
                }
                if (item.ScopeId > 0) {
                    list.Add(item);
                    return;
                }

                FlushEventGroup(-item.ScopeId);
                return;
            }

            WriteMessage(item);
        } catch (Exception) {
        }
    }

    /// <summary>
    /// The do/while(false) lets break skip reopening when the current stream already names this
    /// file, compared case-insensitively. A new file gets the header line through its own stream
    /// before being reopened for appending.
    /// </summary>
    protected void OpenLogFile(DateTime date) {
        var filename = BuildDatedFileName(date);
        do {
            var path = Path.GetDirectoryName(filename);
            var exists = Directory.Exists(path);
            if (!exists) {
                Directory.CreateDirectory(path);
                DirectoryAttributeSetter.Apply(new DirectoryInfo(path));
            }

            if (CurrentStream != null) {
                if (string.Compare(CurrentStream.Name, filename, true) == 0) {
                    break;
                }
            }

            CurrentStream?.Dispose();

            if (!File.Exists(filename)) {
                using (var f = new FileStream(filename, FileMode.Append, FileAccess.Write, FileShare.ReadWrite)) {
                    using var w = new StreamWriter(f);
                    w.WriteLine(LogFileHeader);
                }
                FileAttributeSetter.Apply(new FileInfo(filename));
            }

            CurrentStream = new FileStream(filename, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
            CurrentStream.Seek(0, SeekOrigin.End);


            // Pruning runs only when a file is opened, not on every write.
            DeleteExpiredFiles(date);
        } while (false);
    }

    /// <summary>
    /// "logs\app.log" becomes "logs\app-yyyy-MM-dd.log", formatted from the given date. A path with
    /// no extension just gets the date suffix.
    /// </summary>
    protected string BuildDatedFileName(DateTime date) {
        var name = Path.GetFileNameWithoutExtension(ResolvedFilePath) + date.ToString("-yyyy-MM-dd") + Path.GetExtension(ResolvedFilePath);
        return Path.Combine(Path.GetDirectoryName(ResolvedFilePath), name);
    }

    /// <summary>
    /// A retention of zero or less turns pruning off. The wildcard pattern narrows the listing, and
    /// the regex then requires real digits at the end of the name.
    /// </summary>
    protected void DeleteExpiredFiles(DateTime date) {
        if (options.RetentionDays <= 0) {
            return;
        }

        var path = Path.GetDirectoryName(ResolvedFilePath);
        var pattern = Path.GetFileNameWithoutExtension(ResolvedFilePath) + "-????-??-??" + Path.GetExtension(ResolvedFilePath);
        var period = TimeSpan.FromDays(options.RetentionDays);

        var regex = new Regex(@"\d{4}-\d{2}-\d{2}$");
        var files = new DirectoryInfo(path).GetFiles(pattern);

        for (var i = 0; i < files.Length; ++i) {
            var f = files[i];
            var temp = Path.GetFileNameWithoutExtension(f.Name);
            if (!regex.IsMatch(temp)) {
                continue;
            }

            // Age is measured from the file's last write time to the given date. With 7 days, a
            // file 8 days old is removed and one exactly 7 days old is kept.
            if (date - f.LastWriteTime <= period) {
                continue;
            }

            var deleteOK = false;
            // Only files whose first line is LogFileHeader are deleted, so other files that happen
            // to match the name pattern are left alone.
            using (var reader = new FileStream(f.FullName, FileMode.Open, FileAccess.Read, FileShare.None)) {
                using (var r = new StreamReader(reader)) {
                    if (r.ReadLine() == LogFileHeader) {
                        deleteOK = true;
                    }
                }
            }
            
            if (!deleteOK) {
                continue;
            }
            f.Delete();
        }
    }

    /// <summary>
    /// The group is removed whether or not it is written. It is written only if at least one entry
    /// passes FollowsLog0; otherwise every held entry is discarded.
    /// </summary>
    protected void FlushEventGroup(int logId) {
        if (!pendingMessages.TryGetValue(logId, out var messages)) {
            return;
        }

        var ok = messages.Any(FollowsLog0);
        if (ok) {
            var marked = messages.Any(f => f.Message.Contains("****"));
            if (marked) {
                messages.FindIndex(f => f.Level >= LogLevel.Information);
                messages.FindIndex(f => FollowsLog0RequestId(f));
            }
        }

        pendingMessages.Remove(logId);
        if (ok) {
            foreach (var item in messages) {
                WriteMessage(item);
            }
        }
    }

    /// <summary>
    /// Null or empty messages are skipped. No line break is added, so entries are separated only by
    /// what their text contains. Each write is flushed at once.
    /// </summary>
    protected void WriteMessage(LogWriter.LogEntry item) {
        var ok = string.IsNullOrEmpty(item.Message);
        if (!ok) {
            if (ShouldWrite(item)) {
                var date = item.Timestamp;
                OpenLogFile(date);
                var buffer = Encoding.UTF8.GetBytes(item.Message);
                CurrentStream.Write(buffer, 0, buffer.Length);
                CurrentStream.Flush();
            }
        }
    }

    /// <summary>
    /// With FilterEnabled, an entry with ScopeId 0 or above passes only if IsServerCategory is set;
    /// negative scope ids pass. Excluded event ids are always dropped, filter or not.
    /// </summary>
    protected bool ShouldWrite(LogWriter.LogEntry item) {
        var filter = options.FilterEnabled;
        if (filter) {
            var id = item.ScopeId;
            if (id >= 0 && !item.IsServerCategory) {
                return false;
            }
        }

        if (options.ExcludedEventIds.Contains(item.EventId)) {
            return false;
        }

        return true;
    }

    private void Process() {
        ProcessQueue();
    }

    /// <summary>
    /// True for Information or higher from the server category, or for any entry whose event id is
    /// in IncludedEventIds.
    /// </summary>
    private bool FollowsLog0(LogWriter.LogEntry o) {
        var rr = o.Level;
        if (rr >= LogLevel.Information) {
            if (o.IsServerCategory) {
                return true;
            }
        }

        return options.IncludedEventIds.Contains(o.EventId);
    }
    private bool FollowsLog0RequestId(LogWriter.LogEntry o) {
        return options.IncludedEventIds.Contains(o.EventId);
    }

}
