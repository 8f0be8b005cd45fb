#nullable disable

namespace PellaRix
{
    public interface ILicenseServerConfigurationEffective : ILicenseServerConfiguration
    {

        /// <summary>
        /// This is the only member added over ILicenseServerConfiguration.
        /// </summary>
        void UpdateSettings();

    } // End of Interface ILicenseServerConfigurationEffective



} // End of Namespace for PellaRix
