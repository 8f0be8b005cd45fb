#nullable disable


namespace PellaRix
{
    /// <summary>
    /// It repeats three ILicenseServerConfiguration members without deriving from that interface.
    /// </summary>
    public interface ILicenseServerSettings
    {

        int PortNumber { get; }

        bool UseHttps { get; }

        string SslCertificate { get; }

    } // End of Interface ILicenseServerSettings

} // End of Namespace for PellaRix
