/*
 * Hosts a set of license modules and serves queries and license operations against the products
 * they carry. Start gathers modules from the host source, initializes them and runs one processing
 * pass. An optional background thread then repeats that pass on a configured period or when
 * signalled. Queries run under the lock provider's read lock and check-out, check-in and property
 * changes under its write lock, while startup, shutdown and signalling use its upgradeable read
 * lock. Stop joins the thread, shuts modules down in reverse order and disposes the lock provider
 * and signals; the TRACE define keeps the Trace.WriteLine calls after successful operations
 * compiled in.
 */
#define TRACE

using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

using PellaRix;

public partial class LicenseServer : IDisposableHost, IDisposable
{
  #region Fields

  private readonly ILicenseServerConfiguration _Configuration;
  private readonly ILockProvider _Database;
  private readonly ISessionRegistry _ResourceIndex;
  private readonly ILeaseRegistry _LicenseCache;
  private readonly ILicenseServerStorage _Archive;
  private readonly ILicenseRequester _Loader;
  private readonly ILicenseEvents _Persistence;
  private readonly IExpirable _Timing;
  protected ILogger logger;

  /// <summary>
  /// Filled by InitializeModules and emptied by Stop; Resources and every query enumerate it live,
  /// so they see only modules added so far.
  /// </summary>
  protected List<ILicenseHost> modules;
  protected ILicenseHostSource moduleProvider;
  /// <summary>
  /// Null until StartBackgroundThread runs and set back to null by StopBackgroundThread; Stop uses
  /// the null check to decide whether a thread must be joined.
  /// </summary>
  protected Thread backgroundThread;
  /// <summary>
  /// Created with the thread; once set, BackgroundLoop leaves its loop after the current pass.
  /// </summary>
  protected ManualResetEventSlim stopSignal;
  /// <summary>
  /// Set by SignalBackgroundWork and read-and-reset by BackgroundLoop under a lock on this object;
  /// its set state becomes the forceCleanup flag of the next pass.
  /// </summary>
  protected ManualResetEventSlim wakeSignal;
  /// <summary>
  /// Starts at MinValue, so the first DailyMaintenance call finds today later than this date and
  /// always purges once.
  /// </summary>
  protected DateTime lastMaintenanceDate;

  #endregion Fields

  #region Constructors

  /// <summary>
  /// Only stores the dependencies; no module is loaded and no thread started until Start and
  /// StartBackgroundThread are called.
  /// </summary>
  public LicenseServer(
    ILicenseServerConfigurationEffective configuration,
    ILockProvider database,
    ISessionRegistry resourceIndex,
    ILeaseRegistry licenseCache,
    ILicenseServerStorage archive,
    ILicenseRequester loader,
    ILicenseEvents persistence,
    IExpirable timing,
    ILogger<LicenseServerLogCategory> serverLogger,
    ILicenseHostSource hostFactory)
  {
    modules = new List<ILicenseHost>();
    lastMaintenanceDate = DateTime.MinValue;
    _Configuration = configuration;
    _Database = database;
    _ResourceIndex = resourceIndex;
    _LicenseCache = licenseCache;
    _Archive = archive;
    _Loader = loader;
    _Persistence = persistence;
    _Timing = timing;
    logger = serverLogger;
    moduleProvider = hostFactory;
  }

  #endregion Constructors


  #region Properties

  public ILicenseServerConfiguration Configuration
  {
    get
    {
      return _Configuration;
    }
  }

  public ILockProvider Database
  {
    get
    {
      return _Database;
    }
  }

  public ISessionRegistry ResourceIndexAccess
  {
    get
    {
      return _ResourceIndex;
    }
  }

  public ILeaseRegistry LicenseCacheAccess
  {
    get
    {
      return _LicenseCache;
    }
  }

  public ILicenseServerStorage ArchiveAccess
  {
    get
    {
      return _Archive;
    }
  }

  public ILicenseRequester LoaderAccess
  {
    get
    {
      return _Loader;
    }
  }

  public ILicenseEvents Persistence
  {
    get
    {
      return _Persistence;
    }
  }

  public IExpirable Timing
  {
    get
    {
      return _Timing;
    }
  }

  public ILogger Logger
  {
    get
    {
      return this.logger;
    }
  }

  public IEnumerable<ILicenseHost> Modules
  {
    get
    {
      return modules;
    }
  }
  /// <summary>
  /// Flattens the Products of every module on each enumeration, in module order, so later changes
  /// to the module list show up in later queries.
  /// </summary>
  public IEnumerable<ILicenseCarrier> Resources
  {
    get
    {
      return Modules.SelectMany(module => module.Products);
    }
  }

  #endregion Properties


  #region Methods: Server

