using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using PellaRix;

namespace ElreZa.Controllers
{
	[ApiController]
	[Route("api1/licenses")]
	public class LicensesController : ControllerBase
	{
		private readonly IServerContract _LicenseServer;
		private readonly ProviderSettingsStorage _ProviderSettingsStorage;

		public LicensesController(IServerContract licenseServer, ProviderSettingsStorage providerSettingsStorage)
		{
			_LicenseServer = licenseServer;
			_ProviderSettingsStorage = providerSettingsStorage;
		}

		/// <summary>
		/// Called by client to check out a license
		/// </summary>
		[Authorize(Policy = "LicenseUser")]
		[HttpPatch("checkout")]
		public ActionResult<ClientRequest> CheckOutLicense(LicenseResource2 request)
		{
			var data = _LicenseServer.RequestLicense(request);
			// Check-out answers 201, while the other client calls here answer 200.
			return new JsonResult(data) { StatusCode = 201 };
		}

		/// <summary>
		/// Called by client to check whether a license has been checked out
		/// </summary>
		[Authorize(Policy = "LicenseUser")]
		[HttpPatch("check")]
		public ActionResult<ClientRequest> CheckLicense(LicenseRequest request)
		{
			var data = _LicenseServer.CheckLicense(request);
			return new JsonResult(data);
		}

		/// <summary>
		/// Called by client to check in a license
		/// </summary>
		[Authorize(Policy = "LicenseUser")]
		[HttpPatch("checkin")]
		public ActionResult<ClientRequest> CheckInLicense(ProductRequest request)
		{
			var data = _LicenseServer.QueryServerInfo(request);
			return new JsonResult(data);
		}

		/// <summary>
		/// Gets license resources which match the given parameters
		/// </summary>
		[Authorize(Policy = "LicenseUser")]
		[HttpGet("licenseresources")]
		public ActionResult<IEnumerable<JsonModel25>> GetLicenseResources(
			[FromQuery(Name = "resourceType")] LicenseResourceType resourceType,
			[FromQuery(Name = "computerName")] string computerName,
			[FromQuery(Name = "installation")] string installation,
			[FromQuery(Name = "userName")] string userName,
			[FromQuery(Name = "protVersion")] string sProtVersion = null)
		{
			var providerOuter = new LicenseBundle();
			var resourceOuters = new List<LicenseResource4>();
			var exposeUdLockStates = false;
			// The protocol version comes from the query string. When it is missing or unparseable,
			// usages with IsT1 are left out. Versions compare part by part, so "3.54" and "3.60"
			// qualify, but "3.6" has minor part 6 and does not.
			if (sProtVersion != null && System.Version.TryParse(sProtVersion, out var cmdProtVersion) 
				&& cmdProtVersion >= new System.Version(3, 54))
			{
				exposeUdLockStates = true;
			}
			var client = new ProductInfo()
			{
				Name = computerName,
				Version = installation,
				Edition = userName
			};

			// This is called with true before the providers are listed, so the listing below is
			// taken after this call.
			_LicenseServer.RunProcessing(true);
			foreach (var provider in _LicenseServer.ListLicenses(true, true, true))
			{
				// Because of the break below, only the first resource of the requested type in
				// each provider is used. Its usages are added to one list that is shared across
				// all providers.
				foreach (var resource in provider.Items.Where(lr => lr.ResourceType == resourceType))
				{
					// There is only one providerOuter, so each later provider with a matching
					// resource overwrites these fields. The result carries the values of the last
					// provider that matched. If none matched, only Resources is set, to an empty
					// array.
					providerOuter.ResourceType = resource.ResourceType;
					foreach (var usage in resource.Quotas)
					{
						if (exposeUdLockStates || !usage.IsT1)
						{
							// Description holds the code of the first lock owned by the calling
							// client, compared with IsSameProduct(..., true). It is null when the
							// caller holds no lock on this usage. Activations still lists every
							// lock, whoever owns it.
							var tsLockState = usage.Base.FirstOrDefault(ll => ProductInfo.IsSameProduct(ll.Owner, client, true));
							var resourceOuter = new LicenseResource4()
							{
								ResourceType = resourceType,
								Name = usage.Sign,
								Description = tsLockState?.Code,
								IsEnabled = usage.ServerDynamic,
								IsHidden = usage.IsT1,
								Activations = usage.Base.Select(ll => new ActivationInfo2(ll.Owner, ll.Host, ll.Tag, ll.ExpiresAt)).ToArray()
							};
							resourceOuters.Add(resourceOuter);
						}
					}
					providerOuter.Count = resource.Usage;
					providerOuter.FeatureIds = resource.Categories;
					providerOuter.ModuleIds = resource.Ids;
					providerOuter.ProductIds = resource.Flags;
					providerOuter.Revision = resource.Version;
					providerOuter.Policy = resource.Level;
					providerOuter.MaxSeats = resource.Rank;
					providerOuter.MaxUsers = resource.Weight;
					// This is true only when the requested computer name equals this server's
					// machine name, ignoring case.
					providerOuter.IsTrial = string.Compare(computerName, System.Environment.MachineName, true) == 0;
					break;
				}
			}
			providerOuter.Resources = resourceOuters.ToArray();
			return new JsonResult(providerOuter);
		}

