/*
 * Window for consumption data; ViewModel uses as, so it is null when DataContext has another type,
 * and Close ends the dialog.
 */
using System.Windows;
using System.Windows.Controls;

namespace MiviRa
{
    /// <summary>
    /// Interaction logic for EOutputConsumptionDialog.xaml
    /// </summary>
    public partial class EOutputConsumptionDialog : Window
    {
        public EOutputConsumptionDialog()
        {
            InitializeComponent();
        }

        public EOutputConsumptionViewModel ViewModel => DataContext as EOutputConsumptionViewModel;

        void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
