/*
 * Runs a license provider that periodically checks a dongle-based license and hands the result to
 * its product carriers. Initialize creates three carriers (users, printers, outputs) and activates
 * them. Shutdown deactivates and removes them in reverse order, then disposes the license service.
 * CompleteCheck is the recurring entry point: it consumes the flag set by RequestCheck, runs
 * RunDongleCheck, marks each product offline or not, and caps the client tolerance period once.
 * State, CheckState and lastCheck are shared between these calls. State is replaced only under the
 * write lock, and pending is changed only through Interlocked.
 */
using System;
using System.Linq;
using System.Threading;
using System.Collections.Generic;
using System.Diagnostics;

using Microsoft.Extensions.Logging;

using JaldeVik;

using PellaRix;


#nullable enable


public class  DongleLicenseProvider : ILicenseHost {

    #region Construction

	/// <summary>
	/// Stores each dependency before building the default LicenseManager, because that step reads
	/// the Configuration, RuleSource, Transport, Clock and Logger properties, which return these
	/// fields.
	/// </summary>
	public DongleLicenseProvider (
		ILicenseProviderConfigurationEffective  argProviderConfiguration,
		ILockProvider                           argLocks,
		ISessionRegistry                        argRegistry,
		ILeaseRegistry                          argReporter,
		ILicenseHostAware                       argCatalog,
		ILicenseRequester                       argRuleSource,
		ILicenseEvents                          argTransport,
		ILicenseFileLoader                      argRules,
		ILicenseTailoringProvider               argTailorings,
		ProviderSettingsStorage                 argSettings,
		IExpirable                              argTimestampProvider,
		ILicenseTimed                           argHost,
		ILogger<LicenseServerLogCategory>       argLogger,
		LicenseManager?                         argLicenseService = null
	) {
		productList = new List<ILicenseCarrier> ();
		providerID = argProviderConfiguration.LicenseProviderID;

		providerConfiguration_ = argProviderConfiguration;

		locks_         = argLocks;
		registry_      = argRegistry;
		reporter_      = argReporter;
		catalog_       = argCatalog;
		ruleSource_    = argRuleSource;
		transport_     = argTransport;
		rules_         = argRules;
		tailorings_    = argTailorings;
		settings_      = argSettings;
		timeProvider_  = argTimestampProvider;
		host_          = argHost;

		applicationLogger_ = argLogger;

		licenseService_ = argLicenseService ?? new LicenseManager (new LicenseInteropClient (), Configuration, RuleSource, Transport, argRules, Clock, Logger);

		State = new LicenseData (Clock.CurrentTime);
		// Counting from construction time means the first unforced check waits for the computed
		// interval.
		lastCheck = Clock.CurrentTime;
	} // DongleLicenseProvider constructor
	#endregion Construction


	#region accessor-properties

	public String ProviderId { get { return providerID; } }

	public ILicenseProviderConfiguration Configuration { get { return providerConfiguration_; } }

	public ILockProvider              Locks { get { return locks_; } }
	public ISessionRegistry           Registry { get { return registry_; } }
	public ILeaseRegistry             Reporter { get { return reporter_; } }
	public ILicenseHostAware          Catalog { get { return catalog_; } }
	public ILicenseRequester          RuleSource { get { return ruleSource_; } }
	public ILicenseEvents             Transport { get { return transport_; } }
	public ILicenseFileLoader         Rules { get { return rules_; } }
	public ILicenseTailoringProvider  Tailorings { get { return tailorings_; } }
	public ProviderSettingsStorage    Settings { get { return settings_; } }
	public LicenseManager             LicenseService { get { return licenseService_; } }
	public IExpirable                 Clock { get { return timeProvider_; } }
	public ILicenseTimed              Host { get { return host_; } }
	public ILogger                    Logger { get { return applicationLogger_; } }

	public bool IsStarting {
		get { return isStarting; }
		// Logs every assignment, including ones that leave the value unchanged.
		set {
			isStarting = value;
			LogHelper.WriteInformation (Logger, 1020001090, new object[] { isStarting });
		}
	}

	public bool IsTolerancePeriodExtended {
		// Uses the same expression that ApplyTolerance evaluates when choosing between the 72-hour
		// and 8-hour caps.
		get { return LicenseTailoring.GetClientTolerancePeriodExtended (ProductRules.ScaleFlag (false)); }
	}

	/// <summary>
	/// A lazy view over productList rather than a snapshot.
	/// </summary>
	public IEnumerable<ILicenseCarrier> Products { get { return productList.Cast<ILicenseCarrier> (); } }

	public LicenseData State { get; private set; }

	public Edition CheckState { get; protected set; }

	/// <summary>
	/// Looked up on every access from the current State, so after RunDongleCheck replaces State the
	/// rules follow the new license.
	/// </summary>
	protected IProductRules ProductRules { get { return Rules.GetProductRules (State.Code); } }

