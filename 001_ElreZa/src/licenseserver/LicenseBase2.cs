using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using PellaRix;

/// <summary>
/// Why the slot limits of a resource are computed: a dongle check or the activation of the resource
/// </summary>
public enum UsageEvent
{
    Refresh,
    Activate,
}

/// <summary>
/// A licence resource of a provider: the user seats, the printer seats or the e-outputs
/// </summary>
public abstract class LicensedResource : ILicenseCarrier
{
    private readonly string resourceName;
    private readonly ILicenseHost host;
    private readonly LicenseResourceType resourceKind;

    protected LicensedResource(string resourceName, DongleLicenseProvider provider, LicenseResourceType resourceKind)
    {
        this.resourceName = resourceName;
        this.host = provider;
        this.resourceKind = resourceKind;
    }

    public string ResourceName => resourceName;

    public ILicenseHost Host => host;

    public LicenseResourceType ResourceKind => resourceKind;

    public LicenseInfo4 Info { get; protected set; } = new LicenseInfo4();

    public ILicenseInfo Policy { get; protected set; } = new ProductSettings();

    public ActivationRecord License { get; protected set; } = new LicenseData2();

    public Edition SessionCache { get; protected set; }

    public abstract LicenseResource3 CreateSession(bool includeConsumedLicenses, bool acquireLock);

    public abstract void Activate();

    public abstract void Apply(LicenseBase3 license);

    public abstract void SetOffline(bool offline);

    public abstract void Deactivate();

    public abstract ILicenseStatus GetStatus(bool includeConsumedLicenses = false, bool acquireLock = false);

    public virtual void Validate()
    {
    }

    public virtual void Reset()
    {
    }

    public virtual void Release()
    {
    }
}

/// <summary>
/// A seat resource (users, printers): its seats are lock blocks (ClientLockSession) in slots,
/// one slot for each resource of the dongle, with as many positions as the dongle grants.
/// </summary>
public abstract class LicenseBase2 : LicensedResource, ServerContextBase
{
    private readonly Dictionary<string, ILicenseSession> sessions = new Dictionary<string, ILicenseSession>();
    private List<ClientLockSession>[] slots;
    private int[] limits = Array.Empty<int>();
    private HashSet<(int, int)> importedCounters = new HashSet<(int, int)>();
    private LicenseSummary[] restored = Array.Empty<LicenseSummary>();
    private LicenseData currentProfile;
    private GracePeriodState overuseState;
    private DateTime overuseStartTime;
    private DateTime overuseEndTime;
    private DateTime lastUsageShift;
    private readonly List<int> usageHistory = new List<int>();

    protected LicenseBase2(string resourceName, DongleLicenseProvider provider, LicenseResourceType resourceKind)
        : base(resourceName, provider, resourceKind)
    {
        currentProfile = new LicenseData(Host.Clock.CurrentTime);
    }

    public event LicenseChangedHandler LicenseRequested;
    public event LicenseUpdatedHandler LicenseReturned;
    public event LicenseRenewedHandler LicenseChanged;
    public event LicenseRevokedHandler LicenseReleased;
    public event LicenseEventHandler ServerEvent;

    #region Product rules (the products override them)

    /// <summary>Lock blocks that nobody refreshes are checked in after the abandoned licence cleanup period</summary>
    public abstract bool IsEnabled { get; }

    public abstract bool RequiresCheckIn { get; }

    /// <summary>The resource counts its usage over a period of days</summary>
    public abstract bool IsPeriodic { get; }

    public virtual bool SupportsOffline => false;

    public virtual int PeriodLength => 0;

    public virtual int BonusCount => 1;

    public virtual TimeSpan CheckInterval => TimeSpan.Zero;

    /// <summary>The resource grants more seats than licensed for a grace period</summary>
    public virtual bool IsExpirable => false;

    public virtual TimeSpan OveruseGracePeriod => TimeSpan.Zero;

    public virtual TimeSpan ExpiredGracePeriod => TimeSpan.Zero;

    public virtual int Capacity => 1;

    public virtual int MaxUsage => 0;

    public abstract bool TryAcquire(ILicenseSession session, LicenseResource2 request);

    public abstract bool IsAllowed(LicenseResource2 request);

    #endregion

    #region State

    public LicenseData CurrentProfile
    {
        get { return currentProfile; }
        private set { currentProfile = value; }
    }

    public List<ClientLockSession>[] Slots
    {
        get { return slots; }
    }

    public Dictionary<string, ILicenseSession> Sessions
    {
        get { return sessions; }
    }

    public IEnumerable<ILicenseSession>[] SessionGroups
    {
        get { return slots ?? Array.Empty<List<ClientLockSession>>(); }
    }

    public GracePeriodState OveruseState
    {
        get { return overuseState; }
    }

