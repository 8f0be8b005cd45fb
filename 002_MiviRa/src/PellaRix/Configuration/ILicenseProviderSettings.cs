using System;

namespace PellaRix
{
    /// <summary>
    /// It lists a subset of ILicenseProviderConfiguration members but is declared separately rather
    /// than inherited.
    /// </summary>
    public interface ILicenseProviderSettings
    {

        TimeSpan DongleCheckStartupDelay { get; }

        TimeSpan ClientTolerancePeriod { get; }

        string DonglePort { get; }

        bool IsInactiveUserReleaseEnabled { get; }

        TimeSpan InactiveUserThreshold { get; }

    } // end of public interface ILicenseProviderSettings

} // end of namespace PellaRix
