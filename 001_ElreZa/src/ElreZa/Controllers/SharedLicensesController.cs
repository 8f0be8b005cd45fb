/*
 * Returns a shared file to license users by numeric resource ID, taking the license folder from an
 * INI file under common application data. A caller that sends its cached copy's CRC gets 204 if
 * the file is unchanged; unknown IDs or a missing file give 404.
 */
using System.IO;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using PellaRix;

namespace ElreZa.Controllers
{
	[ApiController]
	[Route("api1/sharedresources")]
	public class SharedLicensesController : ControllerBase
	{
        public enum SharedResourceID
        {
            GrpRghFile = 1
        }

        private readonly IServerContract _LicenseServer;
		private readonly ProviderSettingsStorage _ProviderSettingsStorage;

		public SharedLicensesController(IServerContract licenseServer, ProviderSettingsStorage providerSettingsStorage)
		{
			_LicenseServer = licenseServer;
			_ProviderSettingsStorage = providerSettingsStorage;
		}

		/// <summary>
		/// Get a license hub shared resource
		/// </summary>
		[Authorize(Policy = "LicenseUser")]
		[HttpGet("{sharedResourceID}")]
		public ActionResult GetSharedResource(int sharedResourceID, [FromQuery(Name = "crc")] uint? crcCached)
		{
            string resourcePath = null;
            // The cast accepts any integer; values without a named member, such as 7, fall to the
            // default branch and return 404.
            var resID = (SharedResourceID) sharedResourceID;
			switch (resID)
			{
				case SharedResourceID.GrpRghFile:
                    {
					    var iniFilePath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), @"OBTETRA\LicenseManager\LicenseManager.ini");
					    // If the key is missing, the empty default makes the path plain "grp.rgh",
					    // resolved against the working directory.
					    var licensePath = IniFileReader.GetKeyValue(iniFilePath, "General", "LicensePath", "");
					    resourcePath = Path.Combine(licensePath, "grp.rgh");
					    break;
				    }
				default:
					return StatusCode(404);
			}

			if (!string.IsNullOrEmpty(resourcePath) && System.IO.File.Exists(resourcePath))
			{
				var buf = System.IO.File.ReadAllBytes(resourcePath);
				// Clearing buf on a CRC match turns the reply into 204, so unchanged content is
				// not resent.
				if (crcCached != null)
				{
					var crc = new Crc32().ComputeChecksum(buf);
					if (crc == crcCached)
						buf = null;
				}
				return buf != null ? File(buf, "application/octet-stream") : StatusCode(204);
			}
			return StatusCode(404);
		}
	}
}