    /// <summary>Since when the resource grants more seats than licensed</summary>
    public DateTime OveruseStartTime
    {
        get { return overuseStartTime; }
    }

    protected IProductRules ProductRules
    {
        get { return Host.Rules.GetProductRules(CurrentProfile.Code); }
    }

    protected ILicenseTailoring LicenseTailoring
    {
        get { return Host.Tailorings.GetLicenseTailoring(CurrentProfile.Owner); }
    }

    #endregion

    #region Lock blocks

    public IEnumerable<ILicenseSession> GetSessions(int index)
    {
        return slots != null && index >= 0 && index < slots.Length ? slots[index] : Enumerable.Empty<ILicenseSession>();
    }

    public JsonModel25 GetProduct(string key, bool acquire)
    {
        return sessions.TryGetValue(key, out ILicenseSession session) ? session.Acquire(acquire) : null;
    }

    public bool CanCheckOut(LicenseResource2 request)
    {
        return slots != null && request.Lifetime >= 0 && request.Lifetime < slots.Length && IsAllowed(request);
    }

    public int GetPriority(LicenseResource2 request)
    {
        return CurrentProfile.Priority;
    }

    /// <summary>The slot of the request has no free position</summary>
    public bool IsOverLimit(int count)
    {
        return slots != null && count >= 0 && count < slots.Length && FindFreePosition(count) < 0;
    }

    /// <summary>
    /// Checks a licence out in a new lock block: null when the licence is not valid or the slot is full
    /// </summary>
    public ActivationRequest CheckOut(LicenseResource2 request)
    {
        if (!CurrentProfile.IsValid || !CanCheckOut(request))
        {
            return null;
        }
        int position = FindFreePosition(request.Lifetime);
        if (position < 0)
        {
            return null;
        }
        ClientLockSession session = new ClientLockSession(this, request.Lifetime, position);
        ProductEventArgs requested = new ProductEventArgs(request, session);
        LicenseRequested?.Invoke(this, requested);
        ActivationRequest result = session.Check(request, LicenseMode.Single);
        slots[request.Lifetime].Add(session);
        sessions[session.Title] = session;
        LicenseReturned?.Invoke(this, new ActivationEventArgs(request, session, result, requested.State));
        SaveState();
        return result;
    }

    public ActivationRequest CheckOutLicense(LicenseRequest request, ILicenseSession session)
    {
        ActivationRequest result = session.Find(request);
        LicenseChanged?.Invoke(this, new SessionEventArgs(request, session, result, true));
        return result;
    }

    public int CheckIn(ProductRequest request, ILicenseSession session)
    {
        int result = session.CountUsed(request);
        SaveState();
        return result;
    }

    public void UpdateTimestamp(JsonModel24 request, ILicenseSession session)
    {
        session.Apply(request);
    }

    public void SetProperty(ClientInfo request, ILicenseSession session)
    {
        session.Resolve(request);
        SaveState();
    }

    /// <summary>A client joined the lock block</summary>
    public virtual void Touch(LicenseResource2 request, ClientLockSession session)
    {
        SaveState();
    }

    /// <summary>The lock block is empty: it leaves its slot</summary>
    public virtual void RemoveLicense(ProductRequest request, ClientLockSession session, LicenseMode mode, CheckInReason reason)
    {
        foreach (List<ClientLockSession> slot in SessionGroups)
        {
            slot.Remove(session);
        }
        sessions.Remove(session.Title);
        if (mode == LicenseMode.Single)
        {
            LicenseReleased?.Invoke(this, new ReportEventArgs(request, session, reason));
        }
    }

    /// <summary>
    /// The positions that the lease files of legacy clients hold (row = slot, column = position): no lock block takes them
    /// </summary>
    public void ImportCounters(IEnumerable<SlotItem> records)
    {
        importedCounters = new HashSet<(int, int)>(records.Select(record => (record.Row, record.Column)));
    }

    protected int FindFreePosition(int index)
    {
        int limit = index < limits.Length ? limits[index] : 0;
        for (int position = 1; position <= limit; position++)
        {
            if (!slots[index].Any(session => session.AvailableCount == position) && !importedCounters.Contains((index, position)))
            {
                return position;
            }
        }
        return -1;
    }

    #endregion

    #region Seat limits and overuse

    /// <summary>
    /// Positions of each slot: the resources that the dongle grants to this kind of resource
    /// </summary>
    public virtual int[] GetSlotLimits(UsageEvent usageEvent, DateTime clientLocalTime, LicenseData profile = null)
    {
        return (int[])(profile ?? CurrentProfile).GetResourceIds(ResourceKind).Clone();
    }