  /// <summary>
  /// Carriers that are not ServerContextBase are skipped; quantity is handed to each matching
  /// context's GetSessions, and the sessions of all matching contexts are concatenated.
  /// </summary>
  public IEnumerable<ILicenseSession> GetResourcesByType(LicenseResourceType resourceType, int quantity)
  {
    return
      Resources
      .OfType<ServerContextBase>()
      .Where(context => context.ResourceKind == resourceType)
      .SelectMany(context => context.GetSessions(quantity));
  }

  /// <summary>
  /// Loads modules, then runs one processing pass with forceCleanup false; the background thread is
  /// not started here and needs a separate StartBackgroundThread call.
  /// </summary>
  public virtual void Start()
  {
    using (LogHelper.BeginOperation(Logger, 1010000780))
    {
      LogHelper.Info(Logger, 10000010, AlviTro.Properties.Resources.LogServerStarted,
        new object[] { Configuration.PortNumber, Configuration.UseHttps ? "https" : "http", Configuration.SslCertificate });

      LoadConfiguration();
      RunProcessing(false);
    }
  }

  /// <summary>
  /// The thread is stopped first so no processing pass runs while modules are being shut down and
  /// removed.
  /// </summary>
  public virtual void Stop()
  {
    using (LogHelper.BeginOperation(Logger, 1010000790))
    {
      // stop the background thread if it exists
      if (backgroundThread != null)
        StopBackgroundThread();

      // iterate in reverse order
      {
        using (Database.UpgradeableReadLock())
        {
          // Walking from the end keeps RemoveAt from shifting the indices still to be visited and
          // shuts modules down in reverse of the order they were added.
          for (int i = modules.Count - 1; i >= 0; i--)
          {
            modules[i].Shutdown();
            modules.RemoveAt(i);
          }
        }
      }

      LogHelper.Debug(Logger, 1010000010, Array.Empty<object>());
      // Disposed only after the loop, because module shutdown above still runs inside one of its
      // locks.
      Database.Dispose();
      // The signals exist only if the background thread was started; stopSignal is already null
      // when StopBackgroundThread ran, hence the null-conditional calls.
      stopSignal?.Dispose();
      wakeSignal?.Dispose();
      LogHelper.Info(Logger, 10000040, AlviTro.Properties.Resources.LogServerStopped, Array.Empty<object>());
    }
  }

  public void Dispose()
  {
    Stop();
  }

  /// <summary>
  /// Hook called right before the Trace line that follows each successful license operation; empty
  /// here and meant for overriding, like AfterOperation.
  /// </summary>
  public virtual void BeforeOperation()
  {
    //do nothing
  }

  public virtual void AfterOperation()
  {
    //do nothing
  }

  /// <summary>
  /// Runs under the upgradeable read lock in a fixed order: the requester is initialized, a
  /// persisted license file is handed to the events object if it exists, then modules are gathered,
  /// logged and initialized.
  /// </summary>
  protected virtual void LoadConfiguration()
  {
    using (LogHelper.BeginOperation(Logger, 1010000800))
    {
      using (Database.UpgradeableReadLock())
      {
        LoaderAccess.Initialize();
        string persistedFile = Path.Combine(AppPaths.GetDataDirectory(), "license.persisted");
        if (File.Exists(persistedFile))
        {
          Persistence.Notify(persistedFile);
        }
        InitializeModules();
        StartModules();
      }
    }
  }

  protected virtual void InitializeModules()
  {
    LogHelper.Debug(Logger, 1010000020, Array.Empty<object>());
    // Appends to whatever the list already holds, then asks each module to log its status before
    // any of them is initialized.
    modules.AddRange(moduleProvider.GetItems());
    foreach (ILicenseHost module in this.Modules)
      module.LogStatus();
  }

  /// <summary>
  /// Runs only after every module has been added, so each Initialize call happens with the complete
  /// module list in place.
  /// </summary>
  protected virtual void StartModules()
  {
    LogHelper.Debug(Logger, 1010000030, Array.Empty<object>());
    foreach (ILicenseHost module in this.Modules)
      module.Initialize();
  }

  #endregion Methods: Server

  #region Server background thread

  /// <summary>
  /// Both signals are created before the thread starts because BackgroundLoop reads wakeSignal and
  /// waits on stopSignal from its first iteration.
  /// </summary>
  public virtual void StartBackgroundThread()
  {
    using (LogHelper.BeginOperation(Logger, 1010000810))
    {
      backgroundThread =
  new Thread(BackgroundLoop) { Name = "License Management Server.Background Thread" };
      stopSignal = new ManualResetEventSlim();
      wakeSignal = new ManualResetEventSlim();
      backgroundThread.Start();
    }
  }

