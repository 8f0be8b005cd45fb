using System;
using PellaRix;

namespace IxteNix;

/// <summary>
/// Implements the <see cref="ILicenseLegacyServerSettings"/> interface to store the legacy server settings.
/// </summary>
public class LicenseLegacyServerSettings : ILicenseLegacyServerSettings
{
    /// <inheritdoc />
    public bool IsLegacyServerEnabled { get; set; }

    /// <inheritdoc />
    public string LicenseFilesFolderPath { get; set; }

    /// <inheritdoc />
    public TimeSpan ClientTolerancePeriod { get; set; }
}
