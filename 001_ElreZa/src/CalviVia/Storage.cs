/*
 * Keeps two kinds of data in a ConfigStore through DeferredReportBase: per-provider settings and
 * per-resource state strings. ElvoRixLicenseProvider is the ProviderSettingsStorage behind
 * LicenseProviderConfigurationEffective. It stores five values under section
 * LicenseProviderElvoRixSettings, with the provider ID as scope and a key constant per value, and
 * falls back to the options value when one is missing. LicenseProvider keeps string state under
 * section LicenseProviderState in the fixed scope Resources. Every member of either class that
 * touches Store calls EnsureSaved first, and each class declares its single section to the base
 * through BuildEntries.
 */
using Microsoft.Extensions.Options;

using System;
using System.Collections.Generic;
using System.Linq;

using CalviVia;
using PellaRix;

public class ElvoRixLicenseProvider : DeferredReportBase, ProviderSettingsStorage
{
	#region LicenseProvider
	/// <summary>
	/// Section, scope and key together address one value; for example, the dongle port of provider
	/// "CalviVia" lives at (LicenseProviderElvoRixSettings, CalviVia, DonglePort).
	/// </summary>
	public const string SettingsSectionName = "LicenseProviderElvoRixSettings";
	public const string DongleCheckStartupDelayKey = "DongleCheckStartupDelay";
	public const string ClientTolerancePeriodKey = "ClientTolerancePeriod";
	public const string DonglePortKey = "DonglePort";
	public const string IsInactiveUserReleaseEnabledKey = "IsInactiveUserReleaseEnabled";
	public const string InactiveUserThresholdKey = "InactiveUserThreshold";
	#endregion LicenseProvider

	/// <summary>
	/// The options value is captured once in the constructor and keeps serving as the fallback
	/// source for every read.
	/// </summary>
	private readonly ILicenseProviderConfiguration LicenseProviderConfiguration;

	public ElvoRixLicenseProvider(ConfigStore store, IOptions<LicenseProviderConfiguration> configuration, IExpirable clock)
			: base(store, clock, "CalviVia")
	{
		LicenseProviderConfiguration = configuration.Value;
	}

	#region LicenseProvider
	public ILicenseProviderConfiguration ProviderConfiguration { get { return LicenseProviderConfiguration; } }

	/// <summary>
	/// Builds settings from the options alone, without reading the store.
	/// </summary>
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

	/// <summary>
	/// The licenseProviderID argument, not the configured one, selects the scope, so one instance
	/// can serve several providers. Each lambda supplies the options value for its key.
	/// </summary>
	public virtual ILicenseProviderSettings GetSettings(string licenseProviderID)
	{
		EnsureSaved();
		return new LicenseProviderSettings()
		{
			DongleCheckStartupDelay = StoreExtensions.GetTimeSpan(Store, SettingsSectionName, licenseProviderID, DongleCheckStartupDelayKey, () => ProviderConfiguration.DongleCheckStartupDelay),
			ClientTolerancePeriod = StoreExtensions.GetTimeSpan(Store, SettingsSectionName, licenseProviderID, ClientTolerancePeriodKey, () => ProviderConfiguration.ClientTolerancePeriod),
			DonglePort = Store.Get(SettingsSectionName, licenseProviderID, DonglePortKey, () => ProviderConfiguration.DonglePort),
			IsInactiveUserReleaseEnabled = StoreExtensions.GetBool(Store, SettingsSectionName, licenseProviderID, IsInactiveUserReleaseEnabledKey, () => ProviderConfiguration.IsInactiveUserReleaseEnabled),
			InactiveUserThreshold = StoreExtensions.GetTimeSpan(Store, SettingsSectionName, licenseProviderID, InactiveUserThresholdKey, () => ProviderConfiguration.InactiveUserThreshold)
		};
	}

	/// <summary>
	/// Writes each field under the given provider's scope. DonglePort is already a string and goes
	/// through Store.TryAdd, while the other fields use the typed StoreExtensions setters.
	/// </summary>
	public virtual void SaveSettings(string licenseProviderID, ILicenseProviderSettings providerSettings)
	{
		EnsureSaved();
		StoreExtensions.SetTimeSpan(Store, SettingsSectionName, licenseProviderID, DongleCheckStartupDelayKey, providerSettings.DongleCheckStartupDelay);
		StoreExtensions.SetTimeSpan(Store, SettingsSectionName, licenseProviderID, ClientTolerancePeriodKey, providerSettings.ClientTolerancePeriod);
		Store.TryAdd(SettingsSectionName, licenseProviderID, DonglePortKey, providerSettings.DonglePort);
		StoreExtensions.SetBool(Store, SettingsSectionName, licenseProviderID, IsInactiveUserReleaseEnabledKey, providerSettings.IsInactiveUserReleaseEnabled);
		StoreExtensions.SetTimeSpan(Store, SettingsSectionName, licenseProviderID, InactiveUserThresholdKey, providerSettings.InactiveUserThreshold);
	}

	/// <summary>
	/// Deletes the stored scope of the configured provider ID only, after EnsureSaved; scopes
	/// written by SaveSettings for other provider IDs are not touched.
	/// </summary>
	public override void Save()
	{
		EnsureSaved();
		Store.Delete(SettingsSectionName, ProviderConfiguration.LicenseProviderID);
	}

	/// <summary>
	/// Declares the settings section to the base class, with a delegate that yields an empty
	/// sequence of triples.
	/// </summary>
	protected override IEnumerable<(string, Func<IEnumerable<(string, string, string)>>)> BuildEntries()
	{
		return new (string, Func<IEnumerable<(string, string, string)>>)[]
		{
			(SettingsSectionName, () => Enumerable.Empty<(string, string, string)>())
		};
	}

	#endregion LicenseProvider
}

/// <summary>
/// State of the licence resources of the providers (check-outs, usage, overuse), kept in the server's store by resource name
/// </summary>
public class LicenseProvider : DeferredReportBase, ILicenseHostAware
{
	public const string StateSectionName = "LicenseProviderState";
	public const string StateScope = "Resources";

	public LicenseProvider(ConfigStore store, IExpirable clock)
			: base(store, clock, "CalviVia")
	{
	}

	/// <summary>
	/// Exposes the inherited Store under another name.
	/// </summary>
	public ConfigStore RegistryStore { get { return Store; } }

	/// <summary>
	/// Returns null when the key has no stored state, because the fallback delegate yields null.
	/// </summary>
	public virtual string GetResourceState(string key)
	{
		EnsureSaved();
		return Store.Get(StateSectionName, StateScope, key, () => null);
	}

	/// <summary>
	/// All resource keys share the single Resources scope, so equal keys from different callers
	/// address the same entry.
	/// </summary>
	public virtual void SetResourceState(string key, string value)
	{
		EnsureSaved();
		Store.TryAdd(StateSectionName, StateScope, key, value);
	}

	/// <summary>
	/// Calls Store.SaveEntry for this one key in the Resources scope, after EnsureSaved.
	/// </summary>
	public virtual void Reload(string key)
	{
		EnsureSaved();
		Store.SaveEntry(StateSectionName, StateScope, key);
	}

	protected override IEnumerable<(string, Func<IEnumerable<(string, string, string)>>)> BuildEntries()
	{
		return new (string, Func<IEnumerable<(string, string, string)>>)[]
		{
			(StateSectionName, () => Enumerable.Empty<(string, string, string)>())
		};
	}
}
