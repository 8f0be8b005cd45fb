/*
 * Monitors and controls a Windows license service and shows live license usage that it gets from
 * the license server. The constructor sets up logging and configuration, resolves the service
 * manager, starts a 200 ms dispatcher timer that polls the service state, and starts a background
 * thread. Every two seconds that thread fetches license rules and pushes them onto the UI thread
 * through the captured dispatcher. Display texts are kept as Func<string> delegates, so each read
 * rebuilds the text, for example in the current language. Commands start, stop and reset the
 * service, open dialogs and change single license usages. StopProcessing ends the report thread,
 * and Dispose stops later product-configuration updates.
 */
using System;
using System.Windows.Threading;
using System.Threading;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using System.Windows;
using System.ServiceProcess;
using System.Globalization;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using JaldeVik;
using Microsoft.Extensions.Logging;
using PellaRix;
using MiviRa.Properties;

namespace MiviRa
{
    /// <summary>
    /// All bindable state is written on the UI thread: the dispatcher timer ticks there, and the
    /// report thread applies its results only through a synchronous Dispatcher.Invoke.
    /// </summary>
    public class MainViewModel: ViewModelBase, IDisposable
    {
        /// <summary>
        /// SetServiceTimer reads this only once, so changing it after construction does not affect
        /// a timer that is already running.
        /// </summary>
        public static TimeSpan StateTimerInterval = TimeSpan.FromMilliseconds(200);
        /// <summary>
        /// UpdateServiceStatus clears a non-empty service error text once this much time has passed
        /// since FuncServiceErrorMessage was last assigned.
        /// </summary>
        public static TimeSpan ErrorMessageInterval = TimeSpan.FromSeconds(10);
        /// <summary>
        /// This is the pause between report iterations and also the longest time the report loop
        /// takes to notice _EvStopReport, because Wait returns early when the event is set.
        /// </summary>
        public static TimeSpan ReportInterval = TimeSpan.FromMilliseconds(2000);
        /// <summary>
        /// This is the pause before the first enable request in ForceServerStartImmediately, and
        /// the next field is how long that method keeps retrying after the pause.
        /// </summary>
        public static TimeSpan TriggerImmediateStartDelay = TimeSpan.FromSeconds(2);
        public static TimeSpan TriggerImmediateStartTimeout = TimeSpan.FromSeconds(30);

        /// <summary>
        /// The order matters. The logger exists before the first log call, Configuration exists
        /// before the objects that take it, _ServiceController is set before the timer can tick,
        /// and _DispatcherMain is captured before the report thread starts, because that thread
        /// calls it at once. Construct this on the UI thread so the DispatcherTimer ticks on that
        /// dispatcher.
        /// </summary>
        public MainViewModel()
        {
            // The event starts unset, so the report loop keeps running until StopProcessing sets
            // it.
            _EvStopReport = new ManualResetEventSlim();
            _IsWindowEnabled = true;

            // This is created before the report thread starts, because ReportLicenseClients
            // changes this collection.
            LicenseClientGroups = new ObservableCollection<LicenseClientGroupViewModel>();

            // Log entries go to a file through the file provider, and the logger category is
            // LicenseServerLogCategory.
            var loggerFactory = new LoggerFactory();
            var fileLoggerProvider = new FileLoggerProvider(
                new LoggerSettings { FilePath = @"OBTETRA\WebLicenseController\Logs\log.txt" },
                new LogFormatter());
            loggerFactory.AddProvider(fileLoggerProvider);
            Logger = loggerFactory.CreateLogger<LicenseServerLogCategory>();

            LogState.LogStructured(Logger, 1099000000);

            var serverConfig = ServerConfig.LoadOrDefault(ServerConfig.DefaultConfigPath);
            // The server configuration gets its own SettingsStore, separate from the one used for
            // the client settings below.
            Configuration = new SettingsServerConfig(serverConfig, new SettingsStore(serverConfig));
            ProductConfigViewModel = new NspProductConfigurationViewModel(this);

            // Every LicenseServerClient that this class creates, in commands, in the report loop
            // and in the retry task, is built from this one settings object.
            ClientConnectionCache = new LicenseClientSettings(Configuration, new SettingsStore(Configuration));

            // The manager comes from the SimpleIoc default container, so it has to be registered
            // before this constructor runs.
            _ServiceController = SimpleIoc.Default.GetInstance<ILicenseServiceManager>(); // Will trigger the ServiceControler creation

            _LicenseWarningHandler = new LicenseWarningNotifier(Logger);

            SetServiceTimer();

            // ReportThreadProc marshals every result through this dispatcher, so it must be
            // assigned before _ThreadReport.Start.
            _DispatcherMain = System.Windows.Application.Current.Dispatcher;
            _ThreadReport = new Thread(ReportThreadProc);
            _ThreadReport.Start();

            // The window title is taken from the product name in the file version info of this
            // assembly.
            var version = System.Diagnostics.FileVersionInfo.GetVersionInfo(TypeExtensions.GetAssemblyFilePath(typeof(MainViewModel)));
            Title = version.ProductName;

            // MainTitle is built from resource strings, so a culture change re-raises it and
            // bindings read the translated text again.
            LocalizationStrings.Instance.PropertyChanged += (sender, ea) =>
            {
                RaisePropertyChanged(nameof(MainTitle));
            };

        }

        public SettingsServerConfig Configuration { get; private set; }

        public NspProductConfigurationViewModel ProductConfigViewModel { get; private set; }

        public LicenseClientSettings ClientConnectionCache{ get; }

        public Microsoft.Extensions.Logging.ILogger Logger { get; private set; }

        public virtual string MainTitle
        {
            // For example, with a demo license present, the result is the window title, then a
            // space, then the demo suffix; otherwise it is the window title alone.
            get { return Resources.WindowTitle + (AnyDemoLicenses ? " " + Resources.WindowTitleNSP : ""); }
        }

        public string Title
        {
            get { return _Title; }
            // Like the other setters here, this raises PropertyChanged only when the value really
            // changes.
            set { if (value != _Title) { _Title = value; RaisePropertyChanged(nameof(Title)); } }
        }
        private string _Title;

        public virtual bool IsWindowEnabled
        {
            get { return _IsWindowEnabled; }
            set { if (value != _IsWindowEnabled) { _IsWindowEnabled = value; RaisePropertyChanged(nameof(IsWindowEnabled)); } }
        }
        protected bool _IsWindowEnabled;

        /// <summary>
        /// These three flags are written only in UpdateServiceStatus, when the service status
        /// changes; a pending state such as StartPending leaves IsStopped and IsRunning false, so
        /// IsTransient is true.
        /// </summary>
        public bool IsStopped { get; private set; }
        public bool IsRunning { get; private set; }
        public bool IsTransient { get; private set; }

        /// <summary>
        /// This combines the polled service state with AnyValidLicenses from the report thread, so
        /// both sources raise it.
        /// </summary>
        public bool IsRunningValid { get { return IsRunning && AnyValidLicenses; } }
        public bool IsRunningInvalid { get { return IsRunning && !AnyValidLicenses; } }

