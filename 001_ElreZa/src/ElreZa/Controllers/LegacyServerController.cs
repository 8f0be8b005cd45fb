/*
 * Exposes an HTTP API under api1/legacyserver for reading and writing the legacy license server's
 * settings through the injected settings store, stopping the legacy service, and fetching a
 * network settings INI file. Each action makes one call on an injected service and then returns
 * either that call's result as JSON or a bare status code. Reads need the Infouser policy, changes
 * need Administrator, and the INI read allows anonymous callers.
 */
using System.IO;



using FenritorCommon;
using IxteNix;
using PellaRix;
using FenritorWin32Services;

using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Hosting;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using Microsoft.IdentityModel.Tokens;
using Microsoft.Extensions.Logging;

namespace ElreZa.Controllers
{
    [Microsoft.AspNetCore.Mvc.Route("api1/legacyserver")]
    [Microsoft.AspNetCore.Mvc.ApiController]
    public class LegacyServerController : ControllerBase
    {
        private readonly ILegacyLicenseService _LegacyServer;
        private readonly ILicenseSettingsStore _SettingsStorage;
        /// <summary>
        /// Both dependencies come from the DI container, and the controller keeps no state of its
        /// own between requests.
        /// </summary>
        public LegacyServerController(ILegacyLicenseService legacyServer, ILicenseSettingsStore settingsStorage)
        {
            _LegacyServer = legacyServer; _SettingsStorage = settingsStorage;
        }

        [Microsoft.AspNetCore.Authorization.Authorize(Policy = "Administrator")]
        [HttpPatch("update")]
        public ActionResult Update()
        {
            // The action calls only Shutdown and returns 200 whenever that call returns without
            // throwing.
            _LegacyServer.Shutdown();
            return StatusCode(StatusCodes.Status200OK);
        }

        [Microsoft.AspNetCore.Authorization.Authorize(Policy = "Infouser")]
        [HttpGet("defaultsettings")]
        public ActionResult<ILicenseLegacyServerSettings> GetDefaultSettings()
        {
            var sett = _SettingsStorage.CreateSnapshot();
            return new JsonResult(sett);
        }

        [Microsoft.AspNetCore.Authorization.Authorize(Policy = "Infouser")]
        [HttpGet("settings")]
        public ActionResult<ILicenseLegacyServerSettings> GetSettings()
        {
            var sett = _SettingsStorage.LoadSettings();
            return new JsonResult(sett);
        }

        [Microsoft.AspNetCore.Authorization.Authorize(Policy = "Administrator")]
        [HttpPut("settings")]
        public ActionResult SetSettings(LicenseLegacyServerSettings settings)
        {
            // Under [ApiController] the complex parameter is bound from the request body, and an
            // invalid model is rejected with 400 before this line runs.
            _SettingsStorage.SaveSettings(settings);
            return StatusCode(StatusCodes.Status200OK);
        }

        [Microsoft.AspNetCore.Authorization.Authorize(Policy = "Administrator")]
        [HttpDelete("settings")]
        public ActionResult DeleteSettings()
        {
            // The DELETE route calls Save with no arguments and then reports 200.
            _SettingsStorage.Save();
            return StatusCode(StatusCodes.Status200OK);
        }

        [Microsoft.AspNetCore.Authorization.AllowAnonymous]
        [FeatureFlag(true)]
        [HttpGet("networkadminsettings")]
        public ActionResult<string> GetNetworkSettings()
        {
            // Builds a UNC path to the TKDONGLE share on this machine, e.g.
            // \\HOST\TKDONGLE\NetworkSettingsWizard.ini when the machine name is HOST.
            var inifile = Path.Combine(@"\\" + Environment.MachineName + @"\TKDONGLE", @"NetworkSettingsWizard.ini");
            if (System.IO.File.Exists(inifile))
            {
                var iniContent = System.IO.File.ReadAllText(inifile);
                // Returns the file's raw text rather than JSON, and a missing file gives 404.
                return Content(iniContent);
            }
            return StatusCode(StatusCodes.Status404NotFound);
        }
    }
}
