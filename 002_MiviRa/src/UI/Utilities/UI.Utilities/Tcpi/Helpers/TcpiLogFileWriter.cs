/*
 * Writes log entries to one UTF-8 file per day inside LogDirectory and deletes old files.
 * AppendEntry first ensures the directory exists, then purges expired files at most once per
 * calendar day, then opens the day's file in append mode with retries, writing Header before the
 * first entry of an empty file. A file is purged only if its name parses back to a date through
 * TryParseFileDate, that date is older than RetentionDays, and its content starts with Header, so
 * files without that name shape and header stay in place.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

public class DailyFileLogger
{
    public DailyFileLogger(string logDirectory, string filePrefix, string header, int retentionDays)
    {
        LogDirectory = logDirectory;
        FilePrefix = filePrefix;
        Header = header;
        RetentionDays = retentionDays;
    }

    #region Public properties
    
    public string LogDirectory { get; private set; }
    public string FilePrefix { get; private set; }
    public string Header { get; private set; }
    public int RetentionDays { get; private set; }
    
    #endregion

    #region Public methods


    /// <summary>
    /// Appends an entry to the log file
    /// (writes the header first if the log file doesn't exist yet).
    /// </summary>
    /// <param name="dateTime">The date time of the log file</param>
    /// <param name="entry">The log content to write</param>
    /// <returns>If the log file could be opened for writing</returns>
    public bool AppendEntry(DateTime dateTime, string entry)
    {
        // Make sure that log dir exists (create if it doesn't)
        if (!EnsureDirectory())
            return false;

        // Remove expired log files (once a day)
        if (!PurgeExpiredFiles(dateTime))
            return false;
        
        // The full path of the log file
        var logFilePath = GetFilePath(dateTime);

        var entryBytes = Encoding.UTF8.GetBytes(entry);
        
        // Up to five open attempts; failed opens sleep 0, 5, 10, 15 and 20 ms, about 50 ms in
        // total, before the method gives up with false.
        for (var i = 0; i < 5; i++)            
        {
            try
            {
                // Create or open the log file
                using var fileStream = new FileStream(logFilePath, FileMode.Append, FileAccess.Write, FileShare.Read);

                // In append mode the stream starts at the file's end, so Position 0 means the file
                // is empty, whether new or existing, and it gets the header.
                try
                {
                    // If the file was just created
                    if (fileStream.Position == 0)
                    {
                        // Write the header to the file first
                        var headerBytes = Encoding.UTF8.GetBytes(Header);
                        fileStream.Write(headerBytes, 0, headerBytes.Length);
                    }

                    // Next write the log content
                    fileStream.Write(entryBytes, 0, entryBytes.Length);
                }
                catch
                {
                    // Write failures are ignored
                }

                // The log file could be opened
                return true;
            }
            catch
            {
                Thread.Sleep(5 * i);
            }
        }
        
        // We've failed to open the log file
        return false;
    }

    #endregion

    #region Protected methods

    protected bool EnsureDirectory()
    {
        var exists = Directory.Exists(LogDirectory);
        
        if (!exists)
            DirectoryHelper.Prepare(Directory.CreateDirectory(LogDirectory));
        
        // Checked again after creation so the result reflects whether the directory really exists
        // now.
        exists = Directory.Exists(LogDirectory);
        
        return exists;
    }

    protected bool PurgeExpiredFiles(DateTime now)
    {
        var date = now.Date;
        var result = true;

        // _lastCheck is static, so this daily pass is shared by every instance: after one logger
        // purges, the others skip purging until the date advances.
        if (_lastCheck < date)
        {
            _lastCheck = date;
            var baseFileNames = Directory.GetFiles(LogDirectory, StringTable.Get(39816));
            
            for (var i=0; i != baseFileNames.Length; i++)
            {
                var baseFileName = baseFileNames[i];
                
                if(!IsExpiredFile(baseFileName, now))
                    continue;

                if (!HasHeader(baseFileName))
                    continue;
                
                try
                {
                    // A failed delete is ignored and the file is left for the next day's pass;
                    // result is never set to false, so the method returns true whenever it
                    // returns.
                    File.Delete(baseFileName);
                    result = true;
                }
                catch
                {
                    
                }
                
            }
        }
        
        return result;
    }

    protected bool IsExpiredFile(string fileName, DateTime now)
    {
        // Placeholder only, overwritten when the name parses; otherwise the method returns before
        // it is used.
        var fileDate = now;

        if(!TryParseFileDate(fileName, ref fileDate))
            return false;

        var nowDate = now.Date;
        // Example: with RetentionDays 7 the cutoff is midnight seven days before now's date; a
        // file dated eight days back is expired, while one dated exactly seven days back is kept
        // by the >= test.
        var deleteDate = nowDate.AddDays(-RetentionDays);
        
        if(fileDate >= deleteDate)
            return false;

        return HasHeader(fileName);
    }
    
    protected bool TryParseFileDate(string fullFileName, ref DateTime date)
    {
        var fileName = Path.GetFileName(fullFileName);
        var fileNameWithoutExtension = Path.GetFileNameWithoutExtension(fileName);
        var fileExtension = Path.GetExtension(fileName);

        if (fileName.StartsWith(FilePrefix) && fileExtension == StringTable.Get(39870))
        {
            var dateStr = fileNameWithoutExtension.Substring(FilePrefix.Length);
            
            // Accepts exactly four digits, underscore, two digits, underscore, two digits; only
            // digits are checked, so an out-of-range month or day reaches the DateTime
            // constructor, which throws.
            if(dateStr.Length == 10 && 
               char.IsDigit(dateStr[0]) && 
               char.IsDigit(dateStr[1]) &&
               char.IsDigit(dateStr[2]) &&
               char.IsDigit(dateStr[3]) &&
               dateStr[4] == '_' &&
               char.IsDigit(dateStr[5]) && 
               char.IsDigit(dateStr[6]) &&
               dateStr[7] == '_' && 
               char.IsDigit(dateStr[8]) && 
               char.IsDigit(dateStr[9]))
            {
                var parts = dateStr.Split('_');
                var year = int.Parse(parts[0]);
                var month = int.Parse(parts[1]);
                var day = int.Parse(parts[2]);
            
                date = new DateTime(year, month, day);
                return true;
            }
        }
        
        return false;
    }

    protected bool HasHeader(string fileName)
    {
        var res = false;

        var headerBytes = Encoding.UTF8.GetBytes(Header);
        
        using var fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
        var buffer = new byte[headerBytes.Length];
        
        // A single Read that returns fewer bytes than the header, as for a shorter file, counts as
        // no header.
        if (fileStream.Read(buffer, 0, buffer.Length) == headerBytes.Length)
        {
            if (buffer.SequenceEqual(headerBytes))
                res = true;
        }
        
        return res;
    }

    protected string GetFilePath(DateTime dateTime)
    {
        var logFileName = BuildFileName(dateTime);
        return Path.Combine(LogDirectory, logFileName);
    }
    
    protected string BuildFileName(DateTime dateTime)
    {
        var date = DateTimeExtensions.ToDateString(dateTime).Replace(StringTable.Get(39719), StringTable.Get(39659));
        
        // Files are purged only if this name parses back through TryParseFileDate, so the prefix,
        // date shape and extension must stay in step with that check.
        return FilePrefix + date + StringTable.Get(39567);
    }
    #endregion

    #region Private variables

    private static DateTime _lastCheck = DateTime.MinValue;

    #endregion
}
