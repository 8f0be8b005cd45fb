/*
 * Presents one view of the provider configuration by merging the fixed options with per-provider
 * settings from a ProviderSettingsStorage. The constructor takes the options value once and then
 * loads Settings for the configured LicenseProviderID. Five members read that snapshot: the
 * startup delay, client tolerance, dongle port, inactive-user release flag and threshold. All
 * other members forward to Configuration. Settings does not refresh by itself, so after the stored
 * values change, UpdateSettings must be called before these members reflect them.
 */
using Microsoft.Extensions.Options;

using System;

using PellaRix;

namespace CalviVia
{
	public class LicenseProviderConfigurationEffective : ILicenseProviderConfigurationEffective
	{
		public LicenseProviderConfigurationEffective(IOptions<LicenseProviderConfiguration> configuration, ProviderSettingsStorage storage)
		{
			Configuration = configuration.Value;
			Storage = storage;

			// This must run here, because the Settings-backed getters would otherwise dereference
			// a null Settings.
			UpdateSettings();
		}

		public ILicenseProviderConfiguration Configuration { get; }
		public ProviderSettingsStorage Storage { get; }
		public ILicenseProviderSettings Settings { get; protected set; }

		public string LicenseProviderID { get { return Configuration.LicenseProviderID; } }
		public TimeSpan DongleCheckStartupDelay { get { return Settings.DongleCheckStartupDelay; } }
		public TimeSpan DongleCheckPeriod { get { return Configuration.DongleCheckPeriod; } }
		public TimeSpan LicenseResourceCheckPeriod { get { return Configuration.LicenseResourceCheckPeriod; } }
		public TimeSpan ClientTolerancePeriod { get { return Settings.ClientTolerancePeriod; } }
		/// <summary>
		/// This combines the configured cleanup period with the stored tolerance period, not the
		/// configured one.
		/// </summary>
		public TimeSpan AbandonedLicenseCleanupPeriod { get { return LicenseBase.ReadDuration(Configuration.AbandonedLicenseCleanupPeriod, ClientTolerancePeriod); } }
		public string DonglePort { get { return Settings.DonglePort; } }
		public bool IsInactiveUserReleaseEnabled { get { return Settings.IsInactiveUserReleaseEnabled; } }
		public TimeSpan InactiveUserThreshold { get { return Settings.InactiveUserThreshold; } }
		public int LicenseWeightVersion { get { return Configuration.LicenseWeightVersion; } }
		public int LicensePreferencePenaltyVersion { get { return Configuration.LicensePreferencePenaltyVersion; } }
		public int LicensePreferencePenaltyReference { get { return Configuration.LicensePreferencePenaltyReference; } }
		public int LicensePreferencePenaltyLocale { get { return Configuration.LicensePreferencePenaltyLocale; } }
		public int LicensesDepletionWarningThreshold { get { return Configuration.LicensesDepletionWarningThreshold; } }
		public int ClientVersion { get { return Configuration.ClientVersion; } }
		public bool IsExplicitCheckInEnabled { get { return Configuration.IsExplicitCheckInEnabled; } }
		/// <summary>
		/// This is its own settable flag, defaulting to false and independent of
		/// Configuration.IsDirectInterfaceEnabled.
		/// </summary>
		public bool IsDirectInterfaceEnabled { get; set; } = false;
		public string AppDataFolderPath { get { return Configuration.AppDataFolderPath; } }
		public string RegistryKeyPath { get { return Configuration.RegistryKeyPath; } }
		public TimeSpan SuspendLicenseCleanupAfterPowerResumePeriod { get { return Configuration.SuspendLicenseCleanupAfterPowerResumePeriod; } }

		/// <summary>
		/// Replaces Settings with a new object from storage, so a caller that kept the old Settings
		/// reference still sees the old values.
		/// </summary>
		public virtual void UpdateSettings()
		{
			Settings = Storage.GetSettings(Configuration.LicenseProviderID);
		}

	}
}