  /// <summary>
  /// Runs daily maintenance and then each module's CompleteCheck with the given flag; it takes no
  /// lock of its own and always returns true.
  /// </summary>
  public virtual bool RunProcessing(bool forceCleanup)
  {
    using (LogHelper.BeginOperation(Logger, 1010000820))
    {
      LogHelper.Debug(Logger, 1010000830, new object[] { forceCleanup });
      DailyMaintenance();
      LogHelper.Debug(Logger, 1010000040, Array.Empty<object>());
      foreach (ILicenseHost module in this.Modules)
      {
        module.CompleteCheck(forceCleanup);
      }

      return true;
    }
  }

  public virtual void PurgeExpiredEntries()
  {
    // The cutoff lies ten minutes ahead: at a current time of 12:00 it is 12:10, so entries
    // expiring within the next ten minutes are purged too.
    TimeSpan delay = TimeSpan.FromMinutes(10);
    DateTime expiryTime = Timing.CurrentTime + delay;
    // The cheaper HasExpired test runs without the lock, and the lock is only taken when there is
    // something to purge.
    if (LicenseCacheAccess.HasExpired(expiryTime))
    {
      using (Database.UpgradeableReadLock())
      {
        LicenseCacheAccess.PurgeExpired(expiryTime);
      }
    }
  }

  /// <summary>
  /// Join blocks until BackgroundLoop returns, so the thread field and stopSignal are only cleared
  /// after the thread has finished; wakeSignal is left for Stop to dispose.
  /// </summary>
  public virtual void StopBackgroundThread()
  {
    using (LogHelper.BeginOperation(Logger, 1010000840))
    {
      stopSignal.Set();
      LogHelper.Debug(Logger, 1010000060, Array.Empty<object>());
      backgroundThread.Join();
      LogHelper.Debug(Logger, 1010000070, Array.Empty<object>());
      backgroundThread = null;
      stopSignal.Dispose();
      stopSignal = null;
    }
  }

  /// <summary>
  /// Requires StartBackgroundThread to have run, since a lock on a null wakeSignal throws; locking
  /// the signal object matches the read-and-reset in BackgroundLoop so a set cannot fall between
  /// them.
  /// </summary>
  public virtual void SignalBackgroundWork()
  {
    using (LogHelper.BeginOperation(Logger, 1010000850))
    {
      using (Database.UpgradeableReadLock())
      {
        lock (wakeSignal)
        {
          wakeSignal.Set();
        }
      }
    }
  }

  /// <summary>
  /// Runs one pass at once, then waits on both signals for up to BackgroundProcessingPeriod.
  /// WaitAny returns 0 for the stop signal, which ends the loop; it returns 1 for the wake signal,
  /// or WaitHandle.WaitTimeout when the period passes, and both start another pass. When both
  /// signals are set, WaitAny reports the lowest index, so stop wins. After a wake, the next
  /// iteration reads IsSet as true and the pass runs with forceCleanup true; after a timeout it
  /// runs with false.
  /// </summary>
  protected virtual void BackgroundLoop()
  {
    LogHelper.Debug(Logger, 1010000080, Array.Empty<object>());
    do
    {
      bool forceCleanup;
      // Capture the signal state and reset it under one lock, so that no thread can set the
      // signal in between and have its request lost.
      lock (wakeSignal)
      {
        forceCleanup = wakeSignal.IsSet;
        wakeSignal.Reset();
      }
      RunProcessing(forceCleanup);
    }
    while (WaitHandle.WaitAny(new WaitHandle[] { stopSignal.WaitHandle, wakeSignal.WaitHandle }, Configuration.BackgroundProcessingPeriod) != 0);
    LogHelper.Debug(Logger, 1010000100, Array.Empty<object>());
    LogHelper.Debug(Logger, 1010000110, Array.Empty<object>());
  }

  /// <summary>
  /// Compares calendar dates only, so the purge runs at most once per local day however often
  /// passes run. With LogDaysPreserved of 30, entries older than today minus 30 days are removed.
  /// </summary>
  protected virtual void DailyMaintenance()
  {
    LogHelper.Debug(Logger, 1010000120, Array.Empty<object>());
    bool timeToRemove =
      DateTime.Today > lastMaintenanceDate.Date;
    if (timeToRemove)
    {
      LogHelper.Debug(Logger, 1010000130, Array.Empty<object>());
      //purge log entries older than the preserved days
      ArchiveAccess.Store.RemoveOlderThan(DateTime.Today.AddDays(-this.Configuration.LogDaysPreserved));
      //remember the last time we did this
      lastMaintenanceDate = DateTime.Today;
    }
  }
  #endregion Server background thread

  #region Methods: Queries