	protected ILicenseTailoring LicenseTailoring { get { return Tailorings.GetLicenseTailoring (State.Owner); } }
	#endregion accessor-properties


	/// <summary>
	/// ToArray runs inside the read lock, so products are enumerated while the lock is held. When
	/// argFilterEnabled is false, each item carries only the resource name.
	/// </summary>
	public virtual ProductGroup BuildReport (bool argFilterEnabled, bool argAllowTolerance, bool argAllowGrace) {
		LogHelper.WriteInformation (Logger, 1020000350, new object[] { Describe (false), argFilterEnabled, argAllowTolerance });

		using (Logger.BeginScope<string> ("BuildReport")) {
			using (Locks.ReadLock ()) {
				return new ProductGroup () {
					Name  = ProviderId,
					Items = Products.Select<ILicenseCarrier, LicenseResource3> (product => argFilterEnabled
								? product.CreateSession (argAllowTolerance, argAllowGrace)
								: new LicenseResource3 () { Name = product.ResourceName }).ToArray ()
				};
			}
		}
	} // BuildReport

	public virtual void LogStatus () {
		LogHelper.WriteInformation (Logger, 1020000360, new object[] { Describe (false) });
	} // LogStatus

	/// <summary>
	/// Adds three carriers named after the provider. For example, a provider id "p1" gives
	/// "p1/users", "p1/printers" and "p1/outputs". They are activated in that order.
	/// </summary>
	public virtual void Initialize () {
		LogHelper.WriteInformation (Logger, 1020000370, new object[] { Describe (false) });

		productList.Add (new UserLicense (string.Concat (ProviderId, "/users"), this));
		LogHelper.WriteInformation (Logger, 1020001420, Array.Empty<object> ());
		productList.Add (new PrinterLicense (string.Concat (ProviderId, "/printers"), this, new LicenseFileStore (Logger)));
		productList.Add (new OutputLicenseManager (string.Concat (ProviderId, "/outputs"), this, new LicenseFileStore (Logger)));
		LogHelper.WriteInformation (Logger, 1020000380, new object[] { productList.Count });

		foreach (ILicenseCarrier product in Products) {
			product.Activate ();
		}
	} // Initialize

	public virtual void CompleteCheck (bool argForce) {
		LogHelper.WriteInformation (Logger, 1020000390, new object[] { Describe (false), argForce });

		// Reads and clears the request flag in one atomic step. A RequestCheck that arrives after
		// this line stays set for the next call.
		int wasPending = Interlocked.Exchange (ref pending, 0);
		RunDongleCheck (argForce, wasPending != 0);

		foreach (ILicenseCarrier product in Products) {
			product.SetOffline (argForce);
		}
		// Runs after the products are updated, so it sees the CheckState that this pass may have
		// set.
		ApplyTolerance ();
	} // CompleteCheck

	public void RequestCheck () {
		// Repeated calls before the next CompleteCheck collapse into a single requested check.
		Interlocked.Exchange (ref pending, 1);
	} // RequestCheck

	public virtual void Shutdown () {
		LogHelper.WriteInformation (Logger, 1020000400, new object[] { Describe (false) });

		// Walks backwards so that RemoveAt never shifts an entry that has not been visited yet.
		// Products are therefore torn down in reverse order of Initialize: outputs, printers,
		// users.
		for (int index = productList.Count - 1; index >= 0; index--) {
			LogHelper.WriteInformation (Logger, 1020000410, new object[] { index, productList [index].GetStatus (false, false) });
			ILicenseCarrier product = productList [index];
			product.Deactivate ();
			productList.RemoveAt (index);
		}
		LicenseService.Dispose ();
	} // Shutdown

	/// <summary>
	/// Entries comes from a LINQ Select, so each product's GetStatus runs only when Entries is
	/// enumerated. With false it is empty, which is the form used in the log calls.
	/// </summary>
	public virtual ILicenseGroup Describe (bool argIncludeProducts = false) {
		return new LicenseGroup () {
			Label   = ProviderId,
			Entries = argIncludeProducts
						? Products.Select<ILicenseCarrier, ILicenseStatus> (product => product.GetStatus (false, false))
						: Enumerable.Empty<ILicenseStatus> ()
		};
	} // Describe

	public virtual void OnCheckStarting () {
	}

	public virtual void OnCheckCompleted () {
	}

