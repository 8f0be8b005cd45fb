/*
 * Edits a SettingsViewModel and counts binding validation errors into its NumValidationErrors. OK
 * may ask for confirmation and may show a restart notice, then validates and saves before closing
 * with a true DialogResult. Cancel closes with false. The window implements IWin32Window so the
 * WinForms folder browser can take it as owner.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Interop;
using MiviRa.Properties;

namespace MiviRa
{
    /// <summary>
    /// Interaction logic for SettingsDialog.xaml
    /// </summary>
    public partial class SettingsDialog : Window, System.Windows.Forms.IWin32Window
    {
        public SettingsDialog()
        {
            InitializeComponent();

            this.AddHandler(Validation.ErrorEvent, new RoutedEventHandler(OnErrorHandler));
        }

        public SettingsViewModel ViewModel => DataContext as SettingsViewModel;

        /// <summary>
        /// Gives the WinForms dialog this WPF window's native handle to use as its owner.
        /// </summary>
        public IntPtr Handle => new WindowInteropHelper(this).Handle;

        void btnBrowseLicensePath_Click(object sender, RoutedEventArgs e)
        {
            using var dlg = new System.Windows.Forms.FolderBrowserDialog();
            dlg.SelectedPath = txbLicensePath.Text;

            if (dlg.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
            {
                ViewModel.LicenseFilesFolderPath = dlg.SelectedPath;
            }
        }

        void btnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A zero first tolerance period with a positive second one triggers a warning, and
                // any answer but Yes returns with the dialog still open.
                if (ViewModel.ClientTolerancePeriod0 == TimeSpan.Zero && ViewModel.ClientTolerancePeriod > TimeSpan.Zero)
                {
                    if (System.Windows.MessageBox.Show(Properties.Resources.UxMsgIndefinitePeriodWarning, Title, MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.Yes) != MessageBoxResult.Yes)
                    {
                        return;
                    }
                }

                if (ViewModel.IsServerRestartNeeded)
                {
                    System.Windows.MessageBox.Show(Properties.Resources.UxMsgServerRestartNeeded, Title, MessageBoxButton.OK, MessageBoxImage.Information);
                }

                // If Validate or SaveSettings throws, the empty catch keeps the dialog open with
                // no DialogResult set.
                ViewModel?.Validate();
                ViewModel?.SaveSettings();

                DialogResult = true;
                Close();
            }
            catch (Exception)
            { }
        }

        void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void OnErrorHandler(object sender, RoutedEventArgs e)
        {
            if (e is ValidationErrorEventArgs args)
            {
                // Added and Removed events come in pairs, so NumValidationErrors returns to zero
                // once every error is cleared.
                switch (args.Action)
                {
                    case ValidationErrorEventAction.Added:
                        ViewModel.NumValidationErrors++;
                        break;
                    case ValidationErrorEventAction.Removed:
                        ViewModel.NumValidationErrors--;
                        break;
                }
            }
        }
    }
}
