/*
 * Wraps inherited license-server operations in public methods that each open a logging scope, log
 * the input, and turn exceptions into status values in the returned object. ToStatusCode maps an
 * exception to its LicenseException Kind or Unknown, and ToErrorKind marks forced check-ins. Most
 * results also echo a number from the request and a flag telling whether a name in the request
 * matches this machine's name. LoadConfiguration is the one method here that still lets a specific
 * exception escape.
 */
using System;
using Microsoft.Extensions.Logging;

public class LicenseServerEndpoint : LicenseServer, IServerContract, IDisposableHost, IDisposable {

	/// <summary>
	/// 构造函数
	/// </summary>
	public LicenseServerEndpoint(PellaRix.ILicenseServerConfigurationEffective configuration,
				ILockProvider requestCodec,
				ISessionRegistry responseCodec,
				ILeaseRegistry leaseRegistry,
				ILicenseServerStorage machineIdProvider,
				ILicenseRequester licenseRequester,
				ILicenseEvents licenseEvents,
				IExpirable expirable,
				ILogger<LicenseServerLogCategory> logger,
				ILicenseHostSource licenseFileStore)
	: base(
	configuration,
	requestCodec,
	responseCodec,
	leaseRegistry,
	machineIdProvider,
	licenseRequester,
	licenseEvents,
	expirable,
	logger,
	licenseFileStore) {
	}

	#region Emit license
	/// <summary>
	/// On success, Enabled is true when request.Owner.Name equals Environment.MachineName ignoring
	/// case, so "HOST1" against "host1" gives true.
	/// </summary>
	public virtual ClientRequest RequestLicense(LicenseResource2 request) {
		using (LogHelper.BeginScope(Logger, new EventId(1010000680))) {
			LogHelper.Log(Logger, new EventId(1010000690), request);

			try {
				var r = new ClientRequest(){
					 Request = CheckOut(request),
					 Policy = LicenseErrorKind.Ok,
					 Timeout = request.MaxSeats,
					 Enabled = string.Compare(request.Owner.Name,System.Environment.MachineName,true)==0
				};
				return r;
			} catch (LicenseStateException licErr) {
				// A LicenseStateException keeps its State as Scope and returns licErr.Request
				// inside a new ActivationRequest, alongside the Enabled comparison.
				return new ClientRequest(){
					 Policy = ToStatusCode(licErr),
					 Scope = licErr.State,
					 Request = new ActivationRequest(){Identity = licErr.Request},
					 Timeout = request.MaxSeats,
					 Enabled = string.Compare(request.Owner.Name,System.Environment.MachineName,true)==0
				};
			} catch (System.Exception excep) {
				// Any other failure sets only Policy and Timeout, leaving Request, Scope and
				// Enabled at their defaults.
				return new ClientRequest() {
					Policy = ToStatusCode(excep),
					Timeout = request.MaxSeats
				};
			}
		}
	}
	#endregion

	#region check license
	/// <summary>
	/// Unlike RequestLicense there is no separate LicenseStateException branch; every failure sets
	/// Scope through ToErrorKind instead.
	/// </summary>
	public virtual ClientRequest CheckLicense(LicenseRequest request) {
		using (LogHelper.BeginScope(Logger, new EventId(1010000700))) {
			LogHelper.Log(Logger, new EventId(1010000710), request);

			try {
				var r = new ClientRequest(){
					 Request = CheckOutLicense(request),
					 Policy = LicenseErrorKind.Ok,
					 Timeout = request.Level,
					 Enabled = string.Compare(request.Product.Name,System.Environment.MachineName,true)==0
				};
				return r;
			} catch (System.Exception excep) {
				return new ClientRequest() {
					Policy = ToStatusCode(excep),
					Scope = ToErrorKind(excep),
					Timeout = request.Level
				};
			}
		}
	}
	#endregion

	#region  Activate license
	public virtual HostInfo QueryServerInfo(ProductRequest request) {
		using (LogHelper.BeginScope(Logger, new EventId(1010000720))) {
			LogHelper.Log(Logger, new EventId(1010000730), request);

			try {
				// Code holds CheckIn's result; on failure only Status is filled in.
				var r = new HostInfo(){
					 Code = CheckIn(request),
					 Status = LicenseErrorKind.Ok
				};
				return r;
			} catch (System.Exception excep) {
				return new HostInfo() {
					Status = ToStatusCode(excep)
				};
			}
		}
	}
	#endregion