        public string ServiceStatusDescription
        {
            // Because the text is produced by a delegate, each read re-evaluates it; raising
            // PropertyChanged after a language change is enough to get the translated text.
            get { return FuncServiceStatusDescription?.Invoke() ?? ""; }
        }
        public Func<string> FuncServiceStatusDescription
        {
            get { return _FuncServiceStatusDescription; }
            // The setter runs both the old and the new delegate and raises a change only when
            // their texts differ, so swapping in a delegate that returns the same text notifies
            // nobody.
            set
            {
                var oldText = _FuncServiceStatusDescription?.Invoke();
                _FuncServiceStatusDescription = value;
                if (_FuncServiceStatusDescription?.Invoke() != oldText)
                {
                    RaisePropertyChanged(nameof(ServiceStatusDescription));
                }
            }
        }
        private Func<string> _FuncServiceStatusDescription;

        public string ServiceErrorMessage
        {
            get { return FuncServiceErrorMessage?.Invoke() ?? ""; }
        }
        public Func<string> FuncServiceErrorMessage
        {
            get { return _FuncServiceErrorMessage; }
            // Unlike the other delegate setters, this one always stamps _TimeErrorMessage, even
            // when the text is unchanged, so every assignment restarts the clearing window.
            set
            {
                var oldText = _FuncServiceErrorMessage?.Invoke();
                _FuncServiceErrorMessage = value;
                if (_FuncServiceErrorMessage?.Invoke() != oldText)
                {
                    RaisePropertyChanged(nameof(ServiceErrorMessage));
                }
                _TimeErrorMessage = DateTime.UtcNow;
            }
        }
        private Func<string> _FuncServiceErrorMessage;
        /// <summary>
        /// This holds the UTC time of the last FuncServiceErrorMessage assignment and is compared
        /// with ErrorMessageInterval on each timer tick.
        /// </summary>
        private DateTime _TimeErrorMessage;

        public string LicenseStatusErrorMessage
        {
            get { return _LicenseStatusErrorMessage?.Invoke() ?? ""; }
        }
        public Func<string> FuncLicenseStatusErrorMessage
        {
            get { return _LicenseStatusErrorMessage; }
            set
            {
                var oldText = _LicenseStatusErrorMessage?.Invoke();
                _LicenseStatusErrorMessage = value;
                if (_LicenseStatusErrorMessage?.Invoke() != oldText)
                {
                    RaisePropertyChanged(nameof(LicenseStatusErrorMessage));
                }
            }
        }
        protected Func<string> _LicenseStatusErrorMessage;

        /// <summary>
        /// ReportLicenseClients merges into this collection in place and keeps it sorted by group
        /// key with a case-insensitive comparison.
        /// </summary>
        public ObservableCollection<LicenseClientGroupViewModel> LicenseClientGroups { get; }

        public virtual bool NumLicensesShowUsers
        {
            get { return _NumLicensesShowUsers; }
            // NumStatusBarRows is derived from this flag and from NumLicensesShowPrinters, so both
            // setters raise it.
            set { if (value != _NumLicensesShowUsers) { _NumLicensesShowUsers = value; RaisePropertyChanged(nameof(NumLicensesShowUsers)); RaisePropertyChanged(nameof(NumStatusBarRows)); } }
        }
        protected bool _NumLicensesShowUsers;

        public virtual bool NumLicensesShowUsersMax
        {
            get { return _NumLicensesShowUsersMax; }
            set { if (value != _NumLicensesShowUsersMax) { _NumLicensesShowUsersMax = value; RaisePropertyChanged(nameof(NumLicensesShowUsersMax)); } }
        }
        protected bool _NumLicensesShowUsersMax;

        public virtual bool NumLicensesShowPrinters
        {
            get { return _NumLicensesShowPrinters; }
            set { if (value != _NumLicensesShowPrinters) { _NumLicensesShowPrinters = value; RaisePropertyChanged(nameof(NumLicensesShowPrinters)); RaisePropertyChanged(nameof(NumStatusBarRows)); } }
        }
        protected bool _NumLicensesShowPrinters;

        public virtual int NumLicensesInUseUsers
        {
            get { return _NumLicensesInUseUsers; }
            // The depletion level is computed from the in-use and total counts, so both count
            // setters raise it.
            set { if (value != _NumLicensesInUseUsers) { _NumLicensesInUseUsers = value; RaisePropertyChanged(nameof(NumLicensesInUseUsers)); RaisePropertyChanged(nameof(LevelDepletionUsers)); } }
        }
        protected int _NumLicensesInUseUsers;

        public virtual bool ShowBuyUsersLicense
        {
            get { return _ShowBuyUsersLicense; }
            set { if (value != _ShowBuyUsersLicense) { _ShowBuyUsersLicense = value; RaisePropertyChanged(nameof(ShowBuyUsersLicense)); } }
        }
        protected bool _ShowBuyUsersLicense;

        public virtual int NumLicensesInUsePrinters
        {
            get { return _NumLicensesInUsePrinters; }
            set { if (value != _NumLicensesInUsePrinters) { _NumLicensesInUsePrinters = value; RaisePropertyChanged(nameof(NumLicensesInUsePrinters)); RaisePropertyChanged(nameof(LevelDepletionPrinters)); } }
        }
        protected int _NumLicensesInUsePrinters;

        public virtual int NumLicensesTotalUsers
        {
            get { return _NumLicensesTotalUsers; }
            set { if (value != _NumLicensesTotalUsers) { _NumLicensesTotalUsers = value; RaisePropertyChanged(nameof(NumLicensesTotalUsers)); RaisePropertyChanged(nameof(LevelDepletionUsers)); } }
        }
        protected int _NumLicensesTotalUsers;

        public virtual int NumLicensesTotalPrinters
        {
            get { return _NumLicensesTotalPrinters; }
            set { if (value != _NumLicensesTotalPrinters) { _NumLicensesTotalPrinters = value; RaisePropertyChanged(nameof(NumLicensesTotalPrinters)); RaisePropertyChanged(nameof(LevelDepletionPrinters)); } }
        }
        protected int _NumLicensesTotalPrinters;

        public virtual bool ShowBuyPrintersLicense
        {
            get { return _ShowBuyPrintersLicense; }
            set { if (value != _ShowBuyPrintersLicense) { _ShowBuyPrintersLicense = value; RaisePropertyChanged(nameof(ShowBuyPrintersLicense)); } }
        }
        protected bool _ShowBuyPrintersLicense;

        /// <summary>
        /// Counts the visible license rows and shows at least one row: both flags false gives 1,
        /// users only gives 1, and both true gives 2.
        /// </summary>
        public int NumStatusBarRows { get { return Math.Max((NumLicensesShowUsers ? 1 : 0) + (NumLicensesShowPrinters? 1 : 0), 1); } }
        /// <summary>
        /// LicenseStatusChecker maps the in-use count against the total to an ActivationState for
        /// the depletion display.
        /// </summary>
        public virtual ActivationState LevelDepletionUsers { get { return LicenseStatusChecker.GetLicenseCountLevel(NumLicensesInUseUsers, NumLicensesTotalUsers); } }
        public virtual ActivationState LevelDepletionPrinters { get { return LicenseStatusChecker.GetLicenseCountLevel(NumLicensesInUsePrinters, NumLicensesTotalPrinters); } }

