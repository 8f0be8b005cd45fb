/*
 * Sets up SimpleIoc as the service locator and registers the stub license service manager in the
 * designer and the real one otherwise. Main comes from the container, while About,
 * EOutputConsumption and Settings build a new view model around Main on each read.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using CommonServiceLocator;

namespace MiviRa
{
    public class ViewModelLocator
    {
        public  static void Cleanup()
        {
        }

        public ViewModelLocator()
        {
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);

            if (ViewModelBase.IsInDesignModeStatic)
            {
                SimpleIoc.Default.Register<ILicenseServiceManager, StubLicenseServiceManager>();
            }
            else
            {
                SimpleIoc.Default.Register<ILicenseServiceManager, LicenseServiceManager>();
            }

            SimpleIoc.Default.Register<MainViewModel>();
        }

        public MainViewModel Main => ServiceLocator.Current.GetInstance<MainViewModel>();

        public AboutViewModel About => new AboutViewModel(Main);

        public EOutputConsumptionViewModel EOutputConsumption => new EOutputConsumptionViewModel(Main);

        public SettingsViewModel Settings => new SettingsViewModel(Main);
    }
}