  /// <summary>
  /// The Title is the executing assembly's version. includeLicensed chooses between a full report
  /// per module and a stub holding only its ProviderId; includeUnlicensed does the same for
  /// resources, with a stub holding only the resource name. Both arrays are built with ToArray
  /// while the read lock is still held.
  /// </summary>
  public virtual ProductCatalog GetServerInfo(bool includeLicensed, bool includeUnlicensed, bool includeExpired, bool includeHidden)
  {
    using (LogHelper.BeginOperation(Logger, 1010000860))
    {
      using (Database.ReadLock())
      {
        LogHelper.Debug(Logger, 1010000870, new object[] { includeLicensed, includeUnlicensed, includeExpired });
        return new ProductCatalog
        {
          Title = Assembly.GetExecutingAssembly().GetName().Version.ToString(),
          Items = Modules
            .Select(module => includeLicensed
              ? module.BuildReport(includeUnlicensed, includeExpired, includeHidden)
              : new ProductGroup { Name = module.ProviderId })
            .ToArray(),
          Groups = Resources
            .Select(resource => includeUnlicensed
              ? resource.CreateSession(includeExpired, includeHidden)
              : new LicenseResource3 { Name = resource.ResourceName })
            .ToArray()
        };
      }
    }
  }

  /// <summary>
  /// Picks the first module whose ProviderId equals the name and returns null when none matches.
  /// </summary>
  public virtual ProductGroup FindLicenseByName(string name, bool includeUnlicensed, bool includeExpired, bool includeHidden)
  {
    using (LogHelper.BeginOperation(Logger, 1010000880))
    {
      using (Database.ReadLock())
      {
        LogHelper.Debug(Logger, 1010000890, new object[] { name, includeUnlicensed, includeExpired });
        return Modules.FirstOrDefault(module => module.ProviderId == name)?.BuildReport(includeUnlicensed, includeExpired, includeHidden);
      }
    }
  }

  /// <summary>
  /// Picks the first resource with a matching ResourceName and returns null when none matches.
  /// </summary>
  public virtual LicenseResource3 FindResourceByName(string resourceName, bool includeExpired, bool includeHidden)
  {
    using (LogHelper.BeginOperation(Logger, 1010000900))
    {
      using (Database.ReadLock())
      {
        LogHelper.Debug(Logger, 1010000910, new object[] { resourceName, includeExpired });
        return Resources.FirstOrDefault(resource => resource.ResourceName == resourceName)?.CreateSession(includeExpired, includeHidden);
      }
    }
  }

  /// <summary>
  /// With a product name, only the first ServerContextBase of that name is asked for the key; with
  /// a null or empty name, the sessions of every context are searched for the key. Either path
  /// yields null on no match.
  /// </summary>
  public virtual JsonModel25 FindProduct(string productName, string key, bool acquire)
  {
    using (LogHelper.BeginOperation(Logger, 1010000920))
    {
      using (Database.ReadLock())
      {
        LogHelper.Debug(Logger, 1010000930, new object[] { productName, key });
        if (!string.IsNullOrEmpty(productName))
        {
          return Resources
            .OfType<ServerContextBase>()
            .FirstOrDefault(context => context.ResourceName == productName)
            ?.GetProduct(key, acquire);
        }
        return FindResourceByKey(key)?.Acquire(acquire);
      }
    }
  }

  /// <summary>
  /// The returned sequence is lazy, so BuildReport runs only when the caller enumerates it, after
  /// this method has left its operation scope and read lock.
  /// </summary>
  public virtual IEnumerable<ProductGroup> ListLicenses(bool includeAll, bool expired, bool hidden)
  {
    using (LogHelper.BeginOperation(Logger, 1010000940))
    {
      using (Database.ReadLock())
      {
        LogHelper.Debug(Logger, 1010000950, new object[] { includeAll, expired });
        return Modules.Select(module => module.BuildReport(includeAll, expired, hidden));
      }
    }
  }

  /// <summary>
  /// Lazy like ListLicenses: CreateSession runs at enumeration time, after the read lock has been
  /// released.
  /// </summary>
  public virtual IEnumerable<LicenseResource3> ListResources(bool enabled, bool visible)
  {
    using (LogHelper.BeginOperation(Logger, 1010000960))
    {
      using (Database.ReadLock())
      {
        LogHelper.Debug(Logger, 1010000970, new object[] { enabled });
        return Resources.Select(resource => resource.CreateSession(enabled, visible));
      }
    }
  }

