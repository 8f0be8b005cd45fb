/*
 * A plain carrier for the five per-provider values that ElvoRixLicenseProvider reads from and
 * writes to its store, and that LicenseProviderConfigurationEffective exposes.
 */
using System;
using System.ComponentModel.DataAnnotations;

using PellaRix;

namespace CalviVia
{
	public class LicenseProviderSettings : ILicenseProviderSettings
	{
		public TimeSpan DongleCheckStartupDelay { get; set; }
		public TimeSpan ClientTolerancePeriod { get; set; }
		public string DonglePort { get; set; }
		public bool IsInactiveUserReleaseEnabled { get; set; }
		public TimeSpan InactiveUserThreshold { get; set; }
	}
}