    protected virtual void ResetSlots(bool force, int[] limits, bool notify)
    {
        List<ClientLockSession>[] previous = slots ?? Array.Empty<List<ClientLockSession>>();
        slots = new List<ClientLockSession>[limits.Length];
        for (int index = 0; index < limits.Length; index++)
        {
            slots[index] = index < previous.Length ? previous[index] : new List<ClientLockSession>();
        }
        // the lock blocks that the new limits no longer hold are checked in
        foreach (ClientLockSession session in previous.SelectMany((slot, index) => slot.Where(block => index >= limits.Length || block.AvailableCount > limits[index])).ToArray())
        {
            session.ResetLocks(null, CheckInReason.Forced);
        }
        foreach (LicenseSummary summary in restored)
        {
            if (summary.Version >= 0 && summary.Version < slots.Length)
            {
                ClientLockSession session = new ClientLockSession(this, summary.Version, summary.Level);
                session.Restore(summary);
                slots[summary.Version].Add(session);
                sessions[session.Title] = session;
            }
        }
        restored = Array.Empty<LicenseSummary>();
        this.limits = limits;
    }

    protected virtual void OnProfileSet(LicenseData profile)
    {
    }

    public void ChangeState(GracePeriodState state, DateTime now)
    {
        if (state == overuseState)
        {
            return;
        }
        if (state == GracePeriodState.Overuse && overuseState == GracePeriodState.Normal)
        {
            overuseStartTime = now;
        }
        if (state == GracePeriodState.Warning)
        {
            overuseEndTime = now;
        }
        overuseState = state;
    }

    /// <summary>The resource is past the last day of its overuse grace period</summary>
    public bool HasCapacityOn(DateTime now)
    {
        return IsExpirable && overuseState == GracePeriodState.Overuse && now > overuseStartTime + OveruseGracePeriod;
    }

    /// <summary>A lock block of a periodic resource was checked in: it counts in the usage of the day</summary>
    public void RecordUsage(DateTime now)
    {
        RollingWindow.Advance(usageHistory, ref lastUsageShift, PeriodLength, now.ToLocalTime());
        if (usageHistory.Count > 0)
        {
            usageHistory[0]++;
        }
    }

    protected virtual void UpdateOveruse(DateTime now)
    {
        if (!IsExpirable || slots == null)
        {
            return;
        }
        int licensed = CurrentProfile.GetResourceIds(ResourceKind).Sum(limit => Math.Max(limit, 0));
        int inUse = slots.Sum(slot => slot.Count);
        if (inUse > licensed)
        {
            ChangeState(GracePeriodState.Overuse, now);
        }
        else if (overuseState == GracePeriodState.Overuse)
        {
            ChangeState(GracePeriodState.Warning, now);
        }
        else if (overuseState == GracePeriodState.Warning && now > overuseEndTime + ExpiredGracePeriod)
        {
            ChangeState(GracePeriodState.Normal, now);
        }
        if (HasCapacityOn(now))
        {
            int[] licensedLimits = CurrentProfile.GetResourceIds(ResourceKind);
            for (int index = 0; index < slots.Length; index++)
            {
                foreach (ClientLockSession session in slots[index])
                {
                    session.SetVisible(session.AvailableCount > (index < licensedLimits.Length ? licensedLimits[index] : 0));
                }
            }
        }
    }

    #endregion

    #region Resource

    public override LicenseResource3 CreateSession(bool includeConsumedLicenses, bool acquireLock)
    {
        using (Host.Locks.ReadLock())
        {
            DateTime now = Host.Clock.CurrentTime;
            ILicenseSession[] all = SessionGroups.SelectMany(slot => slot).ToArray();
            return new LicenseResource3()
            {
                Name = ResourceName,
                ResourceType = ResourceKind,
                Owner = Policy,
                Limits = CurrentProfile.ToSummary(),
                Quotas = includeConsumedLicenses ? all.Select(session => session.Acquire(acquireLock)).ToArray() : Array.Empty<JsonModel25>(),
                Ids = limits.Select((limit, index) => Math.Max(limit, 0) - slots[index].Count).ToArray(),
                Categories = limits,
                IsActive = CurrentProfile.IsValid,
                Priority = CurrentProfile.Priority,
                Capacity = Capacity,
                Usage = all.Length,
                Reserved = all.Count(session => session.Users.Any(user => user.Mode == LicenseStatus.Reserved)),
                Flags = usageHistory.ToArray(),
                Version = PeriodLength,
                Level = overuseState,
                Rank = SecondsLeft(GracePeriodState.Overuse, overuseStartTime + OveruseGracePeriod, now),
                Weight = SecondsLeft(GracePeriodState.Warning, overuseEndTime + ExpiredGracePeriod, now),
            };
        }
    }

    public override void Activate()
    {
        LicenseState3 state = LoadState();
        if (state != null)
        {
            RestoreState(state);
        }
        ResetSlots(true, GetSlotLimits(UsageEvent.Activate, Host.Clock.CurrentTime.ToLocalTime()), false);
        SaveState();
    }

