/*
 * Settable property bag behind ILicenseProviderSettings, plus two static tolerance caps of 8 and
 * 72 hours that the Minutes properties expose as whole minutes.
 */
using System;
using PellaRix;

namespace CalviVia
{
	public class LicenseProviderSettings : ILicenseProviderSettings
	{
		#region ILicenseProviderSettings Members
		/// <summary>
		/// A public mutable static, so a new value is seen by every later read of
		/// MaxClientTolerancePeriodMinutes.
		/// </summary>
		public static TimeSpan MaxClientTolerancePeriod = TimeSpan.FromHours(8);

		public static int MaxClientTolerancePeriodMinutes
		{
			get
			{
				// The int cast truncates: 8 hours gives 480, and any fractional minute is dropped.
				return (int)MaxClientTolerancePeriod.TotalMinutes;
			}
		}

		public static TimeSpan MaxClientTolerancePeriodExt = TimeSpan.FromHours(72);

		public static int MaxClientTolerancePeriodExtMinutes
		{
			get
			{
				return (int)MaxClientTolerancePeriodExt.TotalMinutes;
			}
		}

		public TimeSpan DongleCheckStartupDelay { get; set; }

		public TimeSpan ClientTolerancePeriod { get; set; }


		public string DonglePort { get; set; }


		public bool IsInactiveUserReleaseEnabled { get; set; } 
		public TimeSpan InactiveUserThreshold { get; set; }

		#endregion
	}
}
