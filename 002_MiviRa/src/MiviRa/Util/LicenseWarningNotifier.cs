using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

/// <summary>
/// Shows each warning once per new counter value. The last warned value is kept per key serial
/// under HKCU, and the warning application is only started when a value changed.
/// </summary>
public class LicenseWarningNotifier
{
    /// <summary>
    /// Highest rental counter value for which a rental warning is shown.
    /// </summary>
    public const int MaxKeyVersion = 45;
    /// <summary>
    /// Counter value below which a lost connection warning is shown.
    /// </summary>
    public const int LostConnectionThreshold = 5;

    /// <summary>
    /// Defines the root registry key.
    /// </summary>
    public const string RegistryRootPath = @"SOFTWARE\Fenritor.Applications";
    /// <summary>
    /// Defines the sub registry key to store the last warned value for rental licenses.
    /// </summary>
    public const string RentalWarningsKey = @"RentalWarnings";
    /// <summary>
    /// Defines the sub registry key to store the last warned value for lost license connections.
    /// </summary>
    public const string LostConnectionWarningsKey = @"LostConnectionWarnings";

    public const string SwkSystemKey = @"SwkSystem";
    public const string AppProfileNameValue = @"AppProfileName";

    public LicenseWarningNotifier(ILogger logger)
    {
        Logger = logger;
    }

    public ILogger Logger { get; }

    /// <summary>
    /// Checks the first license for rental and connection warnings and shows them if necessary.
    /// </summary>
    public void CheckLicenseWarnings(IEnumerable<LicenseRule> orderHints)
    {
        // Only the first rule is looked at; an empty sequence or a rule without Resource ends the
        // check.
        var firstOh = orderHints.FirstOrDefault();

        ILicenseDetails firstVolumeLicense = null;
        if (firstOh != null)
        {
            firstVolumeLicense = firstOh.Resource;
        }

        if (firstVolumeLicense == null)
        {
            return;
        }

        bool showNeedForRestart = false;
        bool showNeedForRelocation = false;

        // Rental warnings cover locked keys with DetailCode9 from 0 to 45 inclusive.
        if (firstVolumeLicense.IsDetailLocked
            && 0 <= firstVolumeLicense.DetailCode9
            && firstVolumeLicense.DetailCode9 <= MaxKeyVersion)
        {
            if (TryMarkRentalWarning(firstVolumeLicense.DetailText3,
                firstVolumeLicense.DetailCode9))
            {
                showNeedForRestart = true;
            }
        }
        // Connection warnings cover online licenses with DetailCode14 from 0 to 4.
        if (firstVolumeLicense.IsOnlineLicense && 0 <= firstVolumeLicense.DetailCode14)
        {
            if (firstVolumeLicense.DetailCode14 < LostConnectionThreshold)
            {
                if (TryMarkLostConnectionWarning(firstVolumeLicense.DetailText3,
                    firstVolumeLicense.DetailCode14))
                {
                    showNeedForRelocation = true;
                }
            }
        }

        OpenWarningDocument(showNeedForRestart, showNeedForRelocation);
    }

    /// <summary>
    /// Checks whether the rental value changed since the last warning and stores the new value.
    /// </summary>
    /// <param name="keyName">Name of the registry value.</param>
    /// <param name="NewRestartTimestamp">The current value.</param>
    /// <returns>True if a warning should be shown.</returns>
    protected bool TryMarkRentalWarning(string keyName, int NewRestartTimestamp)
    {
        bool IntervalPassed = false;
        try
        {
            // OpenSubKey returns null when RegistryRootPath is missing. The next call then throws,
            // the catch swallows it and no warning is shown. RegisterApplicationPath creates that
            // key, but only runs after a warning has been decided.
            using (RegistryKey hkcu = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(
                    RegistryRootPath, true))
            {
                using (RegistryKey HistoryWarningsKey =
                    hkcu.CreateSubKey(RentalWarningsKey, true))
                {
                    var LastRestartTimestampObj =
                        HistoryWarningsKey.GetValue(keyName, null);
                    // No stored value means first sight: warn and store. A stored -1 suppresses
                    // the warning for good, and a stored value equal to the current one means it
                    // was already shown.
                    if (LastRestartTimestampObj != null)
                    {
                        int LastRestartTimestamp = Convert.ToInt32(LastRestartTimestampObj);
                        if (LastRestartTimestamp != -1 &&
                            LastRestartTimestamp != NewRestartTimestamp)
                        {
                            IntervalPassed = true;
                        }
                    }
                    else
                    {
                        IntervalPassed = true;
                    }

                    if (IntervalPassed)
                    {
                        // Stored as a DWORD; callers only pass values from 0 upward, so the cast
                        // keeps the number, and reading it back yields an int.
                        HistoryWarningsKey.SetValue(keyName,
                            (uint)NewRestartTimestamp,
                            RegistryValueKind.DWord);
                    }
                }
            }
        }
        catch (Exception)
        {

        }

        // Any registry failure ends in false, so a broken registry hides the warning instead of
        // repeating it.
        return IntervalPassed;
    }