		/// <summary>
		/// Called by an administrator to force the check-in of a license
		/// </summary>
		[Authorize(Policy = "LicenseAdmin")]
		[HttpPatch("forcecheckin/{id}")]
		public ActionResult ForceCheckInLicense([FromRoute(Name = "id")] string id)
		{
			var me = _LicenseServer.RegisterEntry(id, null);
			// The HTTP status comes from the result of the call rather than being fixed.
			return StatusCode(me.GetStatusCode());
		}

		/// <summary>
		/// Called by client to update the time stamp of a write usage
		/// </summary>
		[Authorize(Policy = "LicenseUser")]
		[HttpPatch("updatetimestamp")]
		public ActionResult UpdateTimeStamp(JsonModel24 request)
		{
			var me = _LicenseServer.RemoveEntry(request);
			return StatusCode(me.GetStatusCode());
		}

		/// <summary>
		/// Called by client to set the value of a property
		/// </summary>
		[Authorize(Policy = "LicenseUser")]
		[HttpPatch("setproperty")]
		public ActionResult SetProperty(ClientInfo request)
		{
			var me = _LicenseServer.ReleaseLicense(request);
			return StatusCode(me.GetStatusCode());
		}

		/// <summary>
		/// Check whether a consumable license resource provides a certain quantity
		/// </summary>
		[Authorize(Policy = "LicenseUser")]
		[HttpPatch("checkconsumableavailable")]
		public ActionResult<ClientSettings> CheckConsumableAvailable(LicenseDetails request)
		{
			var data = _LicenseServer.ListProducts(request);

			return new JsonResult(data) { StatusCode = 200 };
		}

		/// <summary>
		/// Called by client to consume a consumable license resource
		/// </summary>
		[Authorize(Policy = "LicenseUser")]
		[HttpPatch("consumelicenseresource")]
		public ActionResult<ActivationInfo> ConsumeLicenseResource(LicenseRecord request)
		{
			var data = _LicenseServer.CountLicenses(request);
			return new JsonResult(data) { StatusCode = 200 };
		}

		// advanced methods

		/// <summary>
		/// Called by client to set the value of a property
		/// </summary>
		[Authorize(Policy = "LicenseAdmin")]
		[HttpPatch("setproperty/{idLicense}/{idProperty}/{value}")]
		public ActionResult SetProperty([FromRoute(Name = "idLicense")] string idLicense, [FromRoute(Name = "idProperty")] string idProperty, [FromRoute(Name = "value")] string value)
		{
			// The change is recorded against this server's own machine with edition "[ADMIN]"
			// rather than a client machine. It goes through the same call as the client
			// SetProperty. Each route value must fit in one path segment.
			var request = new ClientInfo()
			{
				Machine = new ProductInfo()
				{
					Edition = "[ADMIN]",
					Name = System.Environment.MachineName
				},
				Label = idLicense,
				Email = idProperty,
				Tag = value
			};
			var me = _LicenseServer.ReleaseLicense(request);
			return StatusCode(me.GetStatusCode());
		}