	protected virtual void RunDongleCheck (bool argForce, bool argRequested) {
		LogHelper.WriteInformation (Logger, 1020000650, new object[] { Describe (false), argForce });

		// Once a non-default key status has been recorded and the license is not valid, no further
		// checks run.
		if (State.State != default (KeyStatus) && !State.IsValid) {
			return;
		}

		using (Locks.UpgradeableReadLock ()) {
			// Before the first successful check (Unknown or Starting), the interval is zero while
			// IsStarting is true and the startup delay otherwise. After that it is the regular
			// check period.
			TimeSpan interval = (CheckState == Edition.Unknown || CheckState == Edition.Starting)
									? (IsStarting ? TimeSpan.Zero : Configuration.DongleCheckStartupDelay)
									: Configuration.DongleCheckPeriod;
			DateTime timestampNow = Clock.CurrentTime;

			// A negative elapsed time, which happens when the clock moves backwards, also triggers
			// a check. For example, with a 5-minute period and lastCheck at 10:00, a time of 10:03
			// is skipped but 9:58 runs.
			if (argForce || timestampNow - lastCheck >= interval || timestampNow - lastCheck < TimeSpan.Zero) {
				LogHelper.WriteInformation (Logger, 1020000660, new object[] {
					DateFormatter.ToTimestampSpec (timestampNow), DateFormatter.ToTimestampSpec (lastCheck),
					interval, IsStarting, CheckState, Configuration.DongleCheckStartupDelay });

				LicenseData status = LicenseService.BuildLicenseStatus (false, argRequested);
				CompareResult result = LicenseData.CompareLicenses (status, State);
				LogHelper.WriteInformation (Logger, 1020000670, new object[] { result });

				switch (result) {
					case CompareResult.Same:
						break;
					case CompareResult.Newer:
					case CompareResult.Older:
					case CompareResult.Changed:
					case CompareResult.Replaced:
						// The upgradeable read lock is already held, so taking the write lock here
						// upgrades it. Products never see State and CheckState partly updated.
						using (Locks.WriteLock ()) {
							State = status;
							CheckState = Edition.Checked;
							foreach (ILicenseCarrier product in Products) {
								product.Apply (status);
							}
						}
						break;
					default:
						// Throwing here skips the lastCheck update, so the next call retries
						// without waiting a full interval.
						throw new InvalidOperationException ($"Unexpected result: {result}");
				}

				// Taken after the check rather than from timestampNow, so the next interval is
				// counted from the end of this check.
				lastCheck = Clock.CurrentTime;
				LogHelper.WriteInformation (Logger, 1020000710, new object[] { DateFormatter.ToTimestampSpec (lastCheck) });
				OnCheckStarting ();
				Trace.WriteLine ("Dongle check completed");
				OnCheckCompleted ();
			}
		}
	} // RunDongleCheck

	protected virtual void ApplyTolerance () {
		// Runs its body only once. It keeps returning early until a check has set CheckState to
		// Checked, and then sets startupDone.
		if (startupDone) {
			return;
		}
		if (CheckState != Edition.Checked) {
			return;
		}

		bool extended = LicenseTailoring.GetClientTolerancePeriodExtended (ProductRules.ScaleFlag (false));
		// For example, a configured period of 24 hours on a non-extended license is capped to 8
		// hours, and one of 100 hours on an extended license is capped to 72.
		TimeSpan maximumTolerance = extended ? TimeSpan.FromHours (72d) : TimeSpan.FromHours (8d);

		if (Configuration.ClientTolerancePeriod > maximumTolerance) {
			using (Locks.WriteLock ()) {
				var settings = Settings.GetSettings (ProviderId) as CalviVia.LicenseProviderSettings;
				// The stored settings are compared again under the write lock, so they are saved
				// only when the persisted value still exceeds the cap.
				if (settings!.ClientTolerancePeriod > maximumTolerance) {
					settings.ClientTolerancePeriod = maximumTolerance;
					Settings.SaveSettings (ProviderId, settings);
				}
			}
		}
		startupDone = true;
	} // ApplyTolerance

	public override string ToString () {
		string texttypename = this.GetType ().Name;
		return $"{texttypename}: Owner: {State.Owner}, KeyStatus: {State.State}, Products: {productList.Count}";
	}

	#region private

	private readonly String providerID;

	private readonly ILicenseProviderConfiguration  providerConfiguration_;
	private readonly ILockProvider                  locks_;
	private readonly ISessionRegistry               registry_;
	private readonly ILeaseRegistry                 reporter_;
	private readonly ILicenseHostAware              catalog_;
	private readonly ILicenseRequester              ruleSource_;
	private readonly ILicenseEvents                 transport_;
	private readonly ILicenseFileLoader             rules_;
	private readonly ILicenseTailoringProvider      tailorings_;
	private readonly ProviderSettingsStorage        settings_;
	private readonly LicenseManager                 licenseService_;
	private readonly IExpirable                     timeProvider_;
	private readonly ILicenseTimed                  host_;
	private readonly ILogger                        applicationLogger_;

	private bool isStarting;

	/// <summary>
	/// Changed only by Initialize and Shutdown; the other methods read it through Products.
	/// </summary>
	protected List<ILicenseCarrier> productList;
	protected DateTime lastCheck;
	protected bool startupDone;
	/// <summary>
	/// Holds 0 or 1 as an int so it can be used with Interlocked.Exchange; RequestCheck sets it and
	/// CompleteCheck clears it.
	/// </summary>
	protected int pending;
    #endregion private
} // DongleLicenseProvider
