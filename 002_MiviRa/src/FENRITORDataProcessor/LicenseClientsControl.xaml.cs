/*
 * A user control with a LicenseClientGroups dependency property, through which a binding hands it
 * a sequence of license client group view models for its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace MiviRa
{
    /// <summary>
    /// Interaction logic for LicenseClientsControl.xaml
    /// </summary>
    public partial class LicenseClientsControl : UserControl
    {
        public LicenseClientsControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Registered without metadata, so the default value is null and no change callback runs
        /// here.
        /// </summary>
        public static readonly DependencyProperty LicenseClientGroupsProperty = DependencyProperty.Register(
            "LicenseClientGroups",
            typeof(System.Collections.Generic.IEnumerable<LicenseClientGroupViewModel>),
            typeof(LicenseClientsControl)
        );

        public System.Collections.Generic.IEnumerable<LicenseClientGroupViewModel> LicenseClientGroups
        {
            get { return (System.Collections.Generic.IEnumerable<LicenseClientGroupViewModel>)GetValue(LicenseClientGroupsProperty); }
            set { SetValue(LicenseClientGroupsProperty, value); }
        }

    }
}
