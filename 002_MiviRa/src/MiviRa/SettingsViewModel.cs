/*
 * Holds the administration settings for the controller and the license server in one bindable
 * object that implements the controller and the three PellaRix settings interfaces. The
 * constructor starts LoadSettings on a background task. That task reads the local settings file
 * and queries the license server, then on the UI thread applies the values through SetSettings,
 * records each in a matching "0" snapshot and sets IsDataLoaded. IsServerRestartNeeded compares
 * the current values with those snapshots. SaveSettings writes the file and pushes this same
 * object to the server as each settings interface. ClientTolerancePeriod and
 * IsInactiveUserReleaseEnabled exclude each other through their setters and the two Allowed flags.
 */
using GalaSoft.MvvmLight;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

namespace MiviRa
{
    public class SettingsViewModel : ViewModelBase, IControllerSettings, PellaRix.ILicenseServerSettings, PellaRix.ILicenseProviderSettings, PellaRix.ILicenseLegacyServerSettings
    {
        /// <summary>
        /// Backing fields for the notifying properties; each setter compares before assigning, so
        /// setting an equal value raises nothing.
        /// </summary>
        protected string _LanguageCode;
        protected bool _CanStopServiceInUse;

        protected int _PortNumber;
        protected bool _UseHttps;
        protected string _SslCertificate;

        protected TimeSpan _DongleCheckStartupDelay;
        protected TimeSpan _ClientTolerancePeriod;
        protected string _DonglePort;
        protected bool _IsInactiveUserReleaseEnabled;
        protected TimeSpan _InactiveUserThreshold;

        protected bool _IsLegacyServerEnabled;
        protected string _LicenseFilesFolderPath;

        protected bool _IsDataLoaded;
        protected string _LicenseProviderId;
        protected int _NumValidationErrors;
        protected bool _IsServerUnavailable;
        /// <summary>
        /// Both Allowed flags start true so that both controls are usable before loaded settings
        /// arrive and adjust them.
        /// </summary>
        protected bool _ClientTolerancePeriodAllowed = true;
        protected bool _IsInactiveUserReleaseAllowed = true;
        protected bool _ExtendedToleranceEanbled;

        public SettingsViewModel(MainViewModel owner)
        {
            this.Owner = owner;

            // The field already defaults to false, so this assignment raises no notification.
            IsDataLoaded = false;

            // The task is not awaited; LoadSettings catches its own exceptions and reports them
            // through IsServerUnavailable on the UI thread.
            var task = System.Threading.Tasks.Task.Factory.StartNew(LoadSettings);
        }

        /// <summary>
        /// Excludes the owner from Newtonsoft.Json serialization of this object.
        /// </summary>
        [JsonIgnore]
        public MainViewModel Owner { get; }


        public string LanguageCode
        {
            get => _LanguageCode;
            set
            {
                if (value != _LanguageCode)
                {
                    _LanguageCode = value;
                    RaisePropertyChanged();
                    // The tolerance label is built from a resource string, so its binding is told
                    // to read it again.
                    RaisePropertyChanged("LabelClientTolerancePeriod");
                }
            }
        }
        public bool CanStopServiceInUse
        {
            get => _CanStopServiceInUse;
            set
            {
                if (value != _CanStopServiceInUse)
                {
                    _CanStopServiceInUse = value;
                    RaisePropertyChanged();
                }
            }
        }
        /// <summary>
        /// Copied in by SetSettings but not included in the restart comparison, and setting them
        /// raises no notification.
        /// </summary>
        public int PortNumberLastUsed { get; set; }
        public string Passcode { get; set; }

        public int PortNumber
        {
            get => _PortNumber;
            set 
            {
                if (value != _PortNumber)
                {
                    _PortNumber = value;
                    RaisePropertyChanged();
                }
            }
        }
        /// <summary>
        /// The "0" properties hold the values captured right after loading and are read only by
        /// IsServerRestartNeeded.
        /// </summary>
        public int PortNumber0 { get; private set; }

