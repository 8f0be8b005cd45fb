/*
 * Wraps the settings object of one tailoring template and exposes typed licensing options read
 * from it by dotted key. Each getter passes its key, two bounds and the caller's default to
 * ConfigNode.ToInteger or ToBoolean. The duration getters convert to whole seconds on the way in
 * and back to TimeSpan on the way out.
 */
using Newtonsoft.Json.Linq;
using System;

#nullable enable

namespace PellaRix
{
	public class LicenseTailoring : ConfigNode, ILicenseTailoring
	{
		public LicenseTailoring(JObject jRoot, string licenseID) : base(jRoot) => this.LicenseID = licenseID;

		public string LicenseID
		{
			get;
		}

		/// <summary>
		/// The bounds are 0 and 5,184,000 seconds (60 days). The default's TotalSeconds is cast to
		/// int, so a default of 1.5 s is passed as 1.
		/// </summary>
		public TimeSpan GetPrinterOverUseGracePeriod(TimeSpan tsDefVal)
			=> TimeSpan.FromSeconds(ToInteger("Licensing.PrinterOveruse.GracePeriod", 0, (int)TimeSpan.FromDays(60).TotalSeconds, (int)tsDefVal.TotalSeconds));

		/// <summary>
		/// The bounds here are 60 seconds (1 minute) and 1,296,000 seconds (15 days), the same as
		/// the EOutput compliant period.
		/// </summary>
		public TimeSpan GetPrinterOverUseCompliantPeriod(TimeSpan tsDefVal)
			=> TimeSpan.FromSeconds(ToInteger("Licensing.PrinterOveruse.CompliantPeriod", (int)TimeSpan.FromMinutes(1).TotalSeconds, (int)TimeSpan.FromDays(15).TotalSeconds, (int)tsDefVal.TotalSeconds));

		public TimeSpan GetEOutputOverUseGracePeriod(TimeSpan tsDefVal)
			=> TimeSpan.FromSeconds(ToInteger("Licensing.EOutputOveruse.GracePeriod", 0, (int)TimeSpan.FromDays(60).TotalSeconds, (int)tsDefVal.TotalSeconds));

		public TimeSpan GetEOutputOverUseCompliantPeriod(TimeSpan tsDefVal)
			=> TimeSpan.FromSeconds(ToInteger("Licensing.EOutputOveruse.CompliantPeriod", (int)TimeSpan.FromMinutes(1).TotalSeconds, (int)TimeSpan.FromDays(15).TotalSeconds, (int)tsDefVal.TotalSeconds));

		public int GetEOutputMaxConsumptionMultiplier(int defVal)
			=> ToInteger("Licensing.EOutput.MaxConsumptionMultiplier", 1, 100000, defVal);

		public bool GetClientTolerancePeriodExtended(bool bDefVal)
			=> ToBoolean("Licensing.ClientTolerancePeriodExtended", bDefVal);

		/// <summary>
		/// The bounds here are 300 seconds (5 minutes) and 86,400 seconds (1 day).
		/// </summary>
		public TimeSpan GetInactiveUserThreshold(TimeSpan tsDefVal)
			=> TimeSpan.FromSeconds(ToInteger("Licensing.InactiveUserRelease.Threshold", (int)TimeSpan.FromMinutes(5).TotalSeconds, (int)TimeSpan.FromDays(1).TotalSeconds, (int)tsDefVal.TotalSeconds));

		public bool IsFlexibleLicenseStorageIntegrity(bool bDefVal) => this.ToBoolean("Licensing.EnabledFlexibleLicenseStorageIntegrity", bDefVal);
	}
}
