using System;
using System.Collections.Generic;
using System.Linq;
using PellaRix;
using IxteNix;

/// <summary>
/// Implements the <see cref="ILicenseSettingsStore"/> interface by using the <see cref="ConfigStore"/> instance
/// to store the legacy server settings.
/// </summary>
public class LegacyServerSettingsStorage : DeferredReportBase, ILicenseSettingsStore
{
    /// <summary>
    /// Name of the settings section.
    /// </summary>
    public const string SettingsSectionName = "LegacyServerSettings";

    /// <summary>
    /// Routing key component delimiter.
    /// </summary>
    public const string KeySeparator = "_";

    /// <summary>
    /// Tag for the setting.
    /// </summary>
    public const string IsLegacyServerEnabledKey = "IsLegacyServerEnabled";

    /// <summary>
    /// Tag for the setting.
    /// </summary>
    public const string LicenseFilesFolderPathKey = "LicenseFilesFolderPath";

    /// <summary>
    /// Tag for the setting.
    /// </summary>
    public const string ClientTolerancePeriodKey = "ClientTolerancePeriod";

    private readonly PellaRix.ILicenseLegacyServerConfiguration legacyConfiguration;

    /// <summary>Initializes a new instance of the <see cref="LegacyServerSettingsStorage"/> class.</summary>
    /// <param name="database">Database abstraction instance.</param>
    /// <param name="configuration">Configuration coming from the basic application configuration.</param>
    /// <param name="logger">Logging agent.</param>
    public LegacyServerSettingsStorage(ConfigStore database, Microsoft.Extensions.Options.IOptions<LicenseLegacyServerConfiguration> configuration, IExpirable logger) : base(database, logger, SettingsSectionName)
    {
        this.legacyConfiguration = configuration.Value;
    }

    /// <inheritdoc />
    public PellaRix.ILicenseLegacyServerConfiguration Configuration => this.legacyConfiguration;

    /// <inheritdoc />
    public virtual PellaRix.ILicenseLegacyServerSettings CreateSnapshot() => new LicenseLegacyServerSettings
    {
        IsLegacyServerEnabled = this.Configuration.IsLegacyServerEnabled,
        LicenseFilesFolderPath = this.Configuration.LicenseFilesFolderPath,
        ClientTolerancePeriod = this.Configuration.ClientTolerancePeriod
    };

    /// <inheritdoc />
    public virtual PellaRix.ILicenseLegacyServerSettings LoadSettings()
    {
        this.EnsureSaved();

        return new LicenseLegacyServerSettings
        {
            IsLegacyServerEnabled = StoreExtensions.GetBool(this.Store, SettingsSectionName, KeySeparator, IsLegacyServerEnabledKey, new Func<bool>(this.GetDefaultIsLegacyServerEnabled)),
            LicenseFilesFolderPath = this.Store.Get(SettingsSectionName, KeySeparator, LicenseFilesFolderPathKey, new Func<string>(this.GetDefaultLicenseFilesFolderPath)),
            ClientTolerancePeriod = StoreExtensions.GetTimeSpan(this.Store, SettingsSectionName, KeySeparator, ClientTolerancePeriodKey, new Func<System.TimeSpan>(this.GetDefaultClientTolerancePeriod)),
        };
    }

    /// <inheritdoc />
    public virtual void SaveSettings(PellaRix.ILicenseLegacyServerSettings settings)
    {
        this.EnsureSaved();

        StoreExtensions.SetBool(this.Store, SettingsSectionName, KeySeparator, IsLegacyServerEnabledKey, settings.IsLegacyServerEnabled);
        this.Store.TryAdd(SettingsSectionName, KeySeparator, LicenseFilesFolderPathKey, settings.LicenseFilesFolderPath);
        StoreExtensions.SetTimeSpan(this.Store, SettingsSectionName, KeySeparator, ClientTolerancePeriodKey, settings.ClientTolerancePeriod);
    }

    protected override IEnumerable<(string, Func<IEnumerable<(string, string, string)>>)> BuildEntries() =>
    [
        (SettingsSectionName, () => { return Enumerable.Empty<(string,string,string)>(); }),
    ];

    private bool GetDefaultIsLegacyServerEnabled() => this.Configuration.IsLegacyServerEnabled;
    private string GetDefaultLicenseFilesFolderPath() => this.Configuration.LicenseFilesFolderPath;
    private TimeSpan GetDefaultClientTolerancePeriod() => this.Configuration.ClientTolerancePeriod;
}
