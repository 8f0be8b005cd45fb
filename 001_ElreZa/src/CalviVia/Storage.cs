using Microsoft.Extensions.Options;

using System;
using System.Collections.Generic;
using System.Linq;

using CalviVia;
using PellaRix;

public class ElvoRixLicenseProvider : DeferredReportBase, ProviderSettingsStorage
{
	#region LicenseProvider
	public const string SettingsSectionName = "LicenseProviderElvoRixSettings";
	public const string DongleCheckStartupDelayKey = "DongleCheckStartupDelay";
	public const string ClientTolerancePeriodKey = "ClientTolerancePeriod";
	public const string DonglePortKey = "DonglePort";
	public const string IsInactiveUserReleaseEnabledKey = "IsInactiveUserReleaseEnabled";
	public const string InactiveUserThresholdKey = "InactiveUserThreshold";
	#endregion LicenseProvider

	private readonly ILicenseProviderConfiguration LicenseProviderConfiguration;

	public ElvoRixLicenseProvider(ConfigStore store, IOptions<LicenseProviderConfiguration> configuration, IExpirable clock)
			: base(store, clock, "CalviVia")
	{
		LicenseProviderConfiguration = configuration.Value;
	}

	#region LicenseProvider
	public ILicenseProviderConfiguration ProviderConfiguration { get { return LicenseProviderConfiguration; } }

	public virtual ILicenseProviderSettings CreateSettingsSnapshot()
	{
		return new LicenseProviderSettings()
		{
			DongleCheckStartupDelay = ProviderConfiguration.DongleCheckStartupDelay,
			ClientTolerancePeriod = ProviderConfiguration.ClientTolerancePeriod,
			DonglePort = ProviderConfiguration.DonglePort,
			IsInactiveUserReleaseEnabled = ProviderConfiguration.IsInactiveUserReleaseEnabled,
			InactiveUserThreshold = ProviderConfiguration.InactiveUserThreshold
		};
	}

	public virtual ILicenseProviderSettings GetSettings(string licenseProviderID)
	{
		EnsureSaved();
		return new LicenseProviderSettings()
		{
			DongleCheckStartupDelay = StoreExtensions.ReadTimeSpan(Store, SettingsSectionName, licenseProviderID, DongleCheckStartupDelayKey, () => ProviderConfiguration.DongleCheckStartupDelay),
			ClientTolerancePeriod = StoreExtensions.ReadTimeSpan(Store, SettingsSectionName, licenseProviderID, ClientTolerancePeriodKey, () => ProviderConfiguration.ClientTolerancePeriod),
			DonglePort = Store.ReadString(SettingsSectionName, licenseProviderID, DonglePortKey, () => ProviderConfiguration.DonglePort),
			IsInactiveUserReleaseEnabled = StoreExtensions.ReadBoolean(Store, SettingsSectionName, licenseProviderID, IsInactiveUserReleaseEnabledKey, () => ProviderConfiguration.IsInactiveUserReleaseEnabled),
			InactiveUserThreshold = StoreExtensions.ReadTimeSpan(Store, SettingsSectionName, licenseProviderID, InactiveUserThresholdKey, () => ProviderConfiguration.InactiveUserThreshold)
		};
	}

	public virtual void SaveSettings(string licenseProviderID, ILicenseProviderSettings providerSettings)
	{
		EnsureSaved();
		StoreExtensions.WriteTimeSpan(Store, SettingsSectionName, licenseProviderID, DongleCheckStartupDelayKey, providerSettings.DongleCheckStartupDelay);
		StoreExtensions.WriteTimeSpan(Store, SettingsSectionName, licenseProviderID, ClientTolerancePeriodKey, providerSettings.ClientTolerancePeriod);
		Store.WriteString(SettingsSectionName, licenseProviderID, DonglePortKey, providerSettings.DonglePort);
		StoreExtensions.WriteBoolean(Store, SettingsSectionName, licenseProviderID, IsInactiveUserReleaseEnabledKey, providerSettings.IsInactiveUserReleaseEnabled);
		StoreExtensions.WriteTimeSpan(Store, SettingsSectionName, licenseProviderID, InactiveUserThresholdKey, providerSettings.InactiveUserThreshold);
	}

	public override void Save()
	{
		EnsureSaved();
		Store.Register(storageKey, ProviderConfiguration.LicenseProviderID);
	}

	protected override IEnumerable<(string, Func<IEnumerable<(string, string, string)>>)> BuildEntries()
	{
		return new (string, Func<IEnumerable<(string, string, string)>>)[]
		{
			(ResourceStrings.GetString(2324), () => Enumerable.Empty<(string, string, string)>())
		};
	}

	#endregion LicenseProvider
}
