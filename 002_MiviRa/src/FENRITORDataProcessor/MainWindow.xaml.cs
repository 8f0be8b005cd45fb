/*
 * Calls WindowStyleExtensions.RemoveMinMaxBoxes on load and cancels closing while the view model
 * is missing or IsWindowEnabled is false. Once a close goes ahead it calls StopProcessing, and
 * after the window has closed it disposes the view model.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace MiviRa
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();

            Loaded += OnLoaded;
            Closing += OnClosing;
            Closed += OnClosed;
        }

        public MainViewModel ViewModel => (MainViewModel)DataContext;

        void OnLoaded(object sender, RoutedEventArgs args)
        {
            WindowStyleExtensions.RemoveMinMaxBoxes(this);
        }

        void OnClosing(object sender, CancelEventArgs args)
        {
            if (!(ViewModel?.IsWindowEnabled ?? false))
            {
                args.Cancel = true;

                return;
            }

            ViewModel.StopProcessing();
        }

        private void OnClosed(object sender, EventArgs e)
        {
            ViewModel.Dispose();
        }
    }
}
