using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.StaticFiles;
using PellaRix;

namespace ElreZa.Controllers
{
	[ApiController]
	[Route("api1/server")]
	public class ServerController : ControllerBase
	{
		private readonly IServerContract _LicenseServer;
		private readonly ISettingsStorage _SettingsStorage;

		public ServerController(IServerContract licenseServer, ISettingsStorage settingsStorage)
		{
			_LicenseServer = licenseServer;
			_SettingsStorage = settingsStorage;
		}

		/// <summary>
		/// Returns success status code.
		/// </summary>
		/// <returns>Ok</returns>
		[AllowAnonymous]
		[FeatureFlag(true)]
		[HttpGet]
		public ActionResult IsServerPresent()
		{
			return StatusCode(200);
		}

		/// <summary>
		/// Returns success status code if the product is supported or a fail status code otherwise.
		/// </summary>
		/// <param name="category">Product category</param>
		/// <param name="oem">OEM product id</param>
		/// <param name="version">Product version</param>
		/// <returns>Ok or the corresponding fail status code</returns>
		[AllowAnonymous]
		[FeatureFlag(true)]
		[HttpGet("productsupport")]
		public ActionResult GetProductSupport([FromQuery(Name = "category")] int category, [FromQuery(Name = "oem")] int oem, [FromQuery(Name = "version")] int version)
		{
			// The query names do not match the fields they fill: category goes to Usage, oem to
			// Version and version to EOutput. Missing query values bind as 0.
			var request = new LicenseInfo4()
			{
				Usage = category,
				Version = oem,
				EOutput = version
			};
			var isSupported = _LicenseServer.HasResource(request);
			// An unsupported product answers with a bare 404 status and no body.
			return StatusCode(isSupported ? 200 : 404);
		}

		/// <summary>
		/// Tests the server.
		/// </summary>
		/// <returns>Json test string</returns>
		[AllowAnonymous]
		[FeatureFlag(true)]
		[HttpGet("test")]
		public ActionResult GetTest()
		{
			return new JsonResult("**OK**");
		}

		/// <summary>
		/// Tests the server with a string to uppercase and back.
		/// </summary>
		/// <returns>Ok with the string converted to uppercase and back</returns>
		[AllowAnonymous]
		[FeatureFlag(true)]
		[HttpPatch("test")]
		public ActionResult PatchTest([FromBody]string payload)
		{
			var sb = new StringBuilder();
			// Only ASCII letters have their case swapped, so "aB-é" returns "Ab-é". All other
			// characters pass through unchanged.
			foreach (var t in payload)
			{
				sb.Append(t >= 'a' && t <= 'z' ? char.ToUpper(t) : (t >= 'A' && t <= 'Z' ? char.ToLower(t) : t));
			}
			return new JsonResult(sb.ToString());
		}

		/// <summary>
		/// Gets information about the program, license server and license providers (4c).
		/// </summary>
		/// <param name="includeProviders">Whether to show providers</param>
		/// <param name="includeResources">Whether to show resources</param>
		/// <param name="includeUsages">Whether to show usages</param>
		/// <param name="includeLocks">Whether to show locks</param>
		/// <returns>Ok with server information or the corresponding error status code</returns>
		[Authorize(Policy = "Infouser")]
		[HttpGet("information")]
		public ActionResult<ProductCatalog> GetInformation([FromQuery(Name = "includeProviders")] bool includeProviders, [FromQuery(Name = "includeResources")] bool includeResources, [FromQuery(Name = "includeUsages")] bool includeUsages, [FromQuery(Name = "includeLocks")] bool includeLocks)
		{
			return new JsonResult(_LicenseServer.GetServerInfo(includeProviders, includeResources, includeUsages, includeLocks));
		}

		/// <summary>
		/// Update the license providers.
		/// </summary>
		/// <returns>Ok</returns>
		[Authorize(Policy = "Administrator")]
		[HttpPatch("update")]
		public ActionResult Update()
		{
			// Every module is flagged first, and then background work is signalled once. This is
			// the same as PutIgnoreDelay with true.
			foreach (var lp in _LicenseServer.Modules)
			{
				lp.IsStarting = true;
			}
			_LicenseServer.SignalBackgroundWork();
			return StatusCode(200);
		}

