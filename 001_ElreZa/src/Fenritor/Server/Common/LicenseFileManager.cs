using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;

/// <summary> Helper methods to work with <see cref="FileSystemWatcher"/>. </summary>
public class LicenseFileManager
{
    /// <summary>
    /// Pause after each failed delete. With MaxRetryCount 5 the worst case sleeps 5 × 20 ms = 100
    /// ms.
    /// </summary>
    public static TimeSpan RetryDelay = TimeSpan.FromMilliseconds(20);

    public const int MaxRetryCount = 5;

    /// <summary>
    /// (?xn): x ignores the spaces in the pattern, n makes groups non-capturing. Matches names such
    /// as key_0a or backup_ff; hex digits must be lowercase.
    /// </summary>
    public static Regex FileNamePattern = new("(?xn)^ (?:key|backup)_[0-9a-f]{2}$");

    public LicenseFileManager(ILogger<LicenseServerLogCategory> logger) => FileLogger = logger;

    public ILogger FileLogger { get; }

    /// <summary>
    /// EnableRaisingEvents is already on when this returns, so events raised before the caller
    /// attaches handlers are lost.
    /// </summary>
    public FileSystemWatcher CreateWatcher(string licenseFilesFolderPath) =>
        new(licenseFilesFolderPath)
        {
            NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.Size,
            Filter = "???_??",
            IncludeSubdirectories = false,
            EnableRaisingEvents = true
        };

    /// <summary> List all file paths in a folder .</summary>
    public IEnumerable<string> ListFilePaths(string folderPath) =>
        new DirectoryInfo(folderPath)
        .GetFiles("??????_??")
        .Select(fi => fi.FullName);

    /// <summary> Read and descramble everything from a binary file. </summary>
    public byte[] ReadEncryptedFile(string filePath)
    {
        // Stays null on any failure, including a read shorter than the file length, so callers get
        // null instead of an exception.
        byte[] bytes = null;
        try
        {
            using var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.None);
            if (stream.Length > int.MaxValue)
                throw new InvalidOperationException($"File '{filePath}' size too big.");

            bytes = new byte[stream.Length];
            if (stream.Read(bytes, 0, bytes.Length) < bytes.Length)
                throw new InvalidOperationException($"Planned size of file '{filePath}' is bigger than actual.");

            // The last argument picks the direction: true here when reading, false when writing.
            SignedPayloadVerifier.ScrambleBuffer(bytes, bytes, bytes.Length, true);
        }
        catch (Exception)
        {
        }

        return bytes;
    }

    /// <summary> Write to binary file. </summary>
    public bool WriteEncryptedFile(string filePath, byte[] bytes)
    {
        // Any exception ends in false rather than propagating.
        bool result = false;
        try
        {
            using var stream = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None);
            SignedPayloadVerifier.ScrambleBuffer(bytes, bytes, bytes.Length, false);
            stream.Write(bytes, 0, bytes.Length);
            result = true;
        }
        catch (Exception)
        {
        }

        return result;
    }

    /// <summary> Delete file with many retries. </summary>
    public void DeleteFileWithRetry(string filePath)
    {
        // Failures are swallowed. After the last attempt the file may still exist, and no error is
        // reported.
        for (int retry = 0; retry < MaxRetryCount; retry++)
        {
            try
            {
                File.Delete(filePath);
                break;
            }
            catch (Exception)
            {
            }
            Thread.Sleep(RetryDelay);
        }
    }

    public void DeleteMatchingFiles(string folderPath)
    {
        foreach (var searchPattern in new[] { ResourceStrings.GetString(1478), ResourceStrings.GetString(1424) })
            foreach (var fi in new DirectoryInfo(folderPath).GetFiles(searchPattern))
            {
                // The extension is dropped first because FileNamePattern is anchored with $ and
                // allows none.
                var name = Path.GetFileNameWithoutExtension(fi.Name);
                if (FileNamePattern.IsMatch(name))
                    DeleteFileWithRetry(fi.FullName);
            }
    }
}