  /// <summary>
  /// As an iterator, nothing here runs, not even the lock, until the caller enumerates, and the
  /// read lock stays held across every yield until enumeration ends or the enumerator is disposed.
  /// A null or empty name matches all contexts; a negative count takes every session group, and a
  /// non-negative count takes only that group index. With three groups, count 1 yields the sessions
  /// of group 1, while count 5 yields nothing for that context.
  /// </summary>
  public virtual IEnumerable<JsonModel25> SearchResources(string name, int count, bool visible)
  {
    using (LogHelper.BeginOperation(Logger, 1010000980))
    {
      using (Database.ReadLock())
      {
        LogHelper.Debug(Logger, 1010000990, new object[] { name, count });
        bool matchAll = string.IsNullOrEmpty(name);
        bool allGroups = count < 0;
        foreach (ILicenseCarrier carrier in Resources.OfType<ServerContextBase>().Where(resource => matchAll || resource.ResourceName == name))
        {
          // The loop variable is typed as the interface, so the cast recovers the context type
          // that OfType already filtered for.
          ServerContextBase context = (ServerContextBase)carrier;
          if (allGroups)
          {
            foreach (ILicenseSession session in context.SessionGroups.SelectMany(group => group))
            {
              yield return session.Acquire(visible);
            }
          }
          else if (count < context.SessionGroups.Length)
          {
            foreach (ILicenseSession session in context.SessionGroups[count])
            {
              yield return session.Acquire(visible);
            }
          }
        }
      }
    }
  }

  /// <summary>
  /// True if any resource is version-compatible with the request, or if any resource has a trial
  /// license whatever the request asks.
  /// </summary>
  public virtual bool HasResource(LicenseInfo4 request)
  {
    using (LogHelper.BeginOperation(Logger, 1010001000))
    {
      using (Database.ReadLock())
      {
        LogHelper.Debug(Logger, 1010001010, new object[] { request });
        return Resources.Any(resource => VersionComparer.IsCompatibleWith(resource.Info, request) || resource.License.IsTrial);
      }
    }
  }

  /// <summary>
  /// Searches each context's Sessions dictionary in resource order and returns the first hit, or
  /// null; it takes no lock, so callers must hold one.
  /// </summary>
  protected virtual ILicenseSession FindResourceByKey(string key)
  {
    LogHelper.Debug(Logger, 1010000140, new object[] { key });
    foreach (ILicenseCarrier carrier in Resources.OfType<ServerContextBase>())
    {
      ILicenseSession session;
      if (((ServerContextBase)carrier).Sessions.TryGetValue(key, out session))
      {
        LogHelper.Debug(Logger, 1010000150, new object[] { session.GetState(false) });
        return session;
      }
    }
    LogHelper.Debug(Logger, 1010000160, Array.Empty<object>());
    return null;
  }

  #endregion Methods: Queries

  #region Methods: License operations

  /// <summary>
  /// Chooses the first product that is an ILicenseProvider of the requested resource kind and
  /// returns its TryConsume result; a missing provider ends in UnsupportedResourceTypeException.
  /// </summary>
  public virtual bool CheckOutByType(LicenseDetails target)
  {
    using (LogHelper.BeginOperation(Logger, 1010002000))
    {
      using (Database.WriteLock())
      {
        ILicenseProvider provider = Modules
          .SelectMany(module => module.Products)
          .OfType<ILicenseProvider>()
          .FirstOrDefault(candidate => candidate.ResourceKind == target.ResourceType);
        if (provider == null)
        {
          throw new UnsupportedResourceTypeException(
            $"{ResourceStrings.GetString(3299)}{target.Product}{ResourceStrings.GetString(3257)}{target.Version}{ResourceStrings.GetString(3214)}{target.ResourceType}{ResourceStrings.GetString(2943)}",
            target.ResourceType);
        }
        return provider.TryConsume(target);
      }
    }
  }

  /// <summary>
  /// Same provider selection as CheckOutByType; count comes straight from the provider's
  /// ConsumeLicense.
  /// </summary>
  public virtual void GetCount(LicenseRecord resourceRequest, out int count)
  {
    using (LogHelper.BeginOperation(Logger, 1010002010))
    {
      using (Database.WriteLock())
      {
        ILicenseProvider provider = Modules
          .SelectMany(module => module.Products)
          .OfType<ILicenseProvider>()
          .FirstOrDefault(candidate => candidate.ResourceKind == resourceRequest.ResourceType);
        if (provider == null)
        {
          throw new UnsupportedResourceTypeException(
            $"{ResourceStrings.GetString(2898)}{resourceRequest.Info}{ResourceStrings.GetString(3043)}{resourceRequest.Product}{ResourceStrings.GetString(12954)}{resourceRequest.ResourceType}{ResourceStrings.GetString(15331)}",
            resourceRequest.ResourceType);
        }
        provider.ConsumeLicense(resourceRequest, out count);
      }
    }
  }

