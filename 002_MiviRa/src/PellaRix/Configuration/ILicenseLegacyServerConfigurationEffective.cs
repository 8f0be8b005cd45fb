namespace PellaRix
{
    public interface ILicenseLegacyServerConfigurationEffective : ILicenseLegacyServerConfiguration
    {

        /// <summary>
        /// This is the only member added over ILicenseLegacyServerConfiguration.
        /// </summary>
        void UpdateSettings();

    } // End of Interface ILicenseLegacyServerConfigurationEffective

} // End of Namespace for PellaRix
