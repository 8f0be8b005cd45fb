/*
 * Appends UTF-8 text to one log file per day, named from a prefix and the entry's date, and
 * deletes old logs. AppendEntry creates the directory if it is missing. When the entry's date is
 * later than the last purge date, which all instances share, it runs a purge first. It then opens
 * the day's file in append mode, retrying up to five times, and writes the header string when the
 * file is empty. Purging deletes only files whose names parse to a date older than RetentionDays
 * and whose bytes begin with the header, so other files in the directory stay.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Threading;

public class RollingLogWriter
{
    /// <summary>
    /// Static, so one purge per day serves every writer in the process, even writers on different
    /// directories; it only moves forward, so entries with earlier dates never trigger another
    /// purge.
    /// </summary>
    private static DateTime lastPurgeDate = DateTime.MinValue;

    private string logDirectory;
    private string logFilePrefix;
    private string logFileHeader;
    private int logKeepDays;

    public RollingLogWriter(string logDir, string filePrefix, string loggerSign, int keepDays)
    {
        logDirectory = logDir;
        logFilePrefix = filePrefix;
        logFileHeader = loggerSign;
        logKeepDays = keepDays;
    }

    public string DirectoryPath
    {
        get => logDirectory;
        private set => logDirectory = value;
    }

    public string FilePrefix
    {
        get => logFilePrefix;
        private set => logFilePrefix = value;
    }

    public string FileHeader
    {
        get => logFileHeader;
        private set => logFileHeader = value;
    }

    public int RetentionDays
    {
        get => logKeepDays;
        private set => logKeepDays = value;
    }

    /// <summary>
    /// Returns true once the file was opened; an exception from writing inside the open stream is
    /// swallowed and still yields true, while five failed opens yield false.
    /// </summary>
    public bool AppendEntry(DateTime logtime, string content)
    {
        bool result = false;

        byte[] bytes = Encoding.UTF8.GetBytes(content);

        if (EnsureDirectory())
        {
            if (PurgeOldFiles(logtime))
            {
                string filepath = GetFilePath(logtime);

                // 尝试写入文件，失败时重试
                const int maxRetries = 5;
                int retries = 0;
                // Failed opens wait 5 × retries milliseconds, that is 0, 5, 10, 15 then 20 ms,
                // about 50 ms in all before giving up.
                while (retries < maxRetries)
                {
                    try
                    {
                        // 直接打开文件进行流式写入，使用FileShare.Read允许其他进程读取文件
                        using (FileStream fs = new FileStream(filepath, FileMode.Append, FileAccess.Write, FileShare.Read))
                        {
                            try
                            {
                                // 如果是新文件，先写入文件头
                                if (fs.Position == 0)
                                {
                                    byte[] header = Encoding.UTF8.GetBytes(FileHeader);
                                    fs.Write(header);
                                }

                                // 写入新内容
                                fs.Write(bytes);
                            }
                            catch
                            {
                            }
                            result = true;
                        }
                        break;
                    }
                    catch
                    {
                        // 等待一段时间后重试
                        Thread.Sleep(5 * retries);
                    }
                    retries++;
                }
            }
        }

        return result;
    }

    protected bool EnsureDirectory()
    {
        bool result = true;

        // 不存在则创建
        if (!Directory.Exists(DirectoryPath))
        {
            // Attributes are applied to the new directory, and success is re-checked with Exists
            // rather than assumed from CreateDirectory.
            DirectoryAttributeSetter.Apply(Directory.CreateDirectory(DirectoryPath));
            result = Directory.Exists(DirectoryPath);
        }

        return result;
    }

    protected bool PurgeOldFiles(DateTime logtime)
    {
        // 先清理日志目录下过期的日志文件
        bool result = true;
        DateTime today = logtime.Date;
        if (lastPurgeDate < today)
        {
            lastPurgeDate = today;
            // Only files matching the resource search pattern are considered; each must still pass
            // the name-date and header checks before deletion.
            var files = new DirectoryInfo(DirectoryPath).GetFiles(ResourceStrings.GetString(10883));

            for (int i = 0; i < files.Length; i++)
            {
                string fname = files[i].FullName;

                if (IsExpiredFile(fname, logtime))
                {
                    if (FileStartsWithHeader(fname))
                    {
                        try
                        {
                            // A file that cannot be deleted is skipped and the purge moves on.
                            File.Delete(fname);
                            result = true;
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Expiry is strict: with RetentionDays 7 and entry day D, the threshold is D−7, so a file
    /// dated D−8 expires while D−7 is kept; files whose names do not parse never expire.
    /// </summary>
    protected bool IsExpiredFile(string fullname, DateTime logtime)
    {
        // 自动清理保留天数之前的日志文件
        bool result = false;

        DateTime filetime = default(DateTime);
        if (TryParseFileDate(fullname, ref filetime))
        {
            var today = logtime.Date;
            var threshold = today.AddDays(-this.RetentionDays);

            if (filetime < threshold)
            {
                if (FileStartsWithHeader(fullname))
                {
                    result = true;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Accepts only names made of FilePrefix, exactly ten characters of the form dddd_dd_dd (digits
    /// at 0–3, 5–6 and 8–9, underscores at 4 and 7), and the resource extension.
    /// </summary>
    protected bool TryParseFileDate(string fullname, ref DateTime filetime)
    {
        var filename = System.IO.Path.GetFileName(fullname);
        var name = Path.GetFileNameWithoutExtension(filename);
        var ext = System.IO.Path.GetExtension(filename);

        // 判断是否符合命名规则
        if (filename.StartsWith(FilePrefix) && ext == ResourceStrings.GetString(22092))
        {
            // ==> 判断时间
            // 0001_01_01
            // 0123456789
            var time_str = name.Substring(FilePrefix.Length);
            if (time_str.Length == 10
                && char.IsDigit(time_str[0])
                && char.IsDigit(time_str[1])
                && char.IsDigit(time_str[2])
                && char.IsDigit(time_str[3])
                && time_str[4] == '_'
                && char.IsDigit(time_str[5])
                && char.IsDigit(time_str[6])
                && time_str[7] == '_'
                && char.IsDigit(time_str[8])
                && char.IsDigit(time_str[9])
                )
            {
                // Splitting on '_' gives year, month and day, so a name ending in 2023_07_04
                // yields year 2023, month 7, day 4.
                var nums = time_str.Split('_');
                var year = int.Parse(nums[0]);
                var month = int.Parse(nums[1]);
                var day = int.Parse(nums[2]);

                filetime = new DateTime(year, month, day);

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Compares the file's first bytes with the UTF-8 header; a file shorter than the header, or a
    /// read that returns fewer bytes, counts as not matching.
    /// </summary>
    protected bool FileStartsWithHeader(string fullname)
    {
        // 校验文件头符合日志文件格式
        bool result = false;

        byte[] fullLogSign = Encoding.UTF8.GetBytes(FileHeader);

        using (FileStream fs = new FileStream(fullname, FileMode.Open, FileAccess.Read, FileShare.Read))
        {
            byte[] read = new byte[fullLogSign.Length];
            int count = fs.Read(read, 0, read.Length);

            if (count == fullLogSign.Length && Enumerable.SequenceEqual(read, fullLogSign))
            {
                result = true;
            }
        }

        return result;
    }


    /// <summary>
    /// The name built here must have the shape TryParseFileDate accepts, otherwise purging never
    /// recognizes the file as a dated log.
    /// </summary>
    protected string BuildFileName(DateTime now)
    {
        string nstr = DateFormatter.FormatDate(now).Replace(ResourceStrings.GetString(22053), ResourceStrings.GetString(22049));
        return FilePrefix + nstr + ResourceStrings.GetString(22051);
    }

    protected string GetFilePath(DateTime now)
    {
        return Path.Combine(DirectoryPath, BuildFileName(now));
    }

}
