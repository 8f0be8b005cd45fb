/*
 * Settable property bag behind ILicenseLegacyServerSettings: an enable flag, a folder path and a
 * tolerance period, none of them validated.
 */
using System;
using PellaRix;

namespace IxteNix
{
	public class LicenseLegacyServerSettings : ILicenseLegacyServerSettings
	{
		#region ILicenseLegacyServerSettings Members


		public bool IsLegacyServerEnabled { get; set; }


		public string LicenseFilesFolderPath { get; set; }

		public TimeSpan ClientTolerancePeriod { get; set; }

		#endregion
	}
}
