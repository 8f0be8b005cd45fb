/*
 * WizardLauncher starts an activation or upgrade wizard and turns its outcome into an
 * ActivationResult. RunActivationWizardDll loads a native library beside this assembly, calls its
 * exported show function with the current culture id, then calls its shutdown export, and frees
 * the library. RunWizardExecutable starts a wizard process, preferring the activation executable
 * when it exists. It learns the wizard's progress only through a temporary INI result file: first
 * the process id, then a completion flag, then a result code. RunUpgradeWizard simply calls
 * RunWizardExecutable.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Extensions.Logging;

public class WizardLauncher
{
    public const string ActivationWizardDllFileName = "ActivationWizardDll.dll";
    public const string ActivationWizardExeFileName = "ActivationWizardExe.exe";
    public const string UpgradeWizardExeFileName = "UpgradeWizard.exe";

    public const string FenritorShowWizardForNetwork = "FenritorShowWizardForNetwork";
    public const string FenritorCleanUp = "FenritorCleanUp";

    /// <summary>
    /// Limits only the wait for the wizard to report its process id. The later wait for completion
    /// has no time limit.
    /// </summary>
    public readonly TimeSpan ProcessWaitTimeout = TimeSpan.FromSeconds(10);

    private readonly ILogger _Logger;

    public WizardLauncher(ILogger logger)
    {
        _Logger = logger;
    }

    public ILogger Logger
    {
        get { return _Logger; }
    }

    public string ActivationWizardDllPath
    {
        // Each wizard path is rebuilt on every read from the directory of the assembly that
        // contains WizardLauncher.
        get { return Path.Combine(Path.Combine(TypeExtensions.GetAssemblyDirectory(typeof(WizardLauncher)), "fenritorWizard"), ActivationWizardDllFileName); }
    }

    public string ActivationWizardExePath
    {
        get { return Path.Combine(Path.Combine(TypeExtensions.GetAssemblyDirectory(typeof(WizardLauncher)), @"fenritor\bin"), ActivationWizardExeFileName); }
    }

    public string UpgradeWizardPath
    {
        get { return Path.Combine(Path.Combine(TypeExtensions.GetAssemblyDirectory(typeof(WizardLauncher)), "fenritorWizard"), UpgradeWizardExeFileName); }
    }

    public ActivationResult RunUpgradeWizard()
    {
        return RunWizardExecutable();
    }

    public ActivationResult RunActivationWizardDll()
    {
        ActivationResult result = ActivationResult.None;

        IntPtr module = NativeMethods.LoadLibrary(ActivationWizardDllPath);
        if (module == IntPtr.Zero)
            throw new FileLoadException("Cannot load the activation wizard library: " + ActivationWizardDllPath);

        IntPtr showProc = NativeMethods.GetProcAddress(module, "ShowActivationWizard");
        IntPtr shutdownProc = NativeMethods.GetProcAddress(module, "Shutdown");
        // Both exports must be present before either is called, so a library missing one of them
        // throws without showing anything.
        if (showProc == IntPtr.Zero || shutdownProc == IntPtr.Zero)
            throw new InvalidOperationException("The activation wizard library does not export the expected functions.");

        ActivationStatusDelegate show = Marshal.GetDelegateForFunctionPointer<ActivationStatusDelegate>(showProc);
        ShutdownDelegate shutdown = Marshal.GetDelegateForFunctionPointer<ShutdownDelegate>(shutdownProc);

        int cultureId = CultureEntry.FindCurrent().Id;
        // The show export's integer return value is cast directly to ActivationResult.
        result = (ActivationResult)show(cultureId);
        shutdown();

        NativeMethods.FreeLibrary(module);
        return result;
    }

    public ActivationResult RunWizardExecutable()
    {
        ActivationResult result = ActivationResult.None;

        LogState.LogStructured(Logger, 1099000160, Array.Empty<object>());
        try
        {
            int cultureId = CultureEntry.FindCurrent().Id;
            // GetTempFileName creates an empty file. Its path goes to the wizard on the command
            // line and is then polled for status.
            string resultFile = Path.GetTempFileName();
            string wizardPath = UpgradeWizardPath;
            bool useUpgradeWizard = true;
            if (File.Exists(ActivationWizardExePath))
            {
                wizardPath = ActivationWizardExePath;
                useUpgradeWizard = false;
            }

            ProcessStartInfo startInfo = new ProcessStartInfo(wizardPath);
            // Only the upgrade wizard gets /activate. For culture id 1033 with the upgrade wizard,
            // the arguments are: /activate /culture 1033 /resultfile "<temp path>".
            startInfo.Arguments = $"{(useUpgradeWizard ? "/activate " : "")}/culture {cultureId} /resultfile \"{resultFile}\"";
            LogState.LogStructured(Logger, 1099000170, new object[] { wizardPath, startInfo.Arguments });

            Process process = Process.Start(startInfo);
            // Stays -1 until the wizard writes a non-negative ProcessId, which can differ from
            // process.Id.
            int wizardProcessId = -1;
            LogState.LogStructured(Logger, 1099000180, new object[] { process.Id });

            DateTime start = DateTime.UtcNow;
            // Polls every 100 ms until a ProcessId appears or ProcessWaitTimeout passes. If the
            // timeout passes first, the completion wait is skipped and the result stays None.
            while (DateTime.UtcNow - start < ProcessWaitTimeout)
            {
                if ((wizardProcessId = IniFile.GetInt(resultFile, "Status", "ProcessId", -1)) >= 0)
                {
                    LogState.LogStructured(Logger, 1099000190, new object[] { wizardProcessId });
                    break;
                }
                Thread.Sleep(100);
            }

            if (wizardProcessId >= 0)
            {
                bool completed = false;
                try
                {
                    // Loops until Completed is positive. GetProcessById throws once the wizard
                    // process is gone, and the empty catch turns that into leaving the loop with
                    // completed still false.
                    while (true)
                    {
                        if (IniFile.GetInt(resultFile, "Status", "Completed", 0) > 0)
                        {
                            LogState.LogStructured(Logger, 1099000200, Array.Empty<object>());
                            completed = true;
                            break;
                        }
                        Process.GetProcessById(wizardProcessId);
                        Thread.Sleep(100);
                    }
                }
                catch (Exception)
                {
                }

                if (completed)
                {
                    int code = IniFile.GetInt(resultFile, "Result", "Code", -1);
                    LogState.LogStructured(Logger, 1099000210, new object[] { code });
                    // Only code 2, which gives Failed, and code 3, which gives Success, change the
                    // result. Any other code, including the -1 default for a missing key, leaves
                    // None.
                    switch (code)
                    {
                        case 2:
                            result = ActivationResult.Failed;
                            break;
                        case 3:
                            result = ActivationResult.Success;
                            break;
                    }
                }
            }

            // An exception thrown earlier in the try skips this delete, and the catch sets the
            // result to Failed.
            File.Delete(resultFile);
        }
        catch (Exception ex)
        {
            LogState.LogStructuredException(Logger, ex, 1099000220, Array.Empty<object>());
            result = ActivationResult.Failed;
        }

        LogState.LogStructured(Logger, 1099000230, new object[] { result });
        return result;
    }

    protected void OnWizardExited(Process process)
    {
    }

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int ActivationStatusDelegate(int cultureId);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void ShutdownDelegate();
}