        public virtual bool UseHttps
        {
            get => _UseHttps;
            set 
            {
                if (value != _UseHttps)
                {
                    _UseHttps = value;
                    RaisePropertyChanged();
                }
            }
        }
        public bool UseHttps0 { get; private set; }

        public virtual string SslCertificate
        {
            get => _SslCertificate;
            set 
            {
                if (value != _SslCertificate)
                {
                    _SslCertificate = value;
                    RaisePropertyChanged();
                }
            }
        }
        public string SslCertificate0 { get; private set; }
        public string ProtocolLastUsed { get; set; }

        public TimeSpan DongleCheckStartupDelay
        {
            get => _DongleCheckStartupDelay;
            set
            {
                if (value != _DongleCheckStartupDelay)
                {
                    _DongleCheckStartupDelay = value;
                    RaisePropertyChanged();
                }
            }
        }
        public TimeSpan DongleCheckStartupDelay0 { get; private set; }

        /// <summary>
        /// A non-zero period switches inactive-user release off and marks it not allowed, and zero
        /// allows it again without switching it on. For example, setting 5 minutes disables release
        /// and blocks it; setting zero afterwards unblocks it, but release stays off.
        /// </summary>
        public TimeSpan ClientTolerancePeriod
        {
            get => _ClientTolerancePeriod;
            set
            {
                if (value != _ClientTolerancePeriod)
                {
                    _ClientTolerancePeriod = value;

                    if (_ClientTolerancePeriod != TimeSpan.Zero)
                    {
                        IsInactiveUserReleaseEnabled = false;
                    }

                    IsInactiveUserReleaseAllowed = _ClientTolerancePeriod == TimeSpan.Zero;

                    RaisePropertyChanged();
                }
            }
        }
        public TimeSpan ClientTolerancePeriod0 { get; private set; }

        public bool ClientTolerancePeriodAllowed
        {
            get => _ClientTolerancePeriodAllowed;
            set 
            {
                if (value != _ClientTolerancePeriodAllowed)
                {
                    _ClientTolerancePeriodAllowed = value;
                    RaisePropertyChanged();
                }
            }
        }

        public string DonglePort
        {
            get => _DonglePort;
            set
            {
                if (value != _DonglePort)
                {
                    _DonglePort = value;
                    RaisePropertyChanged();
                }
            }
        }
        public string DonglePort0 { get; private set; }

        /// <summary>
        /// Switching on forces ClientTolerancePeriod to zero, which also sets
        /// IsInactiveUserReleaseAllowed to true, and then disallows editing the period. Switching
        /// off re-raises InactiveUserThreshold and allows the period again. The two setters cannot
        /// recurse endlessly: the period setter only switches release off, and this setter only
        /// touches the period when switching on.
        /// </summary>
        public bool IsInactiveUserReleaseEnabled
        {
            get => _IsInactiveUserReleaseEnabled;
            set
            {
                if (value != _IsInactiveUserReleaseEnabled)
                {
                    _IsInactiveUserReleaseEnabled = value;
                    RaisePropertyChanged();

                    if (_IsInactiveUserReleaseEnabled)
                    {
                        ClientTolerancePeriod = TimeSpan.Zero;
                        RaisePropertyChanged("ClientTolerancePeriod");
                    }
                    else
                    {
                        RaisePropertyChanged("InactiveUserThreshold");
                    }

                    ClientTolerancePeriodAllowed = !_IsInactiveUserReleaseEnabled;
                }
            }
        }
        public bool IsInactiveUserReleaseEnabled0 { get; private set; }

        /// <summary>
        /// Read from LicenseChecker each time; nothing here raises a change for it.
        /// </summary>
        public bool ShowInactiveUserRelease
        {
            get { return LicenseChecker.IsLicenseValid; }
        }

        public bool IsInactiveUserReleaseAllowed
        {
            get => _IsInactiveUserReleaseAllowed;
            set 
            {
                if (value != _IsInactiveUserReleaseAllowed)
                {
                    _IsInactiveUserReleaseAllowed = value;
                    RaisePropertyChanged();
                }
            }
        }

