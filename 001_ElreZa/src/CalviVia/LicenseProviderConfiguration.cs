/*
 * Holds the server's tunable timings, weights, thresholds and paths, each with a default used when
 * nothing else sets it. Each bounded member carries a DataAnnotations attribute whose message
 * fills {0} with the member name and {1}, {2} with the limits. The class checks nothing itself, so
 * the bounds hold only where the options are validated. LicenseProviderConfigurationEffective and
 * ElvoRixLicenseProvider receive an instance through IOptions.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.IO;

using PellaRix;

namespace CalviVia
{
	/* LicenseProviderConfiguration
	 * Тонкая настройка сервера.
	 */
	public class LicenseProviderConfiguration : ILicenseProviderConfiguration
	{
		/// <summary>
		/// Also serves as the default LicenseProviderID; the store classes hand the same text
		/// "CalviVia" to DeferredReportBase.
		/// </summary>
		public const string ConfigurationSection = "CalviVia";
		private const string ValidationRangeErrorMessage = "LicenseProviderConfiguration member {0} is out of range {1}-{2}";
		private const string ValidationMinLengthErrorMessage = "LicenseProviderConfiguration member {0} does not rich minimal length {1}";
		/// <summary>
		/// This attribute belongs to LicenseProviderID below; its default "CalviVia" has 8
		/// characters, so it meets the minimum of 6.
		/// </summary>
		[MinLength(6, ErrorMessage = ValidationMinLengthErrorMessage)]

		public virtual string LicenseProviderID { get; set; } = ConfigurationSection;

		/// <summary>
		/// The effective configuration reads this value from the stored settings, so here it only
		/// serves as the fallback when the store has no value for the provider.
		/// </summary>
		[Range(typeof(TimeSpan), "00:00:00", "02:00:00", ErrorMessage = ValidationRangeErrorMessage)]
		public virtual TimeSpan DongleCheckStartupDelay { get; set; } = TimeSpan.FromSeconds(0);

		[Range(typeof(TimeSpan), "00:00:10", "00:10:00", ErrorMessage = ValidationRangeErrorMessage)]
		public virtual TimeSpan DongleCheckPeriod { get; set; } = TimeSpan.FromSeconds(30);

		[Range(typeof(TimeSpan), "00:00:10", "00:05:00", ErrorMessage = ValidationRangeErrorMessage)]
		public virtual TimeSpan LicenseResourceCheckPeriod { get; set; } = TimeSpan.FromSeconds(120);

		/// <summary>
		/// Like the startup delay, this is a fallback behind the stored settings; the stored value
		/// also feeds the derived AbandonedLicenseCleanupPeriod.
		/// </summary>
		[Range(typeof(TimeSpan), "00:00:00", "08:00:00", ErrorMessage = ValidationRangeErrorMessage)]
		public virtual TimeSpan ClientTolerancePeriod { get; set; } = TimeSpan.FromMinutes(0);

		/// <summary>
		/// The effective value is not this number itself but LicenseBase.ReadDuration applied to it
		/// and the effective ClientTolerancePeriod.
		/// </summary>
		[Range(typeof(TimeSpan), "00:01:00", "08:10:00", ErrorMessage = ValidationRangeErrorMessage)]
		public virtual TimeSpan AbandonedLicenseCleanupPeriod { get; set; } = TimeSpan.FromSeconds(80);

		/// <summary>
		/// The default is "AUTO"; the attribute only rejects an empty string.
		/// </summary>
		[MinLength(1, ErrorMessage = ValidationMinLengthErrorMessage)]
		public virtual String DonglePort { get; set; } = "AUTO";

		[Range(typeof(TimeSpan), "02:00:00", "24:00:00", ErrorMessage = ValidationRangeErrorMessage)]
		public virtual TimeSpan InactiveUserThreshold { get; set; } = TimeSpan.FromHours(4.0);

		/// <summary>
		/// Range bounds are inclusive, so both 1 and 10000 pass.
		/// </summary>
		[Range(1, 10000, ErrorMessage = ValidationRangeErrorMessage)]
		public int LicenseWeightVersion { get; set; } = 10;

		[Range(1, 10000, ErrorMessage = ValidationRangeErrorMessage)]
		public int LicensePreferencePenaltyVersion { get; set; } = 1000;

		[Range(1, 10000, ErrorMessage = ValidationRangeErrorMessage)]
		public int LicensePreferencePenaltyReference { get; set; } = 1000;

		[Range(1, 10000, ErrorMessage = ValidationRangeErrorMessage)]
		public int LicensePreferencePenaltyLocale { get; set; } = 1000;

		[Range(0, 100, ErrorMessage = ValidationRangeErrorMessage)]
		public int LicensesDepletionWarningThreshold { get; set; } = 10;

		/// <summary>
		/// It has no setter, so configuration cannot change it and it stays true.
		/// </summary>
		public bool IsExplicitCheckInEnabled { get; } = true;

		/// <summary>
		/// The setter is protected, so only a subclass can replace this path under the machine-wide
		/// application data folder.
		/// </summary>
		public string AppDataFolderPath { get; protected set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"OBTETRA\WebLicenseServer");

		[Range(typeof(TimeSpan), "00:00:00", "00:10:00", ErrorMessage = ValidationRangeErrorMessage)]
		public TimeSpan SuspendLicenseCleanupAfterPowerResumePeriod { get; set; } = TimeSpan.FromMinutes(4);

		public virtual bool IsInactiveUserReleaseEnabled { get; set; } = false;

		public int ClientVersion { get; set; } = 0;
		public bool IsDirectInterfaceEnabled { get; } = false;

		/// <summary>
		/// This is computed from a constant on each read and cannot be configured.
		/// </summary>
		public string RegistryKeyPath { get { return @"SOFTWARE\Fenritor.Applications\WebLicenseServer"; } }
	}
}
