using System;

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
