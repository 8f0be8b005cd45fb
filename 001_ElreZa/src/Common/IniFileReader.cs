using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

/// <summary>
/// Settings files of the server: one "key=value" line per key
/// </summary>
public static partial class IniFileReader
{
    private static readonly object syncRoot = new object();

    /// <summary>Value of a key in the file of a folder, or the default when the file or the key is missing</summary>
    public static string ReadIni(string folder, string file, string key, string defaultValue)
    {
        string path = Path.Combine(folder, file);
        lock (syncRoot)
        {
            if (!File.Exists(path))
            {
                return defaultValue;
            }
            string prefix = key + "=";
            string line = File.ReadLines(path).FirstOrDefault(text => text.StartsWith(prefix, StringComparison.Ordinal));
            return line == null ? defaultValue : line.Substring(prefix.Length);
        }
    }

    /// <summary>Sets a key in the file of a folder; the folder and the file are made when missing</summary>
    public static void WriteIni(string folder, string file, string key, string value)
    {
        string path = Path.Combine(folder, file);
        lock (syncRoot)
        {
            Directory.CreateDirectory(folder);
            string prefix = key + "=";
            List<string> lines = File.Exists(path) ? File.ReadLines(path).Where(text => !text.StartsWith(prefix, StringComparison.Ordinal)).ToList() : new List<string>();
            lines.Add(prefix + value);
            File.WriteAllLines(path, lines);
        }
    }
}

namespace FenritorCommon
{
    public static class Common
    {
        /// <summary>Folder of the server's programs and of the files beside them</summary>
        public static string GetIniFolder()
        {
            return AppContext.BaseDirectory;
        }
    }

    /// <summary>
    /// Names of the logging levels as the trace files show them
    /// </summary>
    public static class LicenseCommon
    {
        public const string LoggingLevelNameDebugging = "Debugging";
        public const string LoggingLevelNameWarnings = "Warnings";
        public const string LoggingLevelNameErrors = "Errors";
    }
}

// named by the using lines of the logger providers and the legacy controller; nothing of it is called
namespace FenritorWin32Services
{
}