        public TimeSpan InactiveUserThreshold
        {
            get => _InactiveUserThreshold;
            set
            {
                if (value != _InactiveUserThreshold)
                {
                    _InactiveUserThreshold = value;
                    RaisePropertyChanged();
                }
            }
        }
        public TimeSpan InactiveUserThreshold0 { get; private set; }

        public bool IsLegacyServerEnabled
        {
            get => _IsLegacyServerEnabled;
            set
            {
                if (value != _IsLegacyServerEnabled)
                {
                    _IsLegacyServerEnabled = value;
                    RaisePropertyChanged();
                }
            }
        }
        public bool IsLegacyServerEnabled0 { get; private set; }

        public string LicenseFilesFolderPath
        {
            get => _LicenseFilesFolderPath;
            set
            {
                if (value != _LicenseFilesFolderPath)
                {
                    _LicenseFilesFolderPath = value;
                    RaisePropertyChanged();
                }
            }
        }
        public string LicenseFilesFolderPath0 { get; set; }


        /// <summary>
        /// Set to true only at the end of the UI-thread part of LoadSettings, after every value and
        /// snapshot is in place.
        /// </summary>
        public virtual bool IsDataLoaded
        {
            get => _IsDataLoaded;
            set
            {
                if (value != _IsDataLoaded)
                {
                    _IsDataLoaded = value;
                    RaisePropertyChanged();
                }
            }
        }

        /// <summary>
        /// Computed on each read and never raised by the setters, so a binding sees a new result
        /// only when something re-reads it. UseHttps, SslCertificate and LanguageCode are not
        /// compared. A threshold change counts only while inactive-user release is enabled. Before
        /// loading completes, every value still equals its snapshot default, so the result is
        /// false.
        /// </summary>
        public virtual bool IsServerRestartNeeded
        {
            get
            {
                if (PortNumber != PortNumber0) return true;
                if (DongleCheckStartupDelay != DongleCheckStartupDelay0) return true;
                if (ClientTolerancePeriod != ClientTolerancePeriod0) return true;
                if (DonglePort != DonglePort0) return true;
                if (IsInactiveUserReleaseEnabled != IsInactiveUserReleaseEnabled0) return true;
                if (InactiveUserThreshold != InactiveUserThreshold0 && IsInactiveUserReleaseEnabled) return true;
                if (IsLegacyServerEnabled != IsLegacyServerEnabled0) return true;
                if (LicenseFilesFolderPath != LicenseFilesFolderPath0) return true;

                return false;
            }
        }

        /// <summary>
        /// Offers only languages that have a culture folder beside the assembly.
        /// </summary>
        public IEnumerable<ValueNamePair<string>> Languages => AllLanguages.Where(p => IsCultureAvailable(p.Value));

        /// <summary>
        /// Builds a new array with localized display names on each access.
        /// </summary>
        public IEnumerable<ValueNamePair<string>> AllLanguages =>
            new[]
            {
                new ValueNamePair<string>("ar", Properties.Resources.Language_ar),
                new ValueNamePair<string>("cs", Properties.Resources.Language_cs),
                new ValueNamePair<string>("da", Properties.Resources.Language_da),
                new ValueNamePair<string>("de", Properties.Resources.Language_de),
                new ValueNamePair<string>("en", Properties.Resources.Language_en),
                new ValueNamePair<string>("es", Properties.Resources.Language_es),
                new ValueNamePair<string>("et", Properties.Resources.Language_et),
                new ValueNamePair<string>("fi", Properties.Resources.Language_fi),
                new ValueNamePair<string>("fr", Properties.Resources.Language_fr),
                new ValueNamePair<string>("he", Properties.Resources.Language_he),
                new ValueNamePair<string>("hu", Properties.Resources.Language_hu),
                new ValueNamePair<string>("it", Properties.Resources.Language_it),
                new ValueNamePair<string>("ja", Properties.Resources.Language_ja),
                new ValueNamePair<string>("ko", Properties.Resources.Language_ko),
                new ValueNamePair<string>("lv", Properties.Resources.Language_lv),
                new ValueNamePair<string>("nb", Properties.Resources.Language_nb),
                new ValueNamePair<string>("nl", Properties.Resources.Language_nl),
                new ValueNamePair<string>("pl", Properties.Resources.Language_pl),
                new ValueNamePair<string>("pt", Properties.Resources.Language_pt),
                new ValueNamePair<string>("ro", Properties.Resources.Language_ro),
                new ValueNamePair<string>("ru", Properties.Resources.Language_ru),
                new ValueNamePair<string>("sv", Properties.Resources.Language_sv),
                new ValueNamePair<string>("tr", Properties.Resources.Language_tr),
                new ValueNamePair<string>("zh-CHS", Properties.Resources.Language_zhCHS),   // Chinese simplified
				new ValueNamePair<string>("zh-CHT", Properties.Resources.Language_zhCHT)    // Chinese traditional
			};