        public virtual bool ShowGracePeriodInfo
        {
            get { return _ShowGracePeriodInfo; }
            set { if (value != _ShowGracePeriodInfo) { _ShowGracePeriodInfo = value; RaisePropertyChanged(nameof(ShowGracePeriodInfo)); } }
        }
        protected bool _ShowGracePeriodInfo;

        public string LicenseInformationMessage
        {
            get { return _FuncLicenseInformationMessage?.Invoke() ?? ""; }
        }
        public virtual Func<string> FuncLicenseInformationMessage
        {
            get { return _FuncLicenseInformationMessage; }
            set
            {
                var oldText = _FuncLicenseInformationMessage?.Invoke();
                _FuncLicenseInformationMessage = value;
                if (_FuncLicenseInformationMessage?.Invoke() != oldText)
                {
                    RaisePropertyChanged(nameof(LicenseInformationMessage));
                }
            }
        }
        protected Func<string> _FuncLicenseInformationMessage;

        /// <summary>
        /// ReportLicenseWarning sets this together with FuncLicenseInformationMessage, and
        /// ResetLicenseWarning puts it back to Informational.
        /// </summary>
        public virtual ActivationState LicenseInformationLevel
        {
            get { return _LicenseInformationLevel; }
            set { if (value != _LicenseInformationLevel) { _LicenseInformationLevel = value; RaisePropertyChanged(nameof(LicenseInformationLevel)); } }
        }
        protected ActivationState _LicenseInformationLevel;

        public string GracePeriodInfo
        {
            get { return _FuncGracePeriodInfo?.Invoke() ?? ""; }
        }
        public virtual Func<string> FuncGracePeriodInfo
        {
            get { return _FuncGracePeriodInfo; }
            set
            {
                var oldText = _FuncGracePeriodInfo?.Invoke();
                _FuncGracePeriodInfo = value;
                if (_FuncGracePeriodInfo?.Invoke() != oldText)
                {
                    RaisePropertyChanged(nameof(GracePeriodInfo));
                }
            }
        }
        protected Func<string> _FuncGracePeriodInfo; 

        public virtual bool AnyDemoLicenses
        {
            get { return _AnyDemoLicenses; }
            // MainTitle adds a suffix when this is true, so a change here also raises MainTitle.
            set { if (value != _AnyDemoLicenses) { _AnyDemoLicenses = value; RaisePropertyChanged(nameof(AnyDemoLicenses)); RaisePropertyChanged(nameof(MainTitle)); } }
        }
        private bool _AnyDemoLicenses;

        RelayCommand _StartServiceCommand;
        public RelayCommand StartServiceCommand
        {
            // The command is created once, on first access, and cached in the backing field.
            get { return _StartServiceCommand ?? (_StartServiceCommand = new RelayCommand(() => 
            {
                LogState.LogStructured(Logger, 1099000030);
                // After the start request, the flag is cleared so the license error dialog may
                // appear again. The server enable request then runs on a pool thread, so its
                // sleeps and retries do not block the UI.
                _ServiceController.TryStart();
                _LicenseErrorMessageboxShown = false;
                System.Threading.Tasks.Task.Factory.StartNew(() => ForceServerStartImmediately());
                // Assigning the error delegate also stamps _TimeErrorMessage, so this text is
                // cleared about ten seconds later.
                FuncServiceErrorMessage = () => { return _ServiceController.SessionId; }; 
            }));}
        }
        /// <summary>
        /// The commands are built without CanExecute; these Can* properties are bound on their own
        /// and are re-raised by UpdateServiceStatus when the service status changes.
        /// </summary>
        public bool CanStartService
        {
            get 
            { 
                return _ServiceController.IsSessionValid && _ServiceController.ServiceStatus == ServiceControllerStatus.Stopped; 
            }
        }

        RelayCommand _StopServiceCommand;
        public RelayCommand StopServiceCommand
        {
            get 
            { 
                return _StopServiceCommand ?? (_StopServiceCommand = new RelayCommand(() => 
                {
                    LogState.LogStructured(Logger, 1099000040);

                    // senseless stays true, and the service is stopped, unless user clients exist
                    // and the user either declines the question or stopping in use is not allowed.
                    bool senseless = true;

                    if (AnyUserClients)
                    {
                        // With user clients present, the configuration decides: if stopping in use
                        // is allowed, a Yes/No question appears with Yes as the default; otherwise
                        // only an information box appears and the stop is abandoned.
                        if (Configuration.CanStopServiceInUse)
                        {
                            // processes w/ licenses - ask to confirm
                            if (MessageBox.Show(Resources.StopSerivceWarning, this.Title, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes) != MessageBoxResult.Yes)
                            {
                                senseless = false; // just return without stop service
                            }
                        }
                        else
                        {
                            // processes w/ licenses, show message and return
                            MessageBox.Show(Resources.CanStopServiceInUse, this.Title, MessageBoxButton.OK, MessageBoxImage.Information);
                            senseless = false;
                        }
                    }

                    if(senseless)
                    {
                        // After the stop request, the client list and the warnings are cleared at
                        // once instead of waiting for the next report to find the server
                        // unreachable.
                        _ServiceController.TryStop();
                        FuncServiceErrorMessage = () => { return _ServiceController.SessionId; };
                        ResetLicenseClients();
                        ResetLicenseWarning();
                        ResetGracePeriodWarning();
                    }
                })); 
            }
        }
        public bool CanStopService
        {
            get { return _ServiceController.IsSessionValid && _ServiceController.ServiceStatus == ServiceControllerStatus.Running; }
        }

        RelayCommand _ResetServiceCommand;
        public RelayCommand ResetServiceCommand
        {
            get 
            { 
                return _ResetServiceCommand ?? (_ResetServiceCommand = new RelayCommand(() => 
                {
                    LogState.LogStructured(Logger, 1099000050);

                    // Reset goes through the server client: it logs out first, then asks for a
                    // server restart. A failure is only logged, and the user sees no message box.
                    try
                    {
                        var requester = new LicenseServerClient(this.ClientConnectionCache);
                        requester.Logout();
                        requester.RestartServer();

                        LogState.LogStructured(Logger, 1099000060);
                    }
                    catch(Exception ex)
                    {
                        LogState.LogStructuredException(Logger, ex, 1099000070);
                    }
                })); 
            }
        }
        public bool CanResetService
        {
            get 
            { 
                // Reset is also offered on a first run, whatever the service state is.
                return (_ServiceController.IsSessionValid && _ServiceController.ServiceStatus == ServiceControllerStatus.Running) ||
                    Configuration.IsFirstRun;
            }
        }