	#region Config
	public virtual LicenseErrorKind RegisterEntry(string s, string jsonStr) {
		using (LogHelper.BeginScope(Logger, new EventId(1010000740))) {
			LogHelper.Log(Logger, new EventId(1010000745), s, jsonStr);

			try {
				// Ok is returned only when ForceCheckIn finishes without throwing; the caller gets
				// no other output.
				ForceCheckIn(s, jsonStr);
				return LicenseErrorKind.Ok;
			} catch (System.Exception excep) {
				return ToStatusCode(excep);
			}
		}
	}

	public virtual LicenseErrorKind RemoveEntry(JsonModel24 entry) {
		using (LogHelper.BeginScope(Logger, new EventId(1010001110))) {
			LogHelper.Log(Logger, new EventId(1010001120), entry);

			try {
				UpdateTimestamp(entry);
				return LicenseErrorKind.Ok;
			} catch (System.Exception excep) {
				return ToStatusCode(excep);
			}
		}
	}

	public virtual LicenseErrorKind ReleaseLicense(ClientInfo clientInfo) {
		using (LogHelper.BeginScope(Logger, new EventId(1010001150))) {
			LogHelper.Log(Logger, new EventId(1010001160), clientInfo);

			try {
				SetProperty(clientInfo);
				return LicenseErrorKind.Ok;
			} catch (System.Exception excep) {
				return ToStatusCode(excep);
			}
		}
	}
	#endregion

	#region Check encapsulated data
	/// <summary>
	/// request.Level is copied to MaxRetries on both paths, and Verbose compares
	/// request.Version.Name with the machine name.
	/// </summary>
	public virtual ClientSettings ListProducts(LicenseDetails request) {
		using (LogHelper.BeginScope(Logger, new EventId(1010002060))) {
			LogHelper.Log(Logger, new EventId(1010002030), request);

			try {
				var r = new ClientSettings(){
					 IsActive = CheckOutByType(request),
					 Mode = LicenseErrorKind.Ok,
					 MaxRetries = request.Level,
					 Verbose = string.Compare(request.Version.Name,System.Environment.MachineName,true)==0
				};
				return r;
			} catch (System.Exception excep) {
				return new ClientSettings() {
					Mode = ToStatusCode(excep),
					Region = ToErrorKind(excep),
					MaxRetries = request.Level
				};
			}
		}
	}

	public virtual ActivationInfo CountLicenses(LicenseRecord request) {
		using (LogHelper.BeginScope(Logger, new EventId(1010002070))) {
			LogHelper.Log(Logger, new EventId(1010002040), request);

			try {
				int newFuncCode;
				// GetCount delivers the count through its out parameter; the failure path sets
				// Retries to -1 so a caller can tell that no count was obtained.
				GetCount(request,out newFuncCode);
				var r = new ActivationInfo(){
					 Retries = newFuncCode,
					 Start = LicenseErrorKind.Ok,
					 Offset = request.Limit,
					 Enabled = string.Compare(request.Product.Name,System.Environment.MachineName,true)==0
				};
				return r;
			} catch (System.Exception excep) {
				return new ActivationInfo() {
					Retries = -1,
					Start = ToStatusCode(excep),
					End = ToErrorKind(excep),
					Offset = request.Limit
				};
			}
		}
	}
	#endregion

	#region Processing
	public virtual void SetEnabled(bool enabled) {
		using (LogHelper.BeginScope(Logger, new EventId(1010000750))) {
			LogHelper.Log(Logger, new EventId(1010000760), enabled);

			try {
				// The code from ToStatusCode is not used, so a failure in RunProcessing ends here
				// and the caller receives nothing.
				RunProcessing(enabled);
			} catch (System.Exception excep) {
				ToStatusCode(excep);
			}
		}
	}

	protected override void LoadConfiguration() {
		using (LogHelper.BeginScope(Logger, new EventId(1010000770))) {
			try {
				base.LoadConfiguration();
			} catch (LicenseLoadException) {
				throw;
			} catch (System.Exception excep) {
				ToStatusCode(excep);
			}
		}
	}
	#endregion

	#region Errors
	protected virtual LicenseErrorKind ToStatusCode(System.Exception excep) {
		// Because of the as cast, subclasses of LicenseException also return their own Kind; any
		// other exception, or null, gives Unknown.
		var licenseException = excep as LicenseException;
		if (licenseException != null) {
			return licenseException.Kind;
		}
		return LicenseErrorKind.Unknown;
	}

	protected virtual ErrorKind ToErrorKind(System.Exception excep) {
		// Forced requires both a ForcedCheckInException and IsForced true; one with IsForced false
		// yields None.
		var forcedException = excep as ForcedCheckInException;
		if (forcedException != null && forcedException.IsForced) {
			return ErrorKind.Forced;
		}
		return ErrorKind.None;
	}
	#endregion
}
