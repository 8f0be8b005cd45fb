using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.Win32;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System.Windows.Threading;
using OxyPlot;

namespace MiviRa
{
    public class AboutViewModel : ViewModelBase
    {
        /// <summary>
        /// Version info of the assembly holding this type, read once per instance. It supplies the
        /// defaults when the INI file lacks a key.
        /// </summary>
        private FileVersionInfo _VersionInfo = FileVersionInfo.GetVersionInfo(TypeExtensions.GetAssemblyFilePath(typeof(AboutViewModel)));
        protected bool _IsServerUnavailable;
        private string _LicenseStatusReportRichText;
        private string _LicenseStatusReportPlainText;
        private RelayCommand _ShowLicenseManager;
        private RelayCommand _SaveAsPDF;
        protected bool _CanSaveAsPDF;

        public AboutViewModel(MainViewModel Owner)
        {
            this.Owner = Owner;
            // Owner is set before the task starts, because GenerateReports reads
            // Owner.ClientConnectionCache and Owner.ProductConfigViewModel.
            Task.Factory.StartNew(GenerateReports);
        }

        public MainViewModel Owner
        {
            get;
        }

        public string InfFilePath
        {
            get
            {
                return Path.Combine(AppPaths.GetBaseDirectory(), "SLicenseCtrl.inf");
            }
        }

        public string Title
        {
            get
            {
                // The INI file is read on every get. Nothing is cached.
                return IniFile.GetString(InfFilePath, "VERSION", "NAME", _VersionInfo.ProductName);
            }
        }

        public string Version
        {
            get
            {
                return IniFile.GetString(InfFilePath, "VERSION", "NUMBER", _VersionInfo.ProductVersion);
            }
        }

        public string Copyright
        {
            get
            {
                return IniFile.GetString(InfFilePath, "VERSION", "COPYRIGHT", _VersionInfo.LegalCopyright);
            }
        }

        public virtual bool IsServerUnavailable
        {
            get
            {
                return _IsServerUnavailable;
            }
            set
            {
                if (value != this._IsServerUnavailable)
                {
                    this._IsServerUnavailable = value;
                    this.RaisePropertyChanged("IsServerUnavailable");
                }
            }
        }

        public string LicenseStatusReportRichText
        {
            get
            {
                return _LicenseStatusReportRichText;
            }
            set
            {
                if (value != this._LicenseStatusReportRichText)
                {
                    this._LicenseStatusReportRichText = value;
                    this.RaisePropertyChanged("LicenseStatusReportRichText");
                }
            }
        }

        public string LicenseStatusReportPlainText
        {
            get
            {
                return _LicenseStatusReportPlainText;
            }
            set
            {
                if (value != this._LicenseStatusReportPlainText)
                {
                    this._LicenseStatusReportPlainText = value;
                    this.RaisePropertyChanged("LicenseStatusReportPlainText");
                }
            }
        }

        public RelayCommand ShowLicenseManager
        {
            get
            {
                // The command is created on first access and reused afterwards.
                return _ShowLicenseManager ??
                    (_ShowLicenseManager = new RelayCommand(() =>
                    {
                        // The wizard is looked up one folder above the base directory. If it is
                        // absent, nothing happens.
                        string AppPath = Path.Combine(AppPaths.GetBaseDirectory(), "..\\NSP\\UpgradeWizard.exe");

                        if (File.Exists(AppPath))
                        {
                            Process.Start(AppPath);
                        } // if
                    }));
            }
        }

        public RelayCommand SaveAsPDF
        {
            get
            {
                return _SaveAsPDF ??
                    (_SaveAsPDF = new RelayCommand(() =>
                    {
                        SaveFileDialog dlg = new SaveFileDialog()
                        {
                            FileName = "License.pdf",
                            Filter = Properties.Resources.epf,
                            OverwritePrompt = true,
                            Title = Properties.Resources.ete
                        };

                        // ShowDialog returns a nullable bool, and null is treated like Cancel.
                        if (dlg.ShowDialog().GetValueOrDefault())
                        {
                            // The PDF is produced from the plain-text report, not the rich one.
                            LicenseRegistrar.RegisterLicense(LicenseStatusReportPlainText, dlg.FileName, "Arial", 14);
                            // The saved file is opened with its default handler after a two-second
                            // delay rather than right away.
                            ActionScheduler.RunDelayed(TimeSpan.FromSeconds(2), () => {
                                NativeMethods.ShellExecute(IntPtr.Zero, null, dlg.FileName, null, null, 5);
                            });
                        } // if
                    }));
            }
        }

        public virtual bool CanSaveAsPDF
        {
            get
            {
                return _CanSaveAsPDF;
            }
            set
            {
                if (value != this._CanSaveAsPDF)
                {
                    this._CanSaveAsPDF = value;
                    this.RaisePropertyChanged("CanSaveAsPDF");
                }
            }
        }

        public LicenseRule LicenseResourceInfo
        {
            get;
            private set;
        }

        protected void GenerateReports()
        {
            string ReportRichText;
            string ReportPlainText;
            // Any exception from connecting or querying marks the server as unavailable.
            // LicenseSet keeps whatever it last held: null if the first query failed, or the first
            // result if only the re-query failed.
            bool IsServerUnavailable = false;
            LicenseBundle2 LicenseSet = null;
            try
            {
                LicenseServerClient Connection = new LicenseServerClient(Owner.ClientConnectionCache);

                LicenseSet = Connection.GetLicenseInfo(false, true, true, false);
                if (LicenseSet != null)
                {
                    // First rule of the EOutput resource type, or null if there is none.
                    LicenseResourceInfo = LicenseSet.Rules.Where(li => li.ResourceType == PellaRix.LicenseResourceType.EOutput).FirstOrDefault();

                    bool IsDirty = false;
                    foreach (var LicenseResource in LicenseSet.Rules)
                    {
                        // A failure on one rule is ignored so that the remaining rules are still
                        // processed.
                        try
                        {
                            if (LicenseResource.Resource.KeyType == JaldeVik.KeyType.KeySWKey &&
                                LicenseResource.Resource.KeyStatus == JaldeVik.KeyStatus.Active)
                            {
                                Connection.SetProviderOption(LicenseResource.Name, true);
                                IsDirty = true;
                            }
                        } // try
                        catch (Exception) { }
                    } // foreach

                    // The server is queried again only if at least one option was set, so the
                    // report reflects the changed state.
                    if (IsDirty)
                    {
                        LicenseSet = Connection.GetLicenseInfo(false, true, true, false);
                    }
                } // if
            } // try
            catch (Exception) { IsServerUnavailable = true; }

            // Reports are always built in the invariant culture, regardless of the UI language.
            CultureInfo LogCulture = CultureInfo.InvariantCulture;

            // Runs even when LicenseSet is null, e.g. after a server failure.
            LicenseTextBuilder.BuildLicenseMessage(LicenseSet, Title, Version, Copyright, LogCulture, Owner.ProductConfigViewModel, out ReportRichText, out ReportPlainText);

            var Dispatcher = System.Windows.Application.Current.Dispatcher;
            // All property updates are posted to the UI thread. Without a dispatcher the results
            // are not published.
            if (Dispatcher != null)
            {
                Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    this.IsServerUnavailable = IsServerUnavailable;
                    LicenseStatusReportRichText = ReportRichText;
                    LicenseStatusReportPlainText = ReportPlainText;
                    // Saving is offered only when the server answered and the plain report has
                    // text.
                    CanSaveAsPDF = !IsServerUnavailable && !string.IsNullOrEmpty(ReportPlainText);
                }));
            }
        } // GenerateReports
    }
}