    /// <summary>
    /// Checks whether the connection value changed since the last warning and stores the new value.
    /// </summary>
    /// <param name="keyName">Name of the registry value.</param>
    /// <param name="NewRestartTimestamp">The current value.</param>
    /// <returns>True if a warning should be shown.</returns>
    protected bool TryMarkLostConnectionWarning(string keyName, int NewRestartTimestamp)
    {
        // Same rules as TryMarkRentalWarning, but under its own sub key, so the two counters are
        // tracked separately.
        bool IntervalPassed = false;
        try
        {
            using (RegistryKey hkcu = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(
                    RegistryRootPath, true))
            {
                using (RegistryKey HistoryWarningsKey =
                    hkcu.CreateSubKey(LostConnectionWarningsKey, true))
                {
                    var LastRestartTimestampObj =
                        HistoryWarningsKey.GetValue(keyName, null);
                    if (LastRestartTimestampObj != null)
                    {
                        int LastRestartTimestamp = Convert.ToInt32(LastRestartTimestampObj);
                        if (LastRestartTimestamp != -1 &&
                            LastRestartTimestamp != NewRestartTimestamp)
                        {
                            IntervalPassed = true;
                        }
                    }
                    else
                    {
                        IntervalPassed = true;
                    }

                    if (IntervalPassed)
                    {
                        HistoryWarningsKey.SetValue(keyName,
                            (uint)NewRestartTimestamp,
                            RegistryValueKind.DWord);
                    }
                }
            }
        }
        catch (Exception)
        {

        }

        return IntervalPassed;
    }

    /// <summary>
    /// Starts the FenritorSwkSystemWpf application to show the warnings.
    /// </summary>
    protected void OpenWarningDocument(
        bool restartNotificationLimited,
        bool restartNotificationLimitedRelocation)
    {
        if (!restartNotificationLimited && !restartNotificationLimitedRelocation)
        {
            return;
        }

        try
        {
            // Runs before the executable check, so the path is registered even when the
            // application is absent.
            RegisterApplicationPath();

            // The warning application must sit in the same directory as this assembly.
            string targetFilePath = Path.GetFullPath(Path.Combine(
                TypeExtensions.GetAssemblyDirectory(typeof(LicenseWarningNotifier)),
                @"FenritorSwkSystemWpf.exe"));

            if (!File.Exists(targetFilePath))
            {
                return;
            }

            bool runOnce = IsApplicationRunning(targetFilePath);

            // An already open window gets the switches without -Show. Both warnings with nothing
            // running give "-Show --restart -Show -RelocateKey"; with the window open they give
            // "--restart -RelocateKey".
            string launchArguments = "";
            if (restartNotificationLimited)
            {
                if (!runOnce)
                {
                    launchArguments += "-Show ";
                }
                launchArguments += "--restart";
            }
            if (restartNotificationLimitedRelocation)
            {
                if (!string.IsNullOrEmpty(launchArguments))
                {
                    launchArguments += " ";
                }

                if (!runOnce)
                {
                    launchArguments += "-Show ";
                }
                launchArguments += "-RelocateKey";
            }

            ProcessStartInfo processStartInfo = new ProcessStartInfo(targetFilePath, launchArguments);
            // The process is not waited for; start failures are swallowed below.
            Process.Start(processStartInfo);
        }
        catch (Exception)
        {
           
        }
    }

    /// <summary>
    /// Stores the application data path of the warning application in the registry.
    /// </summary>
    protected void RegisterApplicationPath()
    {
        try
        {
            string applicationPath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                @"Fenritor.Applications");

            using (RegistryKey registryKey
                = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(
                    @"SOFTWARE", true))
            {
                // CreateSubKey creates both levels, including the key at RegistryRootPath that the
                // warning counters need.
                using (RegistryKey keyAssemblyUpdate
                    = registryKey.CreateSubKey(@"Fenritor.Applications\SwkSystem", true))
                {
                    keyAssemblyUpdate.SetValue(@"AssemblyLocation", applicationPath);
                }
            }
        }
        catch (Exception)
        { 
        }
    }

    /// <summary>
    /// Checks if the target application is already opened in an own window.
    /// </summary>
    /// <returns>True if the target window is still opened.</returns>
    protected bool IsApplicationRunning(string filePath)
    {
        // Paths are compared case-insensitively. MainModule can throw for processes this one may
        // not inspect; that exception reaches the caller's catch and nothing is launched.
        var targetProcess
            = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(filePath))
                .FirstOrDefault(process => string.Compare(process.MainModule.FileName,
                    filePath, true) == 0);

        var mainWindowHandle = IntPtr.Zero;
        if (targetProcess != null)
        {
            mainWindowHandle = targetProcess.MainWindowHandle;
        }

        // A matching process without a main window counts as not running, so -Show is passed.
        return !(mainWindowHandle == IntPtr.Zero);
    }
}