    public override void Apply(LicenseBase3 license)
    {
        LicenseData profile = license as LicenseData;
        if (LicenseData.CompareLicenses(profile, CurrentProfile) == CompareResult.Equal)
        {
            return;
        }
        OnProfileSet(profile);
        ActivationRecord previous = License;
        CurrentProfile = profile;
        Info = profile.ToKeyRecord();
        License = profile.ToLegacyRecord();
        SessionCache = Edition.Active;
        Policy = Host.RuleSource.Request(profile.Edition.ToString(), profile.Level.ToString(), profile.Seats.ToString(), profile.Flags.ToString(), profile.EncodedCode) ?? new ProductSettings();
        ResetSlots(false, GetSlotLimits(UsageEvent.Refresh, Host.Clock.CurrentTime.ToLocalTime(), profile), true);
        ServerEvent?.Invoke(this, new LicenseOptionsEventArgs(previous, License));
        SaveState();
    }

    /// <summary>
    /// The periodic work of the server: frees the abandoned, expired and inactive lock blocks
    /// </summary>
    public override void SetOffline(bool offline)
    {
        using (Host.Locks.WriteLock())
        {
            foreach (ClientLockSession session in SessionGroups.SelectMany(slot => slot).Cast<ClientLockSession>().ToArray())
            {
                try
                {
                    session.Maintain();
                }
                catch (ConfigurationLicenseException)
                {
                }
            }
            UpdateOveruse(Host.Clock.CurrentTime);
            SaveState();
        }
    }

    public override void Deactivate()
    {
        SaveState();
    }

    public override ILicenseStatus GetStatus(bool includeConsumedLicenses = false, bool acquireLock = false)
    {
        return new LicenseResource
        {
            Name = ResourceName,
            ResourceType = ResourceKind,
            Owner = Info,
            Key = Policy,
            Policy = License,
            Features = includeConsumedLicenses ? SessionGroups.SelectMany(slot => slot).Select(session => session.GetState(acquireLock)).ToArray() : Array.Empty<ILicenseSessionState>(),
            Codes = limits,
            Ids = usageHistory.ToArray(),
            Expiry = overuseStartTime + OveruseGracePeriod,
        };
    }

    private int SecondsLeft(GracePeriodState state, DateTime end, DateTime now)
    {
        return overuseState == state ? (int)Math.Round(Math.Max((end - now).TotalSeconds, 0d)) : 0;
    }

    #endregion

    #region State persistence

    protected void SaveState()
    {
        try
        {
            Persist(CreateState());
        }
        catch (Exception ex)
        {
            LogHelper.DebugException(Host.Logger, ex, 1020001370, Array.Empty<object>());
        }
    }

    protected virtual LicenseState3 CreateState()
    {
        return new LicenseState3()
        {
            ResourceType = ResourceKind,
            Key = Info,
            Product = Policy,
            Policy = License,
            Edition = SessionCache,
            Rules = SessionGroups.SelectMany(slot => slot).Cast<ClientLockSession>().Select(session => session.Snapshot()).ToArray(),
            Usage = CurrentProfile,
            Seats = usageHistory.ToArray(),
            IssuedAt = lastUsageShift,
            Tier = overuseState,
            ExpiresAt = overuseStartTime,
            CheckedAt = overuseEndTime,
        };
    }

    protected virtual void Persist(LicenseState3 state)
    {
        Host.Catalog.SetResourceState(ResourceName, JsonConvert.SerializeObject(state));
    }

    protected virtual LicenseState3 LoadState()
    {
        string content = Host.Catalog.GetResourceState(ResourceName);
        return string.IsNullOrEmpty(content) ? null : JsonConvert.DeserializeObject<LicenseState3>(content);
    }

    protected virtual void RestoreState(LicenseState3 state)
    {
        if (state.ResourceType != ResourceKind)
        {
            return;
        }
        Info = state.Key ?? Info;
        Policy = state.Product ?? Policy;
        License = state.Policy ?? License;
        SessionCache = state.Edition;
        if (state.Usage != null)
        {
            if (state.Usage.IsEnabled && state.Usage.Source == default(LicenseSource))
            {
                state.Usage.Source = LicenseSource.Restored;
            }
            CurrentProfile = state.Usage;
        }
        usageHistory.Clear();
        usageHistory.AddRange(state.Seats ?? Array.Empty<int>());
        lastUsageShift = state.IssuedAt;
        overuseState = state.Tier;
        overuseStartTime = state.ExpiresAt;
        overuseEndTime = state.CheckedAt;
        restored = state.Rules ?? Array.Empty<LicenseSummary>();
    }

    #endregion
}
