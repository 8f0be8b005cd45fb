namespace PellaRix
{
    /// <summary>
    /// It declares the same members as ILicenseLegacyServerConfiguration but does not inherit from
    /// it.
    /// </summary>
    public interface ILicenseLegacyServerSettings
    {

    bool IsLegacyServerEnabled { get; }

    string LicenseFilesFolderPath { get; }

    System.TimeSpan ClientTolerancePeriod { get; }

    } // End of Interface ILicenseLegacyServerSettings

} // End of Namespace for PellaRix
