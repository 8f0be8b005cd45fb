using System;

namespace PellaRix
{
    /// <summary>
    /// PortNumber, UseHttps and SslCertificate are repeated on ILicenseServerSettings, which does
    /// not derive from this.
    /// </summary>
    public interface ILicenseServerConfiguration
    {

        string AppDataFolderPath { get; }

        int PortNumber { get; }

        TimeSpan BackgroundProcessingPeriod { get; }

        int LogDaysPreserved { get; }

        bool UseHttps { get; }

        string SslCertificate { get; }

    }// End of Interface ILicenseServerConfiguration

} // End of Namespace for PellaRix
