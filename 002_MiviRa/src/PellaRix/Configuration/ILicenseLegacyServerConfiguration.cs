namespace PellaRix
{
    /// <summary>
    /// The Effective variant inherits these members and adds UpdateSettings.
    /// </summary>
    public interface ILicenseLegacyServerConfiguration
    {

    bool IsLegacyServerEnabled { get; }

    string LicenseFilesFolderPath { get; }

    System.TimeSpan ClientTolerancePeriod { get; }

    } // End of Interface ILicenseLegacyServerConfiguration

} // End of Namespace for PellaRix
