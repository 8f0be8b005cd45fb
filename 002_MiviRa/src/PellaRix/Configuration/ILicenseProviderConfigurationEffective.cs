namespace PellaRix
{
    public interface ILicenseProviderConfigurationEffective : ILicenseProviderConfiguration
    {

        /// <summary>
        /// 'new' hides the inherited getter so that callers holding this interface can also set the
        /// value.
        /// </summary>
        new bool IsDirectInterfaceEnabled { get; set; }

        void UpdateSettings();

    } // end of public interface ILicenseProviderConfigurationEffective

} // end of namespace PellaRix