  /// <summary>
  /// Works in two stages under the write lock. First it looks for an existing session that allows
  /// the request and answers from it through Lookup. Otherwise it collects contexts of the right
  /// kind that accept the request, throws RetryableLicenseException if there are none, and tries
  /// them in priority order until one returns a non-null result. If all of them return null, it
  /// throws the exception built by CreateCheckOutFailure.
  /// </summary>
  public virtual ActivationRequest CheckOut(LicenseResource2 checkOutRequest)
  {
    using (LogHelper.BeginOperation(Logger, 1010001020))
    {
      using (Database.WriteLock())
      {
        LogHelper.Debug(Logger, 1010001030, new object[] { checkOutRequest });
        ActivationRequest result = null;
        ILicenseSession session = FindAvailableResource(checkOutRequest);
        if (session != null)
        {
          LogHelper.Debug(Logger, 1010000170, new object[] { session.GetState(false) });
          result = session.Lookup(checkOutRequest);
          LogHelper.Info(Logger, 10000050, AlviTro.Properties.Resources.LogLicenseReCheckOut, new object[]
          {
            result.Identity.Owner, checkOutRequest.ResourceType, checkOutRequest.Key, checkOutRequest.Secret,
            checkOutRequest.Lifetime, result.Version, result.Token, checkOutRequest.Owner.ToString(),
            ((ILicenseCarrier)session.Owner).Host?.ProviderId
          });
          BeforeOperation();
          Trace.WriteLine(ResourceStrings.GetString(15314));
          AfterOperation();
          return result;
        }

        // This is a deferred query, so Any, OrderByPriority, the loop below and
        // CreateCheckOutFailure each evaluate it again.
        IEnumerable<ServerContextBase> candidates = Resources
          .OfType<ServerContextBase>()
          .Where(context => context.ResourceKind == checkOutRequest.ResourceType && context.CanCheckOut(checkOutRequest));
        if (!candidates.Any())
        {
          LogHelper.Warning(Logger, 10000060, AlviTro.Properties.Resources.LogLicenseCheckOutFailure, new object[]
          {
            checkOutRequest.Owner.ToString(), checkOutRequest.Header.ToString(), checkOutRequest.ResourceType,
            checkOutRequest.Key, checkOutRequest.Secret, checkOutRequest.Lifetime
          });
          throw new RetryableLicenseException(
            $"{ResourceStrings.GetString(15288)}{checkOutRequest.Header}{ResourceStrings.GetString(15244)}{checkOutRequest.Owner}{ResourceStrings.GetString(14960)}");
        }

        // Highest priority is tried first; OrderByDescending is stable, so with priorities 1, 5
        // and 5 the two 5s keep their resource order and the 1 comes last.
        candidates = OrderByPriority(candidates, checkOutRequest);
        foreach (ServerContextBase context in candidates)
        {
          if ((result = context.CheckOut(checkOutRequest)) != null)
          {
            LogHelper.Info(Logger, 10000070, AlviTro.Properties.Resources.LogLicenseCheckOutSuccess, new object[]
            {
              result.Identity.Owner, checkOutRequest.ResourceType, checkOutRequest.Key, checkOutRequest.Secret,
              checkOutRequest.Lifetime, result.Version, result.Token, checkOutRequest.Owner.ToString(),
              ((ILicenseCarrier)context).Host?.ProviderId
            });
            BeforeOperation();
            Trace.WriteLine(ResourceStrings.GetString(14962));
            AfterOperation();
            return result;
          }
        }
        // Reached only after Any returned true, so the failure builder receives a non-empty,
        // priority-ordered sequence.
        throw CreateCheckOutFailure(checkOutRequest, candidates);
      }
    }
  }

  /// <summary>
  /// Finds the session by the request's Region and lets its owning context do the check-out. If
  /// there is no session, a disabled event for that region whose state is Default produces a
  /// ForcedCheckInException built with the true flag; every other miss produces one without it.
  /// </summary>
  public virtual ActivationRequest CheckOutLicense(LicenseRequest request)
  {
    using (LogHelper.BeginOperation(Logger, 1010001040))
    {
      using (Database.WriteLock())
      {
        LogHelper.Debug(Logger, 1010001050, new object[] { request });
        ILicenseSession session;
        if (ResourceIndexAccess.TryGetSession(request.Region, out session))
        {
          ActivationRequest result = session.Owner.CheckOutLicense(request, session);
          LogHelper.Info(Logger, 10000080, AlviTro.Properties.Resources.LogLicenseCheckSuccess, new object[]
          {
            result.Identity.Owner, request.ResourceType, request.Signature, request.Host, result.Version, result.Token
          });
          BeforeOperation();
          Trace.WriteLine(ResourceStrings.GetString(14920));
          AfterOperation();
          return result;
        }

        LicenseEvent licenseEvent;
        if (LicenseCacheAccess.TryGetEvent(request.Region, LicenseFlag.Disabled, out licenseEvent))
        {
          LogHelper.Debug(Logger, 1010001170, new object[] { request.Region });
          if (licenseEvent.State == LicenseOption.Default)
          {
            LogHelper.Warning(Logger, 10000090, AlviTro.Properties.Resources.LogLicenseCheckFailure, new object[] { request.Region });
            throw new ForcedCheckInException(true, string.Concat(ResourceStrings.GetString(14880), request.Region, ResourceStrings.GetString(14866)));
          }
        }
        LogHelper.Warning(Logger, 10000090, AlviTro.Properties.Resources.LogLicenseCheckFailure, new object[] { request.Region });
        throw new ForcedCheckInException(string.Concat(ResourceStrings.GetString(14880), request.Region, ResourceStrings.GetString(14866)));
      }
    }
  }

