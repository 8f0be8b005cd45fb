using System;
using System.Linq;
using PellaRix;

namespace IxteNix;

/// <summary>
/// Class defining configuration for the application, which is combined from different configuration data sources
/// with the strict priorities.
/// </summary>
/// <remarks>
/// Effective settings are loaded from the storage when the instance is created and refreshed by <see cref="UpdateSettings"/>.
/// </remarks>
public class LicenseLegacyServerConfigurationEffective : ILicenseLegacyServerConfigurationEffective
{
    /// <inheritdoc />
    public LicenseLegacyServerConfigurationEffective(Microsoft.Extensions.Options.IOptions<LicenseLegacyServerConfiguration> configuration, ILicenseSettingsStore storage)
    {
        // Value is read once here, but the exposed values come from the settings loaded from
        // Storage, not from this object.
        this.Configuration = configuration.Value;
        this.Storage = storage;

        // Must come after the Storage assignment because it calls LoadSettings. Until it runs,
        // Settings is null and the forwarding properties throw. An override runs before a derived
        // constructor body.
        this.UpdateSettings();
    }

    /// <inheritdoc />
    public ILicenseLegacyServerConfiguration Configuration { get; }

    /// <inheritdoc />
    public ILicenseSettingsStore Storage { get; }

    /// <inheritdoc />
    public ILicenseLegacyServerSettings Settings { get; protected set; }


    /// <inheritdoc />
    public bool IsLegacyServerEnabled => Settings.IsLegacyServerEnabled;
    /// <inheritdoc />
    public string LicenseFilesFolderPath => Settings.LicenseFilesFolderPath;
    /// <inheritdoc />
    public TimeSpan ClientTolerancePeriod => Settings.ClientTolerancePeriod;


    /// <inheritdoc />
    public virtual void UpdateSettings() => this.Settings = this.Storage.LoadSettings();
}