		/// <summary>
		/// Returns a collection of license providers.
		/// </summary>
		/// <param name="includeResources">Whether to show resources</param>
		/// <param name="includeUsages">Whether to show usages</param>
		/// <param name="includeLocks">Whether to show locks</param>
		/// <returns>Ok with license provider collection or the corresponding error status code</returns>
		/// <remarks>
		/// This method needs to check if there is a license folder change before returning streams and should therefore not be parallelized.
		/// </remarks>
		[Authorize(Policy = "Infouser")]
		[HttpGet("providers")]
		public ActionResult<IEnumerable<ProductGroup>> GetLicenseProviders([FromQuery(Name = "includeResources")] bool includeResources, [FromQuery(Name = "includeUsages")] bool includeUsages, [FromQuery(Name = "includeLocks")] bool includeLocks)
		{
			var restLicenseProviders = _LicenseServer.ListLicenses(includeResources, includeUsages, includeLocks);
			return new JsonResult(restLicenseProviders);
		}

		/// <summary>
		/// Returns a specific license provider.
		/// </summary>
		/// <param name="id">The provider id</param>
		/// <param name="includeResources">Whether to show resources</param>
		/// <param name="includeUsages">Whether to show usages</param>
		/// <param name="includeLocks">Whether to show locks</param>
		/// <returns>Ok with license provider or the corresponding error status code</returns>
		/// <remarks>
		/// This method needs to check if there is a license folder change before returning streams and should therefore not be parallelized.
		/// </remarks>
		[Authorize(Policy = "Infouser")]
		[HttpGet("providers/{id}")]
		public ActionResult<ProductGroup> GetLicenseProvider([FromRoute(Name = "id")] string id, [FromQuery(Name = "includeResources")] bool includeResources, [FromQuery(Name = "includeUsages")] bool includeUsages, [FromQuery(Name = "includeLocks")] bool includeLocks)
		{
			var restLicenseProvider = _LicenseServer.FindLicenseByName(id, includeResources, includeUsages, includeLocks);
			if (restLicenseProvider != null)
			{
				return new JsonResult(restLicenseProvider);
			}

			return StatusCode(404);
		}

		/// <summary>
		/// Gets the default license provider settings
		/// </summary>
		[Authorize(Policy = "Infouser")]
		[HttpGet("providers/defaultsettings")]
		public ActionResult<ILicenseProviderSettings> GetDefaultLicenseProviderSettings()
		{
			var restLicenseProviderSettings = _ProviderSettingsStorage.CreateSettingsSnapshot();
			return new JsonResult(restLicenseProviderSettings);
		}

		/// <summary>
		/// Gets the license provider settings
		/// </summary>
		[Authorize(Policy = "Infouser")]
		[HttpGet("providers/{id}/settings")]
		public ActionResult<ILicenseProviderSettings> GetLicenseProviderSettings([FromRoute(Name = "id")] string id)
		{
			var restLicenseProviderSettings = _ProviderSettingsStorage.GetSettings(id);
			return new JsonResult(restLicenseProviderSettings);
		}

		/// <summary>
		/// Sets the license provider settings
		/// </summary>
		[Authorize(Policy = "Administrator")]
		[HttpPut("providers/{id}/settings")]
		public ActionResult SetLicenseProviderSettings([FromRoute(Name = "id")] string id, [FromBody] CalviVia.LicenseProviderSettings settings)
		{
			_ProviderSettingsStorage.SaveSettings(id, settings);
			return StatusCode(200);
		}

		/// <summary>
		/// Deletes the license provider settings
		/// </summary>
		[Authorize(Policy = "Administrator")]
		[HttpDelete("providers/{id}/settings")]
		public ActionResult DeleteLicenseProviderSettings([FromRoute(Name = "id")] string id)
		{
			_ProviderSettingsStorage.Save();
			return StatusCode(200);
		}

		// resources

		/// <summary>
		/// Returns a collection of license resources.
		/// </summary>
		/// <param name="includeUsages">Whether to show usages</param>
		/// <param name="includeLocks">Whether to show locks</param>
		/// <returns>Ok with license resource collection or the corresponding error status code</returns>
		[Authorize(Policy = "Infouser")]
		[HttpGet("resources")]
		public ActionResult<IEnumerable<LicenseResource3>> GetLicenseResources([FromQuery(Name = "includeUsages")] bool includeUsages, [FromQuery(Name = "includeLocks")] bool includeLocks)
		{
			var restLicenseResources = _LicenseServer.ListResources(includeUsages, includeLocks);
			return new JsonResult(restLicenseResources);
		}

