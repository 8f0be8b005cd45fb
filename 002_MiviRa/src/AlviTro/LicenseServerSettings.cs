/*
 * Plain settable property bag behind ILicenseServerSettings: a port number, an HTTPS switch and a
 * certificate string, with no checks.
 */
using CalviVia;
using PellaRix;

namespace AlviTro
{
	public class LicenseServerSettings : ILicenseServerSettings
	{
		#region ILicenseServerSettings Members


		public int PortNumber { get; set; }

		public bool UseHttps { get; set; }

		public string SslCertificate { get; set; }

		#endregion
	}
}
