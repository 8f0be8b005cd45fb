using System;

namespace PellaRix
{
    /// <summary>
    /// This is the read-only view; ILicenseProviderConfigurationEffective adds a settable
    /// IsDirectInterfaceEnabled and UpdateSettings.
    /// </summary>
    public interface ILicenseProviderConfiguration
    {

        string LicenseProviderID { get; }

        /// <summary>
        /// This member and ClientTolerancePeriod, DonglePort, IsInactiveUserReleaseEnabled and
        /// InactiveUserThreshold are also declared on ILicenseProviderSettings, and neither
        /// interface inherits from the other.
        /// </summary>
        TimeSpan DongleCheckStartupDelay { get; }

        TimeSpan DongleCheckPeriod { get; }

        /// <summary>
        /// How often to perform an actual hardware check and release abondoned licenses
        /// if we are using a network, otherwise the check is a no op
        /// </summary>
        TimeSpan LicenseResourceCheckPeriod { get; }

        /// <summary>
        /// How long after a connection has gone inactive before a license is reused
        /// </summary>
        TimeSpan ClientTolerancePeriod { get; }

        /// <summary>
        /// How often to perform cleanup of abandoned licenses that remained in use, despite having no associated connections
        /// </summary>
        TimeSpan AbandonedLicenseCleanupPeriod { get; }

        /// <summary>
        /// Which dongle port to access
        /// </summary>
        string DonglePort { get; }

        /// <summary>
        /// Whether or not connections that were inactive for more than a specified period of time
        /// need to be reestablished again periodically so that the customer is not charged for unused licenses.
        /// There is one drawback to enabling this setting though and that is if a user goes to lunch for an hour
        /// and you have a tight grace period, the user may return and discover that the license was taken away without proper notification
        /// </summary>
        bool IsInactiveUserReleaseEnabled { get; }

        /// <summary>
        /// If the above is true then this constant specifies the maximum period of time the connection can be inactive
        /// before being forced to close and re-open again, which add an overhead on a re-initialize all client calls.
        /// Note that the grace period is added to this to account for user possibly being stopped by a modal dialog
        /// Set to 1 minute or higher
        /// </summary>
        TimeSpan InactiveUserThreshold { get; }

        /// <summary>
        /// The weight and penalty values are plain ints, and this interface sets no range on them.
        /// </summary>
        int LicenseWeightVersion { get; }

        int LicensePreferencePenaltyVersion { get; }

        int LicensePreferencePenaltyReference { get; }

        int LicensePreferencePenaltyLocale { get; }

        /// <summary>
        /// This is a plain int count with no range stated here.
        /// </summary>
        int LicensesDepletionWarningThreshold { get; }

        /// <summary>
        /// Non-zero value enforces a specific client version request over the network,
        /// such as 10000 or 20000, etc. Zero value means anyu client is allowed to connect.
        /// </summary>
        int ClientVersion { get; }

        /// <summary>
        /// Optional explicit check-in designtation during which the client automatically 
        /// extends the timer if post-processing operations are performed
        /// </summary>
        bool IsExplicitCheckInEnabled { get; }

        /// <summary>
        /// Checks if direct interface is enabled to connect directly to the license
        /// provider to enforce real-time license control without a dependency
        /// on the server to control the live license
        /// </summary>
        bool IsDirectInterfaceEnabled { get; }

        /// <summary>
        /// AppDataFolderPath is also declared on ILicenseServerConfiguration, and the two
        /// interfaces share no base.
        /// </summary>
        string AppDataFolderPath { get; }

        string RegistryKeyPath { get; }

        /// <summary>
        /// Gets the cool off period in case the service had been suspended (lid closed), for example.
        /// While suspended, the system is frozen, and waking up it takes a lot of time, during which,
        /// the clients are like to time out, and when waking up after being suspended, the system should suspend the
        /// license clean-up procedure for some time, which is defined by this parameter here.
        /// </summary>

        TimeSpan SuspendLicenseCleanupAfterPowerResumePeriod { get; }

    } // end of public interface ILicenseProviderConfiguration

} // end of namespace PellaRix
