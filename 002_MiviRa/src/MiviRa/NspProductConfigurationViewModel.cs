/*
 * Exposes a native license session to WPF bindings. Most scalar properties read straight from the
 * session, and their setters write back only when the value differs, then raise PropertyChanged.
 * Per-feature lookups are PropertyByFeature objects, so bindings can pass a feature as an indexer
 * key. The key can be an enum, an int, a string with encoded parameters, or a
 * ProductConfigurationFeatureParameter. Until BeginInitialize's 100 ms dispatcher timer sees
 * HasExpiry return true, every lookup returns false or an empty string. Once it does, the status
 * becomes Initialized and the five indexer properties are re-raised, and FeatureActionCommand and
 * PerformAction can reach CheckFeatureKey.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Windows;
using System.Windows.Interop;

namespace MiviRa
{
    public class NspProductConfigurationViewModel : ViewModelBase, IDisposable
    {
        /// <summary>
        /// Created on first read of FeatureActionCommand and cached, so every later read returns
        /// the same command instance.
        /// </summary>
        private RelayCommand<ProductConfigurationFeatureParameter> _FeatureActionCommand = null;

        /// <summary>
        /// The one session that every wrapper property, lookup and action works on; Dispose
        /// releases it and sets this field to null.
        /// </summary>
        private ILicenseDocument _ProductConfig;
        /// <summary>
        /// Polling timer for initialization; being non-null is also how BeginInitialize detects
        /// that it has already been called.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer _Timer;

        public NspProductConfigurationViewModel(MainViewModel owner)
        {
            this.Owner = owner;

            _ProductConfig = new NativeLicenseSession();

            // Every lookup lambda checks IsInitialized first, so bindings evaluated before
            // initialization get false or an empty string without querying the session.
            IsFeatureAvailable = new PropertyByFeature<bool>((LicenseFeature feature, string parameters) =>
                IsInitialized ? _ProductConfig.HasFeature(feature) : false);
            IsFeatureVisible = new PropertyByFeature<bool>((LicenseFeature feature, string parameters) =>
                IsInitialized ? _ProductConfig.IsFeatureEnabled(feature, parameters) : false);
            FeatureTitle = new PropertyByFeature<string>((LicenseFeature feature, string parameters) =>
            {
                string title = "";
                string description = "";

                if (IsInitialized)
                {
                    // The result of TryGetFeatureInfo is ignored; as out arguments, title and
                    // description always take whatever values the call assigns, replacing the
                    // empty defaults.
                    _ProductConfig.TryGetFeatureInfo(feature, out title, out description, parameters);
                }

                return title;
            });
            FeatureDescription = new PropertyByFeature<string>((LicenseFeature feature, string parameters) =>
            {
                string title = "";
                string description = "";

                if (IsInitialized)
                {
                    // Makes the same call as FeatureTitle but keeps only the description.
                    _ProductConfig.TryGetFeatureInfo(feature, out title, out description, parameters);
                }

                return description;
            });
            FeatureImageFilePath = new PropertyByFeature<string>((LicenseFeature feature, string parameters) =>
            {
                string filePath = "";

                if (IsInitialized)
                {
                    // The value returned here is whatever GetFeatureName yields for this feature
                    // and parameter string.
                    filePath = _ProductConfig.GetFeatureName(feature, parameters);
                }

                return filePath;
            });
        }

        public MainViewModel Owner { get; }
        /// <summary>
        /// Written by BeginInitialize, the timer tick and Dispose without raising PropertyChanged;
        /// the tick instead re-raises the indexer properties.
        /// </summary>
        public NspProductConfigurationViewModelStatus ViewModelStatus { get; set; }
        /// <summary>
        /// Like the wrapper properties below it, this keeps no field: it reads the session each
        /// time and writes and notifies only when the new value differs from the session's current
        /// value.
        /// </summary>
        public virtual string SerialNumber
        {
            get => _ProductConfig.GetProductName();
            set
            {
                if (value != _ProductConfig.GetProductName())
                {
                    _ProductConfig.SetProductName(value);
                    RaisePropertyChanged();
                }
            }
        }
        public virtual string Language
        {
            get => _ProductConfig.GetLicenseKey();
            set
            {
                if (value != _ProductConfig.GetLicenseKey())
                {
                    _ProductConfig.SetLicenseKey(value);
                    RaisePropertyChanged();
                }
            }
        }
        public virtual JaldeVik.KeyType KeyType
        {
            get => _ProductConfig.GetKeyType();
            set
            {
                if (value != _ProductConfig.GetKeyType())
                {
                    _ProductConfig.SetKeyType(value);
                    RaisePropertyChanged();
                }
            }
        }
        public virtual string KeyStatus
        {
            get => _ProductConfig.GetVendorName();
            set
            {
                if (value != _ProductConfig.GetVendorName())
                {
                    _ProductConfig.SetVendorName(value);
                    RaisePropertyChanged();
                }
            }
        }
        public virtual string KeyID
        {
            get => _ProductConfig.GetIssuer();
            set
            {
                if (value != _ProductConfig.GetIssuer())
                {
                    _ProductConfig.SetIssuer(value);
                    RaisePropertyChanged();
                }
            }
        }
        public virtual int Reference
        {
            get => _ProductConfig.GetSeatLimit();
            set
            {
                if (value != _ProductConfig.GetSeatLimit())
                {
                    _ProductConfig.SetSeatLimit(value);
                    RaisePropertyChanged();
                }
            }
        }
        public virtual int Locale
        {
            get => _ProductConfig.GetVersion();
            set
            {
                if (value != _ProductConfig.GetVersion())
                {
                    _ProductConfig.SetVersion(value);
                    RaisePropertyChanged();
                }
            }
        }
        public virtual bool IsDemoKey
        {
            get => _ProductConfig.IsTrial();
            set
            {
                if (value != _ProductConfig.IsTrial())
                {
                    _ProductConfig.SetTrial(value);
                    RaisePropertyChanged();
                }
            }
        }
        /// <summary>
        /// The getter casts the session's expiry value to int, while the setter compares the int
        /// with the session value and passes it through unchanged.
        /// </summary>
        public virtual int StartDateInterop
        {
            get => (int)(_ProductConfig.GetExpiryTicks());
            set
            {
                if (value != _ProductConfig.GetExpiryTicks())
                {
                    _ProductConfig.SetExpiryTicks(value);
                    RaisePropertyChanged();
                }
            }
        }

        /// <summary>
        /// Plain auto-property, not backed by the session, and setting it raises no notification.
        /// </summary>
        public JaldeVik.KeyStatus Status { get; set; }

        public PropertyByFeature<bool> IsFeatureAvailable { get; }
        public PropertyByFeature<bool> IsFeatureVisible { get; }
        public PropertyByFeature<string> FeatureTitle { get; }
        public PropertyByFeature<string> FeatureDescription { get; }
        public PropertyByFeature<string> FeatureImageFilePath { get; }
        public RelayCommand<ProductConfigurationFeatureParameter> FeatureActionCommand
        {
            get
            {
                // The lambda checks IsInitialized, so before initialization the command does
                // nothing, whereas PerformAction throws.
                return _FeatureActionCommand ?? (_FeatureActionCommand =
                    new RelayCommand<ProductConfigurationFeatureParameter>((ProductConfigurationFeatureParameter featureParameter) =>
                    {
                        if (IsInitialized)
                        {
                            // Uses the handle of the application's main window as the parent
                            // window and passes the parameter string from the command argument.
                            _ProductConfig.CheckFeatureKey(featureParameter.Feature, new WindowInteropHelper(Application.Current.MainWindow).Handle,
                                featureParameter.Parameters);
                        }
                    }));
            }
        }

        /// <summary>
        /// Ready-made command parameters and indexer keys: each pairs FeatureBuyLicense with a
        /// different CONTEXT parameter string.
        /// </summary>
        public static ProductConfigurationFeatureParameter FeatureBuyLiceneContextNone =
            new ProductConfigurationFeatureParameter() { Feature = LicenseFeature.FeatureBuyLicense, Parameters = "CONTEXT=none" };
        public static ProductConfigurationFeatureParameter FeatureBuyLiceneContextRental =
            new ProductConfigurationFeatureParameter() { Feature = LicenseFeature.FeatureBuyLicense, Parameters = "CONTEXT=rental" };
        public static ProductConfigurationFeatureParameter FeatureBuyLiceneContextUsers =
            new ProductConfigurationFeatureParameter() { Feature = LicenseFeature.FeatureBuyLicense, Parameters = "CONTEXT=users" };
        public static ProductConfigurationFeatureParameter FeatureBuyLiceneContextPrinters =
            new ProductConfigurationFeatureParameter() { Feature = LicenseFeature.FeatureBuyLicense, Parameters = "CONTEXT=printers" };

        private bool IsInitialized => ViewModelStatus == NspProductConfigurationViewModelStatus.Initialized;

        /// <summary>
        /// Requires a non-empty Language value and may run only once per instance; both checks
        /// throw before any state changes.
        /// </summary>
        public void BeginInitialize()
        {
            if (string.IsNullOrEmpty(Language))
            {
                throw new InvalidOperationException("NspProductConfiguration not configured");
            }

            if (_Timer != null)
            {
                throw new InvalidCastException("BeginInitialize() already called");
            }

            ViewModelStatus = NspProductConfigurationViewModelStatus.Initializing;

            _Timer = new System.Windows.Threading.DispatcherTimer();
            // Each tick polls HasExpiry. The timer keeps ticking every 100 ms until that returns
            // true, then stops it, marks the model Initialized and re-raises the five indexer
            // properties so bindings re-query with real data.
            _Timer.Tick += new EventHandler(delegate (object sender, EventArgs ea)
            {
                if (_ProductConfig.HasExpiry())
                {
                    _Timer.Stop();
                    ViewModelStatus = NspProductConfigurationViewModelStatus.Initialized;
                    RaisePropertyChanged("IsFeatureAvailable");
                    RaisePropertyChanged("IsFeatureVisible");
                    RaisePropertyChanged("FeatureTitle");
                    RaisePropertyChanged("FeatureDescription");
                    RaisePropertyChanged("FeatureImageFilePath");
                }
            });
            _Timer.Interval = TimeSpan.FromMilliseconds(100);
            _Timer.Start();

            // This runs after Start, but a DispatcherTimer ticks on its dispatcher's thread, so
            // when this method runs on that thread no tick can run before it returns.
            _ProductConfig.SetCustomerName(null);
        }

        /// <summary>
        /// Unlike FeatureActionCommand, this throws when not initialized, and it passes null
        /// parameters with a caller-supplied window handle.
        /// </summary>
        public void PerformAction(LicenseFeature feature, IntPtr hWndParent)
        {
            if (!IsInitialized)
            {
                throw new InvalidOperationException("NspProductConfigurationViewModel.PerformAction() called without initialization");
            }

            _ProductConfig.CheckFeatureKey(feature, hWndParent, null);
        }

        public void Dispose()
        {
            // The status is reset first so that any lookup evaluated afterwards returns defaults
            // instead of using the session; the null-conditional call lets a second Dispose pass
            // without effect.
            ViewModelStatus = NspProductConfigurationViewModelStatus.Uninitialized;
            _ProductConfig?.Dispose();
            _ProductConfig = null;
        }

        /// <summary>
        /// Wraps a lookup function in an indexer so a binding path with an index can call it with a
        /// feature key.
        /// </summary>
        public class PropertyByFeature<T>
        {
            private Func<LicenseFeature, string, T> _Getter;

            public PropertyByFeature(Func<LicenseFeature, string, T> getter)
            {
                _Getter = getter;
            }

            public T this[object index]
            {
                get
                {
                    // A parameter object supplies both the feature and its parameter string; the
                    // other key forms start with null parameters.
                    if (index is ProductConfigurationFeatureParameter)
                    {
                        var featureParameter = (ProductConfigurationFeatureParameter)index;
                        return _Getter(featureParameter.Feature, featureParameter.Parameters);
                    }

                    string parameters = null;
                    LicenseFeature feature;
                    if (index is LicenseFeature)
                    {
                        feature = (LicenseFeature)index;
                    }
                    else if (index is int)
                    {
                        int i = (int)index;
                        // Casting an int to an enum does no range check, so any number becomes a
                        // feature value.
                        feature = (LicenseFeature)i;
                    }
                    else if (index is string)
                    {
                        // Text before the first '|' is the feature and the rest holds parameters,
                        // with '~' turned into '=' and '|' into '&'. For example, "5|A~1|B~2"
                        // gives feature 5 and parameters "A=1&B=2". A string starting with '|' is
                        // not split, because i must be greater than 0.
                        string skey = (string)index;   // May contain paramters
                        var i = skey.IndexOf('|');
                        if (i > 0)
                        {
                            parameters = skey.Substring(i + 1).Replace('~', '=').Replace('|', '&');
                            skey = skey.Substring(0, i);
                        }

                        int ikey;
                        // Numeric text is tried first; otherwise Enum.Parse matches a member name
                        // case-sensitively and throws ArgumentException for an unknown name.
                        if (Int32.TryParse(skey, out ikey))
                        {
                            feature = (LicenseFeature)ikey;
                        }
                        else
                        {
                            feature = (LicenseFeature)Enum.Parse(typeof(LicenseFeature), skey);
                        }
                    }
                    else
                    {
                        // A null index also ends here, since every 'is' test fails on null.
                        throw new InvalidOperationException($"Unknown product config feature '{index}'");
                    }

                    return _Getter(feature, parameters);
                }
            }
        }
    }

    /// <summary>
    /// Pairs a feature with its parameter string; serves as the command argument and as an indexer
    /// key.
    /// </summary>
    public class ProductConfigurationFeatureParameter
    {
        public LicenseFeature Feature { get; set; }
        public string Parameters { get; set; }
    }
}