		/// <summary>
		/// Returns a specific license resource.
		/// </summary>
		/// <param name="id">The resource id</param>
		/// <param name="includeUsages">Whether to show usages</param>
		/// <param name="includeLocks">Whether to show locks</param>
		/// <returns>Ok with license resource or the corresponding error status code</returns>
		[Authorize(Policy = "Infouser")]
		[HttpGet("resources/{id}")]
		public ActionResult<LicenseResource3> GetLicenseResource([FromRoute(Name = "id")] string id, [FromQuery(Name = "includeUsages")] bool includeUsages, [FromQuery(Name = "includeLocks")] bool includeLocks)
		{
			// ASP.NET Core leaves %2F encoded in route values. Unescaping here lets a resource
			// name that contains '/' be addressed through id.
			var restLicenseResources = _LicenseServer.FindResourceByName(Uri.UnescapeDataString(id), includeUsages, includeLocks);
			if (restLicenseResources != null)
			{
				return new JsonResult(restLicenseResources);
			}

			return StatusCode(404);
		}

		/// <summary>
		/// Patches a specific license resource with updated license.
		/// </summary>
		/// <param name="id">The resource id</param>
		/// <returns>Ok or the corresponding error status code</returns>
		[Authorize(Policy = "Administrator")]
		[HttpPatch("resources/{id}/updatelicense")]
		public ActionResult PatchLicenseResourceUpdateLicense([FromRoute(Name = "id")] string id, [FromQuery(Name = "deepUpdate")] bool deepUpdate)
		{
			// The name must match exactly, case-sensitive, across all modules, and the first hit
			// is taken. The id is unescaped the same way as in GetLicenseResource.
			var restLicenseResourceOuter = _LicenseServer.Modules.SelectMany(p => p.Products).FirstOrDefault(r => r.ResourceName == Uri.UnescapeDataString(id));
			if (restLicenseResourceOuter == null)
			{
				return StatusCode(404);
			}

			// RequestCheck runs only for a deep update, and always before CompleteCheck(true),
			// which runs in both cases.
			if (deepUpdate)
			{
				restLicenseResourceOuter.Host.RequestCheck();
			}
			restLicenseResourceOuter.Host.CompleteCheck(true);
			return StatusCode(200);
		}

		// usages

		/// <summary>
		/// Returns a collection of license usages.
		/// </summary>
		/// <param name="idLicenseResource">Show usages of the resource identified by this id</param>
		/// <param name="role">Show usages of this role ( -1 = show all )</param>
		/// <param name="includeLocks">Whether to show locks</param>
		/// <returns>Ok with license usage collection or the corresponding error status code</returns>
		[Authorize(Policy = "Infouser")]
		[HttpGet("usages")]
		public ActionResult<IEnumerable<JsonModel25>> GetLicenseUsages([FromQuery(Name = "idLicenseResource")] string idLicenseResource, [FromQuery(Name = "role")] int role, [FromQuery(Name = "includeLocks")] bool includeLocks)
		{
			var restLicenseUsages = _LicenseServer.SearchResources(idLicenseResource, role, includeLocks);
			return new JsonResult(restLicenseUsages);
		}

		/// <summary>
		/// Returns a specific license usage.
		/// </summary>
		/// <param name="id">The usage id</param>
		/// <param name="includeLocks">Whether to show locks</param>
		/// <returns>Ok with license usage or the corresponding error status code</returns>
		[Authorize(Policy = "Infouser")]
		[HttpGet("usages/{id}")]
		public ActionResult<JsonModel25> GetLicenseUsage([FromRoute(Name = "id")] string id, [FromQuery(Name = "includeLock")] bool includeLocks)
		{
			// The locks flag is bound from the query key "includeLock", singular, unlike the other
			// endpoints. A client that sends "includeLocks" gets the default false.
			var restLicenseUsage = _LicenseServer.FindProduct(null, id, includeLocks);
			if (restLicenseUsage != null)
			{
				return new JsonResult(restLicenseUsage);
			}

			return StatusCode(404);
		}

		/// <summary>
		/// Returns the PDF with license status.
		/// </summary>
		[Authorize(Policy = "Infouser")]
		[HttpGet("statusPdf")]
		public ActionResult LicenseStatusPdf()
		{
			// The whole file is read into memory and sent as a generic binary download. The answer
			// is 404 when the file is absent.
			if (!System.IO.File.Exists("y:\\license.pdf"))
			{
				return StatusCode(404);
			}
			var buf = System.IO.File.ReadAllBytes("y:\\license.pdf");
			return File(buf, "application/octet-stream");
		}
	}
}