        RelayCommand _ShowSettingsCommand;
        public RelayCommand ShowSettingsCommand
        {
            get 
            { 
                return _ShowSettingsCommand ?? (_ShowSettingsCommand = new RelayCommand(() => 
                {
                    LogState.LogStructured(Logger, 1099000080);

                    // The dialog is owned by the main window, and its language is read before
                    // showing so a change can be detected afterwards.
                    var dlg = new SettingsDialog { Owner = Application.Current.MainWindow };

                    var oldLanguage = dlg.ViewModel.LanguageCode;
                    var confirmed = dlg.ShowDialog() == true;
                    // Of the dialog's values, this code copies back only CanStopServiceInUse,
                    // casting to IServerSettings for the setter.
                    if (confirmed)
                    {
                        ((IServerSettings)Configuration.Settings).CanStopServiceInUse = dlg.ViewModel.CanStopServiceInUse;
                    }
                    // The retranslation below runs only when the dialog was confirmed and the
                    // language code actually differs from the one read before showing.
                    if (confirmed && dlg.ViewModel.LanguageCode != oldLanguage) 
                    {
                        // Changes in the UI must happen in the main thread
                        LocalizationStrings.Instance.NameCulture = dlg.ViewModel.LanguageCode;
                        // The product configuration view model keeps its own language value, so it
                        // is updated next to the global culture.
                        ProductConfigViewModel.Language = dlg.ViewModel.LanguageCode;

                        RaisePropertyChanged(nameof(ServiceStatusDescription)); // contains "starting..." during start, translation does not happen dynamically with the LocalizationStrings.Instance.PropertyChanged() 
                        RaisePropertyChanged(nameof(ServiceErrorMessage));
                        RaisePropertyChanged(nameof(LicenseStatusErrorMessage));
                        RaisePropertyChanged(nameof(LicenseInformationMessage));// contains message with days left before license expiration
                        RaisePropertyChanged(nameof(GracePeriodInfo));// contains grace period info 
                        RaisePropertyChanged(nameof(ProductConfigViewModel));
                    }
                })); 
            }
        }
        public bool CanShowSettings
        {
            // && binds tighter than ||, so this reads as (Running and IsOnline) or IsFirstRun.
            get { return _ServiceController.ServiceStatus == ServiceControllerStatus.Running && IsOnline || Configuration.IsFirstRun; }
        }

        public bool AnyValidLicenses
        {
            get { return _AnyValidLicenses; }
            // IsRunningValid and IsRunningInvalid depend on this flag, so both are raised with it.
            set { if (value != _AnyValidLicenses) { _AnyValidLicenses = value; RaisePropertyChanged(nameof(AnyValidLicenses)); RaisePropertyChanged(nameof(IsRunningValid)); RaisePropertyChanged(nameof(IsRunningInvalid)); } }
        }
        public virtual bool AnyUserClients
        {
            get { return _AnyUserClients; }
            set { if (value != _AnyUserClients) { _AnyUserClients = value; RaisePropertyChanged(nameof(AnyUserClients)); RaisePropertyChanged(nameof(CanStopService)); } }
        }
        protected bool _AnyValidLicenses;
        protected bool _AnyUserClients;
 
        RelayCommand _ShowAboutCommand;
        public RelayCommand ShowAboutCommand
        {
            get
            {
                return _ShowAboutCommand ?? (_ShowAboutCommand = new RelayCommand(() =>
                {
                    LogState.LogStructured(Logger, 1099000090);

                    var dlg = new AboutDialog { Owner = Application.Current.MainWindow };
                    dlg.ShowDialog();
                }));
            }
        }
        public bool CanShowAbout
        {
            get { return true; }
        }

        public virtual bool IsOnline
        {
            get { return _IsOnline; }
            // CanShowSettings reads IsOnline, so it is raised here along with CanShowAbout.
            set { if (value != _IsOnline) { _IsOnline = value; RaisePropertyChanged(nameof(IsOnline)); RaisePropertyChanged(nameof(CanShowSettings)); RaisePropertyChanged(nameof(CanShowAbout)); } }
        }
        protected bool _IsOnline;

        /// <summary>
        /// Setting the event makes the report loop's Wait return true, which ends the do-while
        /// loop. The Join is bounded to three seconds: if this runs on the UI thread while the
        /// report thread waits inside Dispatcher.Invoke, that Invoke cannot finish until the Join
        /// returns. The status timer is not stopped here.
        /// </summary>
        public void StopProcessing()
        {
            LogState.LogStructured(Logger, 1099000100);

            try
            {
                _EvStopReport.Set();
                _ThreadReport.Join(TimeSpan.FromSeconds(3));
            }
            catch(Exception) // not expected
            {
            }

            LogState.LogStructured(Logger, 1099000110);
        }

        ILicenseServiceManager _ServiceController;
        /// <summary>
        /// A DispatcherTimer ticks on the dispatcher of the thread that creates it, which is why
        /// the constructor must run on the UI thread.
        /// </summary>
        protected void SetServiceTimer()
        {
            _TimerService = new DispatcherTimer();
            _TimerService.Interval = StateTimerInterval;
            _TimerService.Tick += (sender, ea) => { UpdateServiceStatus(); };
            _TimerService.Start();
        }

        DispatcherTimer _TimerService;
        Thread _ThreadReport;
        ManualResetEventSlim _EvStopReport;

        Dispatcher _DispatcherMain;
        bool _IsDisposed;

        /// <summary>
        /// This stays null until the first tick, so the first UpdateServiceStatus always publishes
        /// the full state.
        /// </summary>
        ServiceControllerStatus?  _StatusOld;
        /// <summary>
        /// This keeps the license error message box to a single display; StartServiceCommand clears
        /// it.
        /// </summary>
        bool _LicenseErrorMessageboxShown;
        /// <summary>
        /// The upgrade wizard in ShowActivationDialog runs at most once per instance of this class.
        /// </summary>
        bool _ActivationWizardShown;

        readonly LicenseWarningNotifier _LicenseWarningHandler;

        /// <summary>
        /// On each tick the manager's view of the service is refreshed. Only a status change,
        /// compared against _StatusOld, republishes the flags and command availability. For
        /// example, Stopped to StartPending gives IsStopped false, IsRunning false and IsTransient
        /// true.
        /// </summary>
        protected void UpdateServiceStatus()
        {
            _ServiceController.RefreshViewStatus();

            if (!_StatusOld.HasValue || _ServiceController.ServiceStatus != _StatusOld.Value)
            {
                LogState.LogStructured(Logger, 1099000120, _ServiceController.ServiceStatus, _StatusOld);

                // The description delegate is assigned the manager's GetSessionKey method group;
                // the setter raises a change only if its text differs from the previous one.
                FuncServiceStatusDescription = _ServiceController.GetSessionKey;

                IsStopped = _ServiceController.ServiceStatus == ServiceControllerStatus.Stopped;
                IsRunning = _ServiceController.ServiceStatus == ServiceControllerStatus.Running;
                IsTransient = !IsStopped && !IsRunning;

                RaisePropertyChanged(nameof(CanStartService));
                RaisePropertyChanged(nameof(CanStopService));
                RaisePropertyChanged(nameof(CanResetService));
                RaisePropertyChanged(nameof(CanShowSettings));
                RaisePropertyChanged(nameof(CanShowAbout));

                RaisePropertyChanged(nameof(IsStopped));
                RaisePropertyChanged(nameof(IsRunning));
                RaisePropertyChanged(nameof(IsTransient));
                RaisePropertyChanged(nameof(IsRunningValid));
                RaisePropertyChanged(nameof(IsRunningInvalid));

                // Once the service leaves Running, license warnings and grace period info are
                // cleared, because they no longer describe a running server.
                if (_ServiceController.ServiceStatus != ServiceControllerStatus.Running)
                {
                    ResetLicenseWarning();
                    ResetGracePeriodWarning();
                }
            }

            // The status is stored after the comparison, so the next tick detects changes against
            // this value.
            _StatusOld = _ServiceController.ServiceStatus;

            // For example, an error set at t=0 is replaced by an empty delegate on the first tick
            // at or after t=10 s. That assignment stamps the time again, but the empty text fails
            // the first check, so nothing further happens until a new error is set.
            if(!string.IsNullOrEmpty(ServiceErrorMessage) && (DateTime.UtcNow - _TimeErrorMessage >= ErrorMessageInterval))
            {
                FuncServiceErrorMessage = () => { return ""; }; // do not show error messages forever
            }
        }

