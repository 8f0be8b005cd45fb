using System;
using System.ComponentModel.DataAnnotations;
using System.IO;
using PellaRix;

namespace IxteNix;

/// <summary>
/// Representation of the JSON object in app settings file, which is containing all basic settings for
/// this application.
/// </summary>
public class LicenseLegacyServerConfiguration : ILicenseLegacyServerConfiguration
{
    /// <summary>
    /// Specifies the name of the configuration section in the root configuration object,
    /// where settings for this class are located.
    /// </summary>
    public const string ConfigurationSection = "IxteNix";

    /// <summary>
    /// Range validation fills {0} with the member name and {1}-{2} with the bounds, for example
    /// 00:00:00-08:00:00 for ClientTolerancePeriod.
    /// </summary>
    private const string ValidationRangeErrorMessage = "LicenseProviderConfiguration member {0} is out of range {1}-{2}";
    /// <summary>
    /// MinLength validation fills {0} with the member name and {1} with the required length, which
    /// is 6 for LicenseFilesFolderPath.
    /// </summary>
    private const string ValidationMinLengthErrorMessage = "LicenseProviderConfiguration member {0} does not rich minimal length {1}";


    /// <inheritdoc />
    public virtual bool IsLegacyServerEnabled { get; set; } = true;

    /// <inheritdoc />
    [MinLength(6, ErrorMessage =ValidationMinLengthErrorMessage)]
    public virtual string LicenseFilesFolderPath { get; set; } =
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"OBTETRA\LicenseManager\ElvoRix");

    /// <inheritdoc />
    [Range(typeof(TimeSpan), "00:00:00", "08:00:00", ErrorMessage = ValidationRangeErrorMessage)]
    public virtual TimeSpan ClientTolerancePeriod { get; } = TimeSpan.FromSeconds(0);
}
