/*
 * Application startup allows only one running instance, using a named mutex. A second launch finds
 * the mutex already in place, brings every other process with the same name to the front, and
 * shuts down without setting a culture. The first instance reads its language code through
 * SettingsServerConfig, which reads the JSON config and then the INI settings file, and applies
 * that culture to the current thread and to the shared localization strings.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;

namespace MiviRa
{
    public partial class App : Application
    {
        private const string MutexName = "{F0D8D72F-246C-4F6D-B437-01108BDC0EAF}";

        private Mutex _instanceMutex;

        static App()
        {
            // Runs the static constructor of JsonModelRegistrations once, before any App instance
            // starts, instead of waiting for the type's first use.
            RuntimeHelpers.RunClassConstructor(typeof(JsonModelRegistrations).TypeHandle);
            new LogFormatter();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // createdNew is false when a mutex with this name already exists. The mutex is kept in
            // a field so that it stays alive with the application.
            _instanceMutex = new Mutex(true, MutexName, out bool createdNew);
            if (!createdNew)
            {
                CloseOtherInstances();
                Application.Current.Shutdown();
                return;
            }

            ApplyCulture();
        }

        protected void CloseOtherInstances()
        {
            Process current = Process.GetCurrentProcess();
            Process[] processes = Process.GetProcessesByName(current.ProcessName);

            foreach (Process process in processes)
            {
                // Skips the current process so that only the other instances are restored.
                if (process.Id == current.Id)
                    continue;

                NativeMethods.SetForegroundWindow(process.MainWindowHandle);
                NativeMethods.ShowWindow(process.MainWindowHandle, NativeMethods.ShowWindowCommand.Restore);
            }
        }

        protected void ApplyCulture()
        {
            ServerConfig config = ServerConfig.LoadOrDefault(ServerConfig.DefaultConfigPath);
            SettingsServerConfig settings = new SettingsServerConfig(config, new SettingsStore(config));

            CultureInfo culture;
            try
            {
                // A null or unknown language code throws here, and the catch falls back to the
                // invariant culture.
                culture = new CultureInfo(settings.LanguageCode);
            }
            catch (Exception)
            {
                culture = CultureInfo.InvariantCulture;
            }

            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;

            LocalizationStrings.Instance.NameCulture = culture.Name;
        }
    }
}