		/// <summary>
		/// Returns the log records
		/// </summary>
		[Authorize(Policy = "Infouser")]
		[HttpGet("logs")]
		public ActionResult<IEnumerable<ITimestamped>> GetLogs([FromQuery(Name = "sMinTimeStamp")] string sMinTimeStamp = null, [FromQuery(Name = "minLogLevel")] int minLogLevel = 0)
		{
			// Without a timestamp the logs start at local midnight today. minLogLevel is cast to
			// LogLevel without a range check. Since 0 is Trace, the default returns every level.
			var minTimeStamp = !string.IsNullOrEmpty(sMinTimeStamp) ?
				DateFormatter.FromServerString(sMinTimeStamp) : System.DateTime.Today;
			return new JsonResult(_LicenseServer.ArchiveAccess.Store.ReadLogs(minTimeStamp, (Microsoft.Extensions.Logging.LogLevel)minLogLevel));
		}

		/// <summary>
		/// Gets the default license server settings (3l, 3m).
		/// </summary>
		/// <returns>Json with default license server settings</returns>
		[Authorize(Policy = "Infouser")]
		[HttpGet("defaultsettings")]
		public ActionResult<ILicenseServerSettings> GetDefaultSettings()
		{
			var settings = _SettingsStorage.CreateSettings();
			return new JsonResult(settings);
		}

		/// <summary>
		/// Gets the license server settings (3l, 3m).
		/// </summary>
		/// <returns>Json with license server settings</returns>
		[Authorize(Policy = "Infouser")]
		[HttpGet("settings")]
		public ActionResult<ILicenseServerSettings> GetSettings()
		{
			var settings = _SettingsStorage.LoadSettings();
			return new JsonResult(settings);
		}

		/// <summary>
		/// Sets the license server settings (3k, 3m).
		/// </summary>
		/// <returns>Ok</returns>
		[Authorize(Policy = "Administrator")]
		[HttpPut("settings")]
		public ActionResult SetSettings(AlviTro.LicenseServerSettings settings)
		{
			_SettingsStorage.SaveSettings(settings);
			return StatusCode(200);
		}

		/// <summary>
		/// Deletes the license server settings.
		/// </summary>
		/// <returns>Ok</returns>
		[Authorize(Policy = "Administrator")]
		[HttpDelete("settings")]
		public ActionResult DeleteSettings()
		{
			_SettingsStorage.Save();
			return StatusCode(200);
		}

		/// <summary>
		/// Gets the ignore delay on license verification (3o, 3m).
		/// </summary>
		/// <returns>Json with ignore delay of first license provider</returns>
		[Authorize(Policy = "Infouser")]
		[HttpGet("ignoredelay")]
		public ActionResult<ILicenseServerSettings> GetIgnoreDelay()
		{
			// Only the first module is read, even though PutIgnoreDelay writes all modules. With
			// no modules the answer is false.
			var lp = _LicenseServer.Modules.FirstOrDefault();
			var bIgnoreDelay = lp?.IsStarting ?? false;
			return new JsonResult(bIgnoreDelay);
		}

		/// <summary>
		/// Sets or resets the ignore delay on license verification (3o, 3m).
		/// </summary>
		/// <returns>Ok</returns>
		[Authorize(Policy = "Administrator")]
		[HttpPut("ignoredelay")]
		public ActionResult PutIgnoreDelay([FromQuery(Name = "value")] bool value)
		{
			foreach (var lp in _LicenseServer.Modules)
			{
				lp.IsStarting = value;
			}
			// Background work is signalled only when the delay is switched on. Switching it off
			// just clears the flags.
			if (value)
			{
				_LicenseServer.SignalBackgroundWork();
			}
			return StatusCode(200);
		}

		/// <summary>
		/// Gets if extended grace is enabled (3Z, 3m).
		/// </summary>
		[Authorize(Policy = "Administrator")]
		[HttpGet("extendedtoleranceeanbled")]
		public ActionResult<bool> GetExtendedToleranceEanbled([FromQuery(Name = "value")] bool value)
		{
			// This is true as soon as any one module has an extended tolerance period.
			return _LicenseServer.Modules.Any(licenseProvider => licenseProvider.IsTolerancePeriodExtended);
		}
	}
}
