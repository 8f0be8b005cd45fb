namespace PellaRix
{
    using System;

    public interface ILicenseServerConfiguration
    {
        string AppDataFolderPath { get; }
        // Port number where the server component listens for client connections
        int PortNumber { get; }
        TimeSpan BackgroundProcessingPeriod { get; }
        // How many days should the log contain e.g. 7 days
        int LogDaysPreserved { get; }
        bool UseHttps { get; }
        string SslCertificate { get; }
    }

    /// <summary>
    /// UpdateSettings refreshes the values, so a PortNumber or UseHttps value read earlier can
    /// differ from the current one.
    /// </summary>
    public interface ILicenseServerConfigurationEffective : ILicenseServerConfiguration
    {
        void UpdateSettings();
    }

    /// <summary>
    /// The subset that describes the listening endpoint only.
    /// </summary>
    public interface ILicenseServerSettings
    {
        // Port number where the server component listens for client connections
        int PortNumber { get; }
        bool UseHttps { get; }
        string SslCertificate { get; }
    }
}
