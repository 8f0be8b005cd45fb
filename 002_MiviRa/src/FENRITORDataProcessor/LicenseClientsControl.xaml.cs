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

        public static readonly DependencyProperty LicenseClientGroupsProperty = DependencyProperty.Register(
            "LicenseClientGroups",
            typeof(LicenseClientGroupViewModel[]),
            typeof(LicenseClientsControl)
        );

        public LicenseClientGroupViewModel[] LicenseClientGroups
        {
            get { return (LicenseClientGroupViewModel[])GetValue(LicenseClientGroupsProperty); }
            set { SetValue(LicenseClientGroupsProperty, value); }
        }

    }
}