        /// <summary>
        /// The do-while runs the first fetch immediately. Fetching happens on this background
        /// thread and applying happens on the UI thread, then the loop waits ReportInterval unless
        /// the stop event is set first.
        /// </summary>
        protected void ReportThreadProc()
        {
            do
            {
                // If the fetch fails, this stays null, and the UI step below takes the offline
                // branch.
                LicenseBundle2 infoServer = null;

                try
                {
                    var linRequester = new LicenseServerClient(this.ClientConnectionCache);
                    infoServer = linRequester.GetLicenseInfo(false, true, true, true);
                }
                catch (Exception ex)
                {
                    LogState.LogStructuredException(Logger, ex, 1099000150);
                }

                try
                {
                    // Invoke is synchronous, so the next wait starts only after the UI has applied
                    // this result, and iterations never overlap. A modal dialog opened inside also
                    // holds back this thread.
                    _DispatcherMain.Invoke(() =>
                    {
                        try
                        {
                            // An unknown status on any rule suppresses the "no valid licenses"
                            // message, because validity cannot be decided.
                            var linAnyStatusUnknown = false;

                            if (infoServer != null)
                            {
                                // The reporting helpers all read the same rule list. The flags
                                // after them are set last, and AnyValidLicenses also updates
                                // IsRunningValid and IsRunningInvalid.
                                this.ReportLicenseStatistics(infoServer.Rules);
                                this.ReportLicenseClients(infoServer.Rules);
                                this.ReportLicenseWarning(infoServer.Rules);
                                this.ReportGracePeriodWarning(infoServer.Rules);
                                this.SetShowLicensesButtonsIfDepleted(infoServer.Rules);
                                this.ShowLicenseErrorMessage(infoServer.Rules);
                                this._LicenseWarningHandler.CheckLicenseWarnings(infoServer.Rules);

                                IsOnline = true;
                                AnyValidLicenses = infoServer.Rules.Any((LicenseRule r) => { return r.Resource.IsFlagC; });
                                AnyUserClients = infoServer.Rules.Any((LicenseRule r) => { return (r.ResourceType == LicenseResourceType.User) && r.Features.Any(); }); // license depletion button purpose
                                AnyDemoLicenses = infoServer.Rules.Any((LicenseRule r) => { return r.Resource.IsDetailEnabled; });
                                linAnyStatusUnknown = infoServer.Rules.Any((LicenseRule r) => { return r.Resource.DetailStatus == KeyStatus.Unknown; });
                            }
                            else
                            {
                                // When the server is unreachable, every license-derived flag and
                                // the client list are reset, so stale usage is not shown.
                                IsOnline = false;
                                AnyValidLicenses = false;
                                AnyUserClients = false;
                                AnyDemoLicenses = false;
                                ShowGracePeriodInfo = false;
                                ShowBuyUsersLicense = false;
                                ShowBuyPrintersLicense = false;

                                ResetLicenseClients();
                            }

                            // For example, running with no IsFlagC rule and no unknown status
                            // shows the message. Offline while running also shows it, because
                            // AnyValidLicenses was just set to false.
                            if (IsRunning && !AnyValidLicenses && !linAnyStatusUnknown)
                            {
                                FuncLicenseStatusErrorMessage = () => { return Resources.LicenseNoValidLicenses; };
                            }
                            else
                            {
                                FuncLicenseStatusErrorMessage = () => { return ""; };
                            }

                            if (infoServer != null)
                            {
                                // These come after the status has been applied; the wizard can
                                // block here and may restart the service.
                                ShowActivationDialog(infoServer.Rules);
                                InitializeProductConfiguration(infoServer.Rules);
                            }
                        }
                        catch (Exception ex)
                        {
                            // An exception while applying results is logged, and the loop
                            // continues with the next interval.
                            Logger.LogError(ex, "Exception applying licensing status in UI thread");
                        }
                    });

                }
                catch (Exception ex)
                {
                    Logger.LogError(ex, "Exception applying licensing status in background thread");
                }
            }
            while (!_EvStopReport.Wait(ReportInterval));
        }

        /// <summary>
        /// This builds a key from the key type and DetailText3 joined by " - ".
        /// ReportLicenseClients uses it both to group rules and to match existing groups through
        /// their SortKey.
        /// </summary>
        internal static string GetLicenseGroupKey(LicenseRule li)
        {
            return li.Resource.DetailKeyType.ToString() + " - " + li.Resource.DetailText3;
        }

        /// <summary>
        /// This merges the desired groups into LicenseClientGroups in place, so bound items that
        /// still exist are kept. For example, existing [A, C, D] with new [B, C]: at B, A is
        /// removed and B is inserted before C; C is updated; the trailing D is removed, leaving [B,
        /// C].
        /// </summary>
        protected void ReportLicenseClients(IEnumerable<LicenseRule> licenseResources)
        {
            var resourceTypesToShow = new LicenseResourceType[] { 
                LicenseResourceType.User,
                LicenseResourceType.Printer,
            };

            // Group license by group key
            var toBeProcessed = licenseResources
                .Where((li) => resourceTypesToShow.Contains(li.ResourceType))
                .Where((li) => li.ExtraQuotaLevels.Sum() > 0)
                .GroupBy(li => GetLicenseGroupKey(li))
                .OrderBy(g => g.Key)
                .Select(g => g.OrderBy(gli => gli.ResourceType).ToArray())
                .ToArray();                

            // Update groups that remain
            bool showGroupTitle = (toBeProcessed.Count() > 1);
            // p1 is the merge cursor; items before it already match the processed groups.
            int p1 = 0;
            foreach (var groupOfLi in toBeProcessed)
            {
                // Every rule in a group shares the same key, so the first rule's key stands for
                // the whole group.
                var groupKey = GetLicenseGroupKey(groupOfLi[0]);

                // Existing groups that sort before the current key have no counterpart in the new
                // data, so they are removed.
                while (p1 < LicenseClientGroups.Count && string.Compare(LicenseClientGroups[p1].SortKey, groupKey, true) < 0)
                {
                    LicenseClientGroups.RemoveAt(p1);
                }

                if (p1 < LicenseClientGroups.Count && string.Compare(LicenseClientGroups[p1].SortKey, groupKey, true) == 0)
                {
                    LicenseClientGroups[p1++].Update(groupOfLi);
                }
                else
                {
                    // showGroupTitle is passed only when a group is created; Update on an existing
                    // group does not receive it.
                    LicenseClientGroups.Insert(p1++, new LicenseClientGroupViewModel(this, groupOfLi, groupKey, showGroupTitle));
                }
            }
            // Whatever is left after the last new group has no match in the new data and is
            // removed.
            while (p1 < LicenseClientGroups.Count)
            {
                LicenseClientGroups.RemoveAt(p1);
            }
        }