        public bool IsCultureAvailable(string nameCulture)
        {
            // For example, "de" is available when a subfolder named de exists in the directory of
            // this assembly.
            return Directory.Exists(Path.Combine(TypeExtensions.GetAssemblyDirectory(typeof(SettingsViewModel)), nameCulture));
        }

        public virtual int NumValidationErrors
        {
            get => _NumValidationErrors;
            set
            {
                if (value != _NumValidationErrors)
                {
                    _NumValidationErrors = value;
                    RaisePropertyChanged();
                }
            }
        }

        public virtual bool IsServerUnavailable
        {
            get => _IsServerUnavailable;
            set
            {
                if (value != _IsServerUnavailable)
                {
                    _IsServerUnavailable = value;
                    RaisePropertyChanged();
                }
            }
        }

        public virtual bool ExtendedToleranceEanbled
        {
            get => _ExtendedToleranceEanbled;
            set
            {
                if (value != _ExtendedToleranceEanbled)
                {
                    _ExtendedToleranceEanbled = value;
                    RaisePropertyChanged();
                    RaisePropertyChanged("LabelClientTolerancePeriod");
                }
            }
        }

        /// <summary>
        /// Fills the resource format with the total minutes of the maximum tolerance period, using
        /// the extended maximum when ExtendedToleranceEanbled is set.
        /// </summary>
        public string LabelClientTolerancePeriod
        {
            get => string.Format(Properties.Resources.Administration_ServicesViewModel_LabelClientTolerancePeriod, ExtendedToleranceEanbled
                    ? CalviVia.LicenseProviderSettings.MaxClientTolerancePeriodExt.TotalMinutes
                    : CalviVia.LicenseProviderSettings.MaxClientTolerancePeriod.TotalMinutes);
        }

        /// <summary>
        /// Runs on a worker thread: file and server reads happen here, and every property
        /// assignment is posted to the UI dispatcher so change notifications are raised there.
        /// Returns true once the UI work is queued, before it has run.
        /// </summary>
        public bool LoadSettings()
        {
            try
            {
                var controllerSettings = new SettingsStore(Owner.Configuration).LoadSettings(Owner.Configuration.SettingsFilePath);

                var clientConnectionCache = new LicenseServerClient(Owner.ClientConnectionCache);
                // First() throws InvalidOperationException on an empty list, which the catch below
                // reports as server unavailable.
                var licenseProviders = clientConnectionCache.GetFeatureList(false, false, false);
                // Assumption -- There is only one license provider plug-in
                _LicenseProviderId = licenseProviders.First().Title;

                var serverSettings = clientConnectionCache.GetDefaultServerSettings();
                var providerSettings = clientConnectionCache.GetProviderSettingsByName(_LicenseProviderId);
                var legacySettings = clientConnectionCache.GetLegacyProviderSettings();
                // The result of IsLicenseValid decides whether the label uses the extended
                // maximum.
                var extendedToleranceEanbled = clientConnectionCache.IsLicenseValid();

                // Use the BeginInvoke method to ensure the UI thread is used.
                Application.Current.Dispatcher.BeginInvoke(
                    (Action)(() =>
                    {
                        // SetSettings runs before the snapshots are taken, so values adjusted by
                        // the coupled setters are recorded as the baseline. For instance, a period
                        // forced to zero because release is enabled does not later count as a
                        // change.
                        SetSettings(controllerSettings, serverSettings, providerSettings, legacySettings);

                        // Also set the reference settings (for detecting changes)
                        PortNumber0 = PortNumber;
                        UseHttps0 = UseHttps;
                        SslCertificate0 = SslCertificate;
                        DongleCheckStartupDelay0 = DongleCheckStartupDelay;
                        ClientTolerancePeriod0 = ClientTolerancePeriod;
                        DonglePort0 = DonglePort;
                        IsInactiveUserReleaseEnabled0 = IsInactiveUserReleaseEnabled;
                        InactiveUserThreshold0 = InactiveUserThreshold;
                        IsLegacyServerEnabled0 = IsLegacyServerEnabled;
                        LicenseFilesFolderPath0 = LicenseFilesFolderPath;

                        // Set after the snapshots and before IsDataLoaded, so the UI sees the
                        // final label once data is flagged as loaded.
                        ExtendedToleranceEanbled = extendedToleranceEanbled;
                        IsDataLoaded = true;
                    }));

                return true;
            }
            catch (Exception)
            {
                // Failed to load the settings - server likely offline
                // Run this on the UI thread
                Application.Current.Dispatcher.BeginInvoke(
                    (Action)(() =>
                    {
                        // The flag is set on the UI thread, and false is returned without waiting
                        // for it.
                        IsServerUnavailable = true;
                    }));

                return false;
            }
        }