  /// <summary>
  /// Looks up the session by the request's Name and returns the owning context's CheckIn count; an
  /// unknown name logs a warning and throws ValidationLicenseException.
  /// </summary>
  public virtual int CheckIn(ProductRequest request)
  {
    using (LogHelper.BeginOperation(Logger, 1010001060))
    {
      using (Database.WriteLock())
      {
        LogHelper.Debug(Logger, 1010001070, new object[] { request });
        ILicenseSession session;
        if (ResourceIndexAccess.TryGetSession(request.Name, out session))
        {
          int result = session.Owner.CheckIn(request, session);
          LogHelper.Info(Logger, 10000100, AlviTro.Properties.Resources.LogLicenseCheckInSuccess, new object[]
          {
            session.Owner.License.Owner, session.Owner.ResourceKind, session.Description,
            session.TotalCount, session.AvailableCount, request.Name
          });
          BeforeOperation();
          Trace.WriteLine(ResourceStrings.GetString(15080));
          AfterOperation();
          return result;
        }
        LogHelper.Warning(Logger, 10000110, AlviTro.Properties.Resources.LogLicenseCheckInFailure, new object[] { request.Name });
        throw new ValidationLicenseException(string.Concat(ResourceStrings.GetString(15052), request.Name, ResourceStrings.GetString(15010)));
      }
    }
  }

  /// <summary>
  /// A non-null sessionKey, even an empty one, is looked up in the session registry and resourceKey
  /// is then ignored; only a null sessionKey falls back to the key scan of FindResourceByKey. The
  /// error message names whichever key was used.
  /// </summary>
  public virtual void ForceCheckIn(string resourceKey, string sessionKey)
  {
    using (LogHelper.BeginOperation(Logger, 1010001080))
    {
      using (Database.WriteLock())
      {
        LogHelper.Debug(Logger, 1010001090, new object[] { resourceKey, sessionKey });
        ILicenseSession session = null;
        if (sessionKey != null)
        {
          ResourceIndexAccess.TryGetSession(sessionKey, out session);
        }
        else
        {
          session = FindResourceByKey(resourceKey);
        }
        if (session == null)
        {
          LogHelper.Debug(Logger, 1010000180, new object[] { resourceKey, sessionKey });
          throw new SessionNotFoundException(string.Concat(ResourceStrings.GetString(14705), sessionKey ?? resourceKey, ResourceStrings.GetString(9741)));
        }
        // Registers a forced check-in on the session; the log entry that follows reads
        // AvailableCount after this call.
        session.Register(CheckInReason.Forced);
        LogHelper.Info(Logger, 10000120, AlviTro.Properties.Resources.LogLicenseCheckedInForcefully, new object[]
        {
          session.Owner.License.Owner, session.Owner.ResourceKind, session.Description, sessionKey, session.AvailableCount
        });
        BeforeOperation();
        Trace.WriteLine(ResourceStrings.GetString(9969));
        AfterOperation();
      }
    }
  }

  /// <summary>
  /// The request's Settings value serves as the session key; when no session matches, a warning is
  /// logged and TimestampUpdateException is thrown.
  /// </summary>
  public virtual void UpdateTimestamp(JsonModel24 request)
  {
    using (LogHelper.BeginOperation(Logger, 1010001100))
    {
      using (Database.WriteLock())
      {
        LogHelper.Debug(Logger, 1010001070, new object[] { request });
        ILicenseSession session;
        if (ResourceIndexAccess.TryGetSession(request.Settings, out session))
        {
          session.Owner.UpdateTimestamp(request, session);
          LogHelper.Info(Logger, 10000150, AlviTro.Properties.Resources.LogLicenseUpdateTimeStampSuccess, new object[]
          {
            session.Owner.License.Owner, session.Owner.ResourceKind, session.Description,
            session.TotalCount, session.AvailableCount, request.Settings
          });
          BeforeOperation();
          Trace.WriteLine(ResourceStrings.GetString(9946));
          AfterOperation();
          return;
        }
        LogHelper.Warning(Logger, 10000140, AlviTro.Properties.Resources.LogLicenseUpdateTimeStampFailure, new object[] { request.Settings });
        throw new TimestampUpdateException(string.Concat(ResourceStrings.GetString(9894), request.Settings, ResourceStrings.GetString(9878)));
      }
    }
  }

