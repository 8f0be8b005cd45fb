/*
 * Closes the about window on OK and routes its hyperlink clicks by the text of each link's
 * NavigateUri. One value opens the consumption dialog modally over this window. Four other values
 * each pick a buy-license feature parameter and run the product configuration's feature action
 * command with it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace MiviRa
{
    /// <summary>
    /// Interaction logic for AboutDialog.xaml
    /// </summary>
    public partial class AboutDialog : Window
    {
        public AboutDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Casts DataContext directly, so a DataContext of another type throws here instead of
        /// giving null.
        /// </summary>
        public AboutViewModel ViewModel => (AboutViewModel)DataContext;

        void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Hyperlink_RequestNavigate(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource is Hyperlink link)
            {
                if (link.NavigateUri.ToString() == "ShowEOutputConsumption")
                {
                    // The nested ViewModel initializer creates no view model: it sets
                    // LicenseResourceInfo on the one the dialog already exposes through its
                    // DataContext after InitializeComponent.
                    EOutputConsumptionDialog dlg = new EOutputConsumptionDialog()
                    {
                        Owner = this,
                        ViewModel = { LicenseResourceInfo = ViewModel.LicenseResourceInfo }
                    };
                    dlg.ShowDialog();
                }
                else
                {
                    ProductConfigurationFeatureParameter license = null;
                    // Any URI other than these four cases leaves license null, so the click does
                    // nothing.
                    switch (link.NavigateUri.ToString())
                    {
                        case "none":
                            license = NspProductConfigurationViewModel.FeatureBuyLiceneContextNone;
                            break;
                        case "rental":
                            license = NspProductConfigurationViewModel.FeatureBuyLiceneContextRental;
                            break;
                        case "users":
                            license = NspProductConfigurationViewModel.FeatureBuyLiceneContextUsers;
                            break;
                        case "printers":
                            license = NspProductConfigurationViewModel.FeatureBuyLiceneContextPrinters;
                            break;
                    }

                    if (license != null)
                    {
                        ViewModel.Owner.ProductConfigViewModel.FeatureActionCommand.Execute(license);
                    }
                }
            }
        }
    }
}