        /// <summary>
        /// Assignment order matters: ClientTolerancePeriod is set before
        /// IsInactiveUserReleaseEnabled, so if the provider has release enabled, the period just
        /// loaded is reset to zero.
        /// </summary>
        public void SetSettings(IControllerSettings controllerSettings,
            PellaRix.ILicenseServerSettings serverSettings,
            PellaRix.ILicenseProviderSettings providerSettings,
            PellaRix.ILicenseLegacyServerSettings legacySettings
        )
        {
            LanguageCode = controllerSettings.LanguageCode;
            CanStopServiceInUse = controllerSettings.CanStopServiceInUse;

            PortNumber = serverSettings.PortNumber;
            UseHttps = serverSettings.UseHttps;
            SslCertificate = serverSettings.SslCertificate;

            PortNumberLastUsed = controllerSettings.PortNumberLastUsed;
            ProtocolLastUsed = controllerSettings.ProtocolLastUsed;
            Passcode = controllerSettings.Passcode;

            DongleCheckStartupDelay = providerSettings.DongleCheckStartupDelay;
            ClientTolerancePeriod = providerSettings.ClientTolerancePeriod;
            DonglePort = providerSettings.DonglePort;
            IsInactiveUserReleaseEnabled = providerSettings.IsInactiveUserReleaseEnabled;
            InactiveUserThreshold = providerSettings.InactiveUserThreshold;

            IsLegacyServerEnabled = legacySettings.IsLegacyServerEnabled;
            LicenseFilesFolderPath = legacySettings.LicenseFilesFolderPath;
        }

        /// <summary>
        /// Writes the local file first, then sends this object to the server as server, provider
        /// and legacy settings. If any step throws, the steps already done stay in effect,
        /// IsServerUnavailable is posted to the UI thread and the exception is rethrown. The
        /// snapshots are not refreshed here.
        /// </summary>
        public void SaveSettings()
        {
            try
            {
                var controllerConfiguration = new SettingsStore(Owner.Configuration);
                controllerConfiguration.SaveSettings(Owner.Configuration.SettingsFilePath, this);

                var clientConnectionCache = new LicenseServerClient(Owner.ClientConnectionCache);
                clientConnectionCache.SetLicenseServerSettings(this);
                // Uses the provider id that LoadSettings took from the first entry of the server's
                // list.
                clientConnectionCache.SetProviderSettings(_LicenseProviderId, this);
                clientConnectionCache.SetLegacyServerSettings(this);
            }
            catch (Exception)
            {
                // Failed to save the settings - report it on the UI thread
                Application.Current.Dispatcher.BeginInvoke(
                    (Action)(() =>
                    {
                        IsServerUnavailable = true;
                    }));
                throw;
            }
        }

        public void Validate()
        {
        }
    }
}