        RelayCommand<ViewModelBase> _ForceCheckInLicenseCommand;
        public RelayCommand<ViewModelBase> ForceCheckInLicenseCommand 
        {
            get
            {
                // The parameter may be a client instance view model or a client view model; for
                // the latter, its parent instance is used, and any other type throws.
                return _ForceCheckInLicenseCommand ?? (_ForceCheckInLicenseCommand = new RelayCommand<ViewModelBase>((vmb) =>
                {
                    LicenseClientInstanceViewModel liClient = null;
                    if (vmb is LicenseClientInstanceViewModel)
                    {
                        liClient = vmb as LicenseClientInstanceViewModel;
                    }
                    else if (vmb is LicenseClientViewModel)
                    {
                        liClient = (vmb as LicenseClientViewModel).ParentViewModel;
                    }
                    if(liClient == null)
                    {
                        throw new InvalidOperationException($"Invalid command parameter {vmb}");
                    }

                    // The question text is chosen by resource type two levels up, with the generic
                    // text for any other type. No is the default button.
                    string messageYesNo = Resources.RequestForceCheckInInclMachineQst;
                    switch(liClient.ParentViewModel.ParentViewModel.ResourceType)
                    {
                        case LicenseResourceType.User: messageYesNo = Resources.RequestForceCheckInUserQst; break;
                        case LicenseResourceType.Printer: messageYesNo = Resources.RequestForceCheckInPrinterQst; break;
                    }
     
                    if(MessageBox.Show(messageYesNo, Title, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
                    {

                        var linRequester = new LicenseServerClient(this.ClientConnectionCache);

                        bool linSuccess = false;
                        try 
                        { 
                            // Any exception from the request counts as failure. A Forbidden status
                            // recorded on the client afterwards selects the "not an admin" text
                            // instead of the generic one.
                            linRequester.RegisterLicenseKey(liClient.LicenseUsage.Name);
                            linSuccess = true;
                        } catch(Exception) { }

                        if(!linSuccess)
                        {
                            string message = Resources.RequestForceCheckInFailed;  

                            if(linRequester.LastStatusCode == System.Net.HttpStatusCode.Forbidden)
                            {
                                message = Resources.RequestForceCheckInFailedNotAnAdmin;
                            }                            

                            MessageBox.Show(message, Title, MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                }));
            }
        }


        RelayCommand<ViewModelBase> _SetLicenseUsagePermanentCommand;
        public RelayCommand<ViewModelBase> SetLicenseUsagePermanentCommand 
        {
            get
            {
                // This toggles the permanent state of one usage. The parameter is resolved the
                // same way as in ForceCheckInLicenseCommand.
                return _SetLicenseUsagePermanentCommand ?? (_SetLicenseUsagePermanentCommand = new RelayCommand<ViewModelBase>((vmb) =>
                {
                    LicenseClientInstanceViewModel liClient = null;
                    if (vmb is LicenseClientInstanceViewModel)
                    {
                        liClient = vmb as LicenseClientInstanceViewModel;
                    }
                    else if (vmb is LicenseClientViewModel)
                    {
                        liClient = (vmb as LicenseClientViewModel).ParentViewModel;
                    }
                    if(liClient == null)
                    {
                        throw new InvalidOperationException($"Invalid command parameter {vmb}");
                    }

                    // Making a usage permanent is refused once the permanent count has reached the
                    // maximum units; turning permanence off is always allowed.
                    if((!liClient.IsPermanent) &&(liClient.ParentViewModel.NumPermanentUsages >= liClient.ParentViewModel.MaxLicenseUnits))
                    {
                        MessageBox.Show(Resources.PermUnattendedNotPossible, Title, MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }

                    string messageYesNo = liClient.IsPermanent ? Resources.RequestSetPermanentDenyQst : Resources.RequestSetPermanentAllowQst;
                    if(MessageBox.Show(messageYesNo, Title, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes) == MessageBoxResult.Yes)
                    {
                        var linRequester = new LicenseServerClient(this.ClientConnectionCache);

                        bool linSuccess = false;
                        try 
                        { 
                            // First() throws when the instance has no clients; the catch below
                            // turns that into the failure message.
                            var linLicenseLockId = liClient.LicenseClients.First().LicenseLock.Name;
                            var linIsPermanent = !liClient.IsPermanent;
                            linRequester.SetLicenseFlag(linLicenseLockId, linIsPermanent);

                            // The local state is flipped only after the server call returned
                            // without an exception.
                            liClient.SetIsPermanent(linIsPermanent);
                            linSuccess = true;
                        } catch(Exception) { }

                        if(!linSuccess)
                        {
                            string message = Resources.RequestSetronousStatusChangedFailed;      

                            MessageBox.Show(message, Title, MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                }));
            }
        }


        /// <summary>
        /// This selects the first valid (IsFlagC) user rule and the first valid printer rule, each
        /// with a quota sum above zero. When a kind is not reported, its counts keep their last
        /// values and only its visibility flag is cleared.
        /// </summary>
        protected void ReportLicenseStatistics(IEnumerable<LicenseRule> licenseResources)
        {
            var usersResource = licenseResources
                .Where((li) => li.Resource.IsFlagC)
                .Where((r) => { return r.ResourceType == LicenseResourceType.User; })
                .Where((r) => r.ExtraQuotaLevels.Sum() > 0)
                .FirstOrDefault();

            var printersResource = licenseResources
                .Where((li) => li.Resource.IsFlagC)
                .Where((r) => r.ResourceType == LicenseResourceType.Printer)
                .Where((r) => r.ExtraQuotaLevels.Sum() > 0)
                .FirstOrDefault();

            var reportUsers = usersResource != null;
            // For example, a user quota sum of 10 gives true, a sum of 32767 gives false, and
            // without a user rule the fallback Int16.MaxValue also gives false.
            var reportUsersMax = (usersResource != null ? usersResource.ExtraQuotaLevels.Sum() : Int16.MaxValue) < Int16.MaxValue;
            // printersResource was already filtered to a quota sum above zero, so this is true
            // exactly when a printer rule was found.
            var reportPrinters = printersResource != null ? printersResource.ExtraQuotaLevels.Sum() > 0 : false;

            if(reportUsers)
            {
                NumLicensesInUseUsers = usersResource.Features.Count();
                NumLicensesTotalUsers = usersResource.ExtraQuotaLevels.Sum();
            }

            NumLicensesShowUsers = reportUsers;
            NumLicensesShowUsersMax = reportUsersMax;

            if(reportPrinters)
            {
                NumLicensesInUsePrinters = printersResource.Features.Count();
                NumLicensesTotalPrinters = printersResource.ExtraQuotaLevels.Sum();

                var licensingType = LicenseStatusExtensions.GetGraceStatus(printersResource);
                // This comparison relies on the ordering of the ActivationState values; grace info
                // is updated only while printers are reported.
                ShowGracePeriodInfo = licensingType > ActivationState.Activated;
            }

            NumLicensesShowPrinters = reportPrinters;



        }
    
        /// <summary>
        /// Only the Resource of the first rule is examined. An error text takes precedence over the
        /// days-left text, and a null delegate makes LicenseInformationMessage read as empty.
        /// </summary>
        protected void ReportLicenseWarning(IEnumerable<LicenseRule> licenseResources)
        {
            var licenseInformation = licenseResources.FirstOrDefault()?.Resource;

            Func<string> warningLicenseFunc = null;
            ActivationState licenseWarningLevel = ActivationState.Informational;
            if(licenseInformation != null)
            {
                if (licenseInformation.DetailStatus != KeyStatus.Unlicensed)
                {
                    if(!licenseInformation.IsFlagC && licenseInformation.DetailCode15 != 0)
                    {
                        // The delegate looks up the current UI culture each time it runs, so the
                        // error text follows later language changes.
                        warningLicenseFunc = () => {return ErrorMessageExtensions.GetErrorMessage(licenseInformation, System.Threading.Thread.CurrentThread.CurrentUICulture);};
                        // The level becomes Critical only for a non-empty text. The delegate stays
                        // non-null even when its text is empty, which still skips the days-left
                        // branch.
                        if(!string.IsNullOrEmpty(warningLicenseFunc()))
                        {
                            licenseWarningLevel = ActivationState.Critical;
                        }
                    }
                    if(warningLicenseFunc == null)
                    {
                        // A negative DetailCode9 produces no days-left message. For example, 20
                        // days gives Informational, 7 gives Warning, and 0 gives Critical.
                        if(licenseInformation.DetailCode9 >= 0)
                        {
                            var nDaysLeft = licenseInformation.DetailCode9;
                            warningLicenseFunc = ()=> {return string.Format(Resources.License_DaysLeft, nDaysLeft);};

                            if(nDaysLeft > 14)
                            {
                                licenseWarningLevel = ActivationState.Informational;
                            }
                            else if (nDaysLeft > 0)
                            {
                                licenseWarningLevel = ActivationState.Warning;
                            }
                            else
                            {
                                licenseWarningLevel = ActivationState.Critical;
                            }
                        }
                    }
                }
            }

            FuncLicenseInformationMessage = warningLicenseFunc;
            LicenseInformationLevel = licenseWarningLevel;
        }

        protected void ResetLicenseClients()
        {
            LicenseClientGroups.Clear();
        }

        /// <summary>
        /// Empty delegates and the lowest level hide both the license status error and the
        /// information message.
        /// </summary>
        protected void ResetLicenseWarning()
        {
            FuncLicenseStatusErrorMessage = () => { return ""; };
            FuncLicenseInformationMessage = () => { return ""; };
            LicenseInformationLevel = ActivationState.Informational;
        }

        /// <summary>
        /// The message is computed once to test for emptiness, then recomputed with
        /// Resources.Culture on every read, so it reflects later culture changes. When nothing
        /// applies, the delegate is null and GracePeriodInfo reads as empty.
        /// </summary>
        protected void ReportGracePeriodWarning(IEnumerable<LicenseRule> licenseResources)
        {

            var printersResource = licenseResources
                .Where((r) => { return r.Resource.IsFlagC; })
                .Where((r) => { return r.ResourceType == LicenseResourceType.Printer && r.ExtraQuotaLevels.Sum() > 0; })
                .FirstOrDefault();

            Func<string> warningGracePeriodFunc = null;

            if(printersResource != null)
            {
                var warningText = LicenseStatusExtensions.GetStatusMessage(printersResource, Resources.Culture, false);
                if(!string.IsNullOrEmpty(warningText))
                {
                    warningGracePeriodFunc = () => {return LicenseStatusExtensions.GetStatusMessage(printersResource, Resources.Culture, false);};
                }
            }
            FuncGracePeriodInfo = warningGracePeriodFunc;
        }

        /// <summary>
        /// The users button needs the first User rule with its first quota below Int16.MaxValue, a
        /// visible context feature and an available license. The printers button needs the first
        /// Printer rule, the buy feature available and visible, and an active license.
        /// </summary>
        protected void SetShowLicensesButtonsIfDepleted(IEnumerable<LicenseRule> licenseResources)
        {
            var linUsersResource = licenseResources != null ? licenseResources.FirstOrDefault((lr) => (lr.ResourceType == LicenseResourceType.User)) : null;
            ShowBuyUsersLicense = 
                linUsersResource != null &&  
                    linUsersResource.ExtraQuotaLevels[0] < Int16.MaxValue &&
                        this.ProductConfigViewModel.IsFeatureVisible[NspProductConfigurationViewModel.FeatureBuyLiceneContextUsers] && 
                            LicenseStatusChecker.HasAvailableLicense(linUsersResource);

            var linPrintersResource = licenseResources != null ? licenseResources.FirstOrDefault((lr) => (lr.ResourceType == LicenseResourceType.Printer)) : null;
            ShowBuyPrintersLicense = 
                linPrintersResource != null && 
                    this.ProductConfigViewModel.IsFeatureAvailable[LicenseFeature.FeatureBuyLicense] &&
                        this.ProductConfigViewModel.IsFeatureVisible[NspProductConfigurationViewModel.FeatureBuyLiceneContextPrinters] &&
                            LicenseStatusChecker.HasActiveLicense(linPrintersResource);
        }


        protected void ResetGracePeriodWarning()
        {
            FuncGracePeriodInfo = () => {return "";};
        }


        /// <summary>
        /// This uses the same condition as ReportLicenseWarning for the error text, but shows it in
        /// a message box at most once until StartServiceCommand resets the flag. The flag is set
        /// before showing, so a modal box cannot be stacked by later reports.
        /// </summary>
        protected void ShowLicenseErrorMessage(IEnumerable<LicenseRule> licenseResources)
        {
            string linCauseText = "";
            var linLicInfo = licenseResources.FirstOrDefault()?.Resource;

            if(linLicInfo != null)
            {
                if(linLicInfo.DetailStatus != KeyStatus.Unlicensed)
                {
                    if(!linLicInfo.IsFlagC && linLicInfo.DetailCode15 != 0)
                    {
                        linCauseText = ErrorMessageExtensions.GetErrorMessage(linLicInfo, System.Threading.Thread.CurrentThread.CurrentUICulture);
                    }
                }
                if(!string.IsNullOrEmpty(linCauseText))
                {
                    // Show message not repeatedly
                    if (!_LicenseErrorMessageboxShown)
                    {
                        _LicenseErrorMessageboxShown = true;

                        // When DetailCode15 is 106, the expired-license text replaces the cause.
                        // Answering Yes launches an executable located relative to the application
                        // directory, but only if that file exists.
                        if(linLicInfo.DetailCode15 == 106)
                        {
                            linCauseText = Resources.License_LicenseHasExpired;

                            if (MessageBox.Show(linCauseText, Title, MessageBoxButton.YesNo, MessageBoxImage.Error, MessageBoxResult.No) == MessageBoxResult.Yes)
                            {
                                var wizardPath = System.IO.Path.Combine(AppPaths.GetPathExeDir(), @"..\NSP\UpgradeWizard.exe");
                                if(System.IO.File.Exists(wizardPath))
                                {
                                    System.Diagnostics.Process.Start(wizardPath);
                                }
                            }
                        }
                        else
                        {
                            MessageBox.Show(linCauseText, Title, MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                }
            }
        }

        
        /// <summary>
        /// For the Trial and ExpiredTrial statuses, this runs the upgrade wizard once while the
        /// main window is disabled. A wizard exception leaves the result at Abort.
        /// </summary>
        protected void ShowActivationDialog(IEnumerable<LicenseRule> licenseResources)
        {
            var linLicInfo = licenseResources.FirstOrDefault()?.Resource;
            if(linLicInfo != null)
            {
                if(linLicInfo.DetailStatus == KeyStatus.Trial || linLicInfo.DetailStatus == KeyStatus.ExpiredTrial)
                {
                    if(!_ActivationWizardShown)
                    {
                        var linWizardResult = ActivationResult.Abort;

                        this.IsWindowEnabled = false;
                        try
                        {
                            var wizard = new WizardLauncher(Logger);
                            linWizardResult = wizard.RunUpgradeWizard();
                        }
                        catch(Exception)
                        {

                        }
                        this.IsWindowEnabled = true;
                        // The flag is set before the switch, so the wizard is not shown again even
                        // if an unknown result throws. That exception is logged by the UI-thread
                        // catch in ReportThreadProc.
                        _ActivationWizardShown = true;

                        switch (linWizardResult)
                        {
                            case ActivationResult.Abort: { break; }
                            case ActivationResult.Delay: { break; }
                            // After a successful key activation the service is restarted, so it
                            // picks up the new key.
                            case ActivationResult.KeyActivated: { RestartService(); break; }
                            default: { throw new System.InvalidOperationException("Unknown ActivationWizardResult"); }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// On the first licensed report, this fills the product configuration and starts its
        /// initialization. Once initialized, it rebuilds the configuration only when the status or
        /// key type changes. Any other ViewModelStatus is left untouched.
        /// </summary>
        protected void InitializeProductConfiguration(IEnumerable<LicenseRule> licenseResources)
        {
            // Dispose can run while the report thread is still applying a result, so a disposed
            // instance stops here instead of recreating the configuration.
            if(_IsDisposed)
            {
                return;
            }

            var linLicInfo = licenseResources.FirstOrDefault()?.Resource;
            if(linLicInfo != null)
            {
                if(linLicInfo.DetailStatus != KeyStatus.Unlicensed)
                {
                    if(this.ProductConfigViewModel.ViewModelStatus == NspProductConfigurationViewModelStatus.Undefined)
                    {
                        this.ProductConfigViewModel.SerialNumber = linLicInfo.DetailText3;
                        this.ProductConfigViewModel.KeyType = linLicInfo.DetailKeyType;
                        this.ProductConfigViewModel.KeyStatus = linLicInfo.DetailText5;
                        this.ProductConfigViewModel.KeyID = linLicInfo.DetailText1;
                        this.ProductConfigViewModel.Reference = linLicInfo.DetailCode5;
                        this.ProductConfigViewModel.Locale = linLicInfo.DetailCode4;
                        this.ProductConfigViewModel.IsDemoKey = linLicInfo.IsDetailEnabled;
                        this.ProductConfigViewModel.StartDateInterop = linLicInfo.DetailCode16;

                        // The language is taken from the UI culture of the calling thread at this
                        // moment; the settings dialog updates it later.
                        this.ProductConfigViewModel.Language = System.Threading.Thread.CurrentThread.CurrentUICulture.Name;
                        this.ProductConfigViewModel.Status = linLicInfo.DetailStatus;

                        this.ProductConfigViewModel.BeginInitialize();
                    }
                    else if(this.ProductConfigViewModel.ViewModelStatus == NspProductConfigurationViewModelStatus.Initialized)
                    {
                        if(this.ProductConfigViewModel.Status != linLicInfo.DetailStatus || this.ProductConfigViewModel.KeyType != linLicInfo.DetailKeyType)
                        {
                            // The old instance is disposed and replaced, and the same fields as in
                            // the Undefined branch are copied again; keep the two blocks in step.
                            this.ProductConfigViewModel.Dispose();
                            this.ProductConfigViewModel = new NspProductConfigurationViewModel(this);

                            this.ProductConfigViewModel.SerialNumber = linLicInfo.DetailText3;
                            this.ProductConfigViewModel.KeyType = linLicInfo.DetailKeyType;
                            this.ProductConfigViewModel.KeyStatus = linLicInfo.DetailText5;
                            this.ProductConfigViewModel.KeyID = linLicInfo.DetailText1;
                            this.ProductConfigViewModel.Reference = linLicInfo.DetailCode5;
                            this.ProductConfigViewModel.Locale = linLicInfo.DetailCode4;
                            this.ProductConfigViewModel.IsDemoKey = linLicInfo.IsDetailEnabled;
                            this.ProductConfigViewModel.StartDateInterop = linLicInfo.DetailCode16;

                            this.ProductConfigViewModel.Language = System.Threading.Thread.CurrentThread.CurrentUICulture.Name;
                            this.ProductConfigViewModel.Status = linLicInfo.DetailStatus;

                            this.ProductConfigViewModel.BeginInitialize();
                            // The property has a private setter without notification, so the
                            // replacement is announced here for bindings.
                            RaisePropertyChanged(nameof(ProductConfigViewModel));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This runs on a pool thread started by StartServiceCommand. After the initial delay it
        /// asks the server to enable itself, retrying about once a second until the first success
        /// or until TriggerImmediateStartTimeout has passed since the first attempt, which is about
        /// 30 attempts at most.
        /// </summary>
        protected void ForceServerStartImmediately()
        {
            Thread.Sleep(TriggerImmediateStartDelay);
            // Despite its name, requestUntil holds the start time of the retry window, and the
            // elapsed time is measured from it.
            var requestUntil = DateTime.UtcNow;

            while (DateTime.UtcNow - requestUntil < TriggerImmediateStartTimeout)
            {
                try
                {
                    var requester = new LicenseServerClient(this.ClientConnectionCache);
                    requester.SetServerEnabled(true);

                    LogState.LogStructured(Logger, 1099000130, DateTime.UtcNow - requestUntil);
                    return;
                }
                catch (Exception)
                {
                }
                Thread.Sleep(1000);
            }

            LogState.LogStructured(Logger, 1099000140);
        }

        /// <summary>
        /// This is called on the UI thread from ShowActivationDialog. It polls every 100 ms for up
        /// to 8 seconds, until SessionLicense has the numeric value 0, then requests a start
        /// whether or not that happened. UpdateServiceStatus runs on each pass so the published
        /// state follows the stop.
        /// </summary>
        protected void RestartService()
        {
            _ServiceController.TryStop();

            var requestUntil = DateTime.UtcNow;
            while((int)_ServiceController.SessionLicense != 0 && (DateTime.UtcNow - requestUntil).TotalSeconds < 8)
            {
                UpdateServiceStatus();
                Thread.Sleep(100);

            }

            _ServiceController.TryStart();
        }

        #region IDisposable
        /// <summary>
        /// The flag stops further product-configuration updates. The report thread is ended
        /// separately by StopProcessing.
        /// </summary>
        public void Dispose()
        {
            _IsDisposed = true;
            this.ProductConfigViewModel.Dispose();
        }

        [System.Diagnostics.Conditional("DEBUG")]        
        public void TraceDumpLicenseClientGroups()
        {
            foreach (var group in LicenseClientGroups)
            {
            }
        }
        #endregion //IDisposable        
    }
}