  /// <summary>
  /// The info's Label serves as the session key; on a miss, the warning logs Label, Email and Tag,
  /// and ValidationLicenseException is thrown.
  /// </summary>
  public virtual void SetProperty(ClientInfo info)
  {
    using (LogHelper.BeginOperation(Logger, 1010001130))
    {
      using (Database.WriteLock())
      {
        LogHelper.Debug(Logger, 1010001140, new object[] { info });
        ILicenseSession session;
        if (ResourceIndexAccess.TryGetSession(info.Label, out session))
        {
          session.Owner.SetProperty(info, session);
          LogHelper.Info(Logger, 10000160, AlviTro.Properties.Resources.LogLicenseSetPropertyInSuccess, new object[]
          {
            session.Owner.License.Owner, session.Owner.ResourceKind, session.Description,
            session.TotalCount, session.AvailableCount, info.Label, info.Email, info.Tag
          });
          BeforeOperation();
          Trace.WriteLine(ResourceStrings.GetString(11344));
          AfterOperation();
          return;
        }
        LogHelper.Warning(Logger, 10000170, AlviTro.Properties.Resources.LogLicenseSetPropertyFailure, new object[] { info.Label, info.Email, info.Tag });
        throw new ValidationLicenseException(string.Concat(ResourceStrings.GetString(11324), info.Label, ResourceStrings.GetString(11298)));
      }
    }
  }

  /// <summary>
  /// Gathers sessions of the requested type, with Lifetime as the quantity, that allow the request.
  /// A session whose users include the request's Signature is preferred; otherwise the first
  /// candidate is used. With candidates A and B and the signature found only among B's users, B is
  /// returned; with no signature or no match, A is returned.
  /// </summary>
  protected virtual ILicenseSession FindAvailableResource(LicenseResource2 request)
  {
    ILicenseSession result = null;
    ILicenseSession[] candidates = GetResourcesByType(request.ResourceType, request.Lifetime)
      .Where(session => session.IsAllowed(request))
      .ToArray();
    if (candidates.Length == 0)
      return result;
    if (!string.IsNullOrEmpty(request.Signature))
    {
      result = candidates.FirstOrDefault(session => session.Users.Any(user => user.SessionId == request.Signature));
    }
    if (result == null)
    {
      result = candidates[0];
    }
    return result;
  }

  /// <summary>
  /// Pairs each context with its priority for this request before sorting, so GetPriority is called
  /// once per context per enumeration.
  /// </summary>
  protected virtual IEnumerable<ServerContextBase> OrderByPriority(IEnumerable<ServerContextBase> contexts, LicenseResource2 request)
  {
    LogHelper.Debug(Logger, 1010000190, Array.Empty<object>());
    return contexts
      .Select(context => (Context: context, Priority: context.GetPriority(request)))
      .OrderByDescending(pair => pair.Priority)
      .Select(pair => pair.Context);
  }

  /// <summary>
  /// Classifies the failure using the first context only: an active or trial license that is over
  /// the limit for the requested lifetime gives LimitReached, an active or trial one within the
  /// limit gives None, and any other status gives Inactive.
  /// </summary>
  protected virtual Exception CreateCheckOutFailure(LicenseResource2 request, IEnumerable<ServerContextBase> contexts)
  {
    ServerContextBase context = contexts.First();
    ErrorKind kind = ErrorKind.None;
    if (KeyStatusExtensions3.IsActiveOrTrial(context.License.Status))
    {
      if (context.IsOverLimit(request.Lifetime))
      {
        kind = ErrorKind.LimitReached;
      }
    }
    else
    {
      kind = ErrorKind.Inactive;
    }
    LogHelper.Warning(Logger, 10000060, AlviTro.Properties.Resources.LogLicenseCheckOutFailure, new object[]
    {
      request.Owner.ToString(), request.Header.ToString(), request.ResourceType, request.Key, request.Secret, request.Lifetime
    });
    string message =
      $"{ResourceStrings.GetString(11272)}{request.Header}{ResourceStrings.GetString(11485)}{request.Owner}{ResourceStrings.GetString(11127)}";
    return new LicenseStateException(message, kind, context.License);
  }

  #endregion Methods: License operations
}

