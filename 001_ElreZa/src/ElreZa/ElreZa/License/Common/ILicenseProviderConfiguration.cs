using System;

namespace PellaRix
{
    public interface ILicenseProviderConfiguration
    {
        // This is a unique identifier used for differentiation within the system
        string LicenseProviderID { get; }

        ///////////////////////////////////////////////////////////////
        // Dongle related settings
        // Initial delay between process startup and first dongle scan
        TimeSpan DongleCheckStartupDelay { get; }
        // Delay between two dongle scans
        TimeSpan DongleCheckPeriod { get; }
        // Delay between two scans for local and license server resources
        TimeSpan LicenseResourceCheckPeriod { get; }
        // Time after which the lost license becames available to other users
        // (depends on heart-beat in license usage).
        TimeSpan ClientTolerancePeriod { get; }
        TimeSpan AbandonedLicenseCleanupPeriod { get; }
        // NetPort for dongle detection
        string DonglePort { get; }
        // Should a user without legit heartbeat be removed from netkey usage
        bool IsInactiveUserReleaseEnabled { get; }
        // Period after which a netkey user is removed if no legit heartbeat is received
        TimeSpan InactiveUserThreshold { get; }
        int LicenseWeightVersion { get; }
        int LicensePreferencePenaltyVersion { get; }
        int LicensePreferencePenaltyReference { get; }
        int LicensePreferencePenaltyLocale { get; }
        // Percentage of available login that warrants a log entry.
        int LicensesDepletionWarningThreshold { get; }
        int ClientVersion { get; }
        bool IsExplicitCheckInEnabled { get; }
        bool IsDirectInterfaceEnabled { get; }
        string AppDataFolderPath { get; } 
        string RegistryKeyPath { get; }
        TimeSpan SuspendLicenseCleanupAfterPowerResumePeriod { get; }
    }

    /// <summary>
    /// IsDirectInterfaceEnabled hides the base property. A reference typed as
    /// ILicenseProviderConfiguration reads the base getter, which matches this setter only when the
    /// class backs both with one member.
    /// </summary>
    public interface ILicenseProviderConfigurationEffective : ILicenseProviderConfiguration
    {
        // For a license server to enable direct communication to license provider
        new bool IsDirectInterfaceEnabled { get; set; }
        void UpdateSettings();
    }

    /// <summary>
    /// A subset of the provider configuration. Members share names and types with
    /// ILicenseProviderConfiguration, so one class can implement both.
    /// </summary>
    public interface ILicenseProviderSettings
    {
        // Initial delay between process startup and first dongle scan
        TimeSpan DongleCheckStartupDelay { get; }

        // Time after which the lost license becames available to other users
        // (depends on heart-beat in license usage).
        TimeSpan ClientTolerancePeriod { get; }

        // NetPort for dongle detection
        string DonglePort { get; }

        // Should a user without legit heartbeat be removed from netkey usage
        bool IsInactiveUserReleaseEnabled { get; }
        // Period after which a netkey user is removed if no legit heartbeat is received
        TimeSpan InactiveUserThreshold { get; }
    }

    /// <summary>
    /// Values are explicit and start at zero, so an unset field reads as User.
    /// </summary>
    public enum LicenseResourceType
    {
        User = 0,
        Printer = 1,
        EOutput = 2
    }
}
