/*
 * Tracks daily license consumption for one licensed resource and enforces a seat limit, with an
 * optional overuse grace period. Apply, RestoreState and RestoreSnapshot load the license terms.
 * TryConsume and ConsumeLicense check and record usage in a list of per-day buckets kept by
 * RollingWindow. Before any count is read, UpdateUsage brings the buckets, the active count and
 * the overuse state machine up to date. Whenever that state changes, a JSON snapshot of every
 * field is written to Host.Catalog under the resource name, and RestoreState reads it back on
 * activation.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using CalviVia.Properties;
using PellaRix;

public abstract class LicenseCheckerBase : LicensedResource, ILicenseProvider, ILicenseCarrier
{
    #region Fields

    /// <summary>
    /// The license terms in force; the constructor seeds this, and Apply and RestoreSnapshot
    /// replace it.
    /// </summary>
    private LicenseData currentState;
    private bool isRestored;
    private readonly string resourceKey;
    private DateTime lastResetTime;
    private int activeCount;
    /// <summary>
    /// Overuse state machine position, driven by EvaluateOveruse and TransitionOveruse and read by
    /// GetEffectiveLimit.
    /// </summary>
    private GracePeriodState overuseState;
    /// <summary>
    /// Start of the current grace period; GracePeriod is measured from here, and DateTime.MinValue
    /// means unset.
    /// </summary>
    private DateTime graceStartTime;
    /// <summary>
    /// Moment the last overuse ended; ExtendedGracePeriod is measured from here before the state
    /// returns to NoOveruseAllowed.
    /// </summary>
    private DateTime graceEndTime;
    /// <summary>
    /// Day-keyed tracker used so that each grace and depletion warning is logged at most once per
    /// day per key.
    /// </summary>
    protected ILicenseChecker featureFlags;
    /// <summary>
    /// Per-day usage counts, with index 0 being today; RollingWindow.Advance shifts and sizes the
    /// list, and SumUsage reads it.
    /// </summary>
    private readonly List<int> usageHistory = new List<int>();

    #endregion

    #region Properties

    public LicenseData CurrentState
    {
        get
        {
            return currentState;
        }
        private set
        {
            currentState = value;
        }
    }

    public bool IsRestored
    {
        get
        {
            return isRestored;
        }
        protected set
        {
            isRestored = value;
        }
    }

    /// <summary>
    /// The licensed seat count; it is 0 here, so subclasses override it, along with the other
    /// limits below.
    /// </summary>
    public virtual int TotalLicenses
    {
        get
        {
            return 0;
        }
    }

    public virtual int OveruseLicenses
    {
        get
        {
            return 0;
        }
    }

    /// <summary>
    /// Number of day buckets summed to get licenses in use, both for remaining licenses and for the
    /// overuse checks.
    /// </summary>
    public virtual int WindowSize
    {
        get
        {
            return 7;
        }
    }

    /// <summary>
    /// Passed to RollingWindow.Advance as the bucket count to keep, so the history holds this many
    /// days, while only WindowSize of them are summed.
    /// </summary>
    public virtual int RetentionMinutes
    {
        get
        {
            return 60;
        }
    }

    public virtual bool HasOveruseGrace
    {
        get
        {
            // Grace applies only when a non-zero GracePeriod is set and the overuse ceiling
            // exceeds the seat count. With the base defaults both conditions fail, so
            // GetEffectiveLimit returns TotalLicenses.
            return (GracePeriod != default(TimeSpan)) && (OveruseLicenses > TotalLicenses);
        }
    }

    public virtual TimeSpan GracePeriod
    {
        get
        {
            return default(TimeSpan);
        }
    }

    public virtual TimeSpan ExtendedGracePeriod
    {
        get
        {
            return default(TimeSpan);
        }
    }

    protected virtual int MinimumCount
    {
        get
        {
            return 0;
        }
    }

    public string ResourceKey
    {
        get
        {
            return resourceKey;
        }
    }

    public List<int> UsageHistory
    {
        get
        {
            return usageHistory;
        }
    }

    public DateTime LastResetTime
    {
        get
        {
            return lastResetTime;
        }
        private set
        {
            lastResetTime = value;
        }
    }

    public int ActiveCount
    {
        get
        {
            return activeCount;
        }
        private set
        {
            activeCount = value;
        }
    }

    protected GracePeriodState OveruseState
    {
        get
        {
            return overuseState;
        }
        private set
        {
            overuseState = value;
        }
    }

    protected DateTime GraceStartTime
    {
        get
        {
            return graceStartTime;
        }
        private set
        {
            graceStartTime = value;
        }
    }

    protected DateTime GraceEndTime
    {
        get
        {
            return graceEndTime;
        }
        private set
        {
            graceEndTime = value;
        }
    }

    protected IProductRules ProductRules
    {
        get
        {
            // Looked up from Host on every access using the current license code, so it follows
            // CurrentState after Apply replaces it.
            return Host.Rules.GetProductRules(CurrentState.Code);
        }
    }

    protected ILicenseTailoring LicenseTailoring
    {
        get
        {
            return Host.Tailorings.GetLicenseTailoring(CurrentState.Owner);
        }
    }

    #endregion

    #region Constructors

    public LicenseCheckerBase(string resourceName, DongleLicenseProvider provider, PellaRix.LicenseResourceType resourceKind) : base(resourceName, provider, resourceKind)
    {
        // The daily tracker and the initial empty state both come from Host.Clock, so they share
        // the same time source as every later timestamp in this class.
        featureFlags = new DailyUsageTracker(Host.Clock);
        CurrentState = new LicenseData(Host.Clock.CurrentTime);
    }

    #endregion

    #region Resource methods

    public override LicenseResource3 CreateSession(bool includeConsumedLicenses, bool acquireLock)
    {
        LogHelper.Debug(Host.Logger, 1020000420, new object[] { GetStatus(false, false), includeConsumedLicenses });

        // Read lock only, because nothing is mutated; the values reflect the state left by the
        // last UpdateUsage, not a fresh window shift.
        using (Host.Locks.ReadLock())
        {
            DateTime timestamp = Host.Clock.CurrentTime;

            LicenseResource3 info = new LicenseResource3();
            {
                info.Name = ResourceName;
                info.ResourceType = ResourceKind;
                info.Owner = Policy;
                info.Limits = CurrentState?.ToSummary();
                info.Quotas = Array.Empty<JsonModel25>();
                // Remaining licenses count against TotalLicenses, not the effective overuse limit,
                // so this can be negative while over the limit.
                info.Ids = new int[] { GetRemainingLicenses() };
                info.Categories = new int[] { TotalLicenses };
                info.IsActive = false;
                info.Priority = 0;
                info.Capacity = 0;
                info.Usage = 0;
                info.Reserved = 0;
                info.Flags = UsageHistory.ToArray();
                info.Version = WindowSize;
                info.Level = OveruseState;
                // Seconds left in an active grace period and in the extended period after overuse
                // ends; each is 0 outside its own state.
                info.Rank = GetGraceSecondsLeft(timestamp);
                info.Weight = GetExpirySecondsLeft(timestamp);
            }

            return info;
        }
    }

    public override void Activate()
    {
        LogHelper.Debug(Host.Logger, 1020001160, new object[] { ResourceName });

        // Restore must run first so that SaveState persists the restored or default state, not the
        // constructor's blank one.
        RestoreState();

        SaveState();
    }

    public override void Apply(LicenseBase3 license)
    {
        LicenseData newLicense = license as LicenseData;

        // The comparison decides how much state is rebuilt. Full and partial changes run the full
        // path, Unspecified takes the terms without validation, and NoStateChange leaves
        // everything as it is.
        CompareResult comparison = LicenseData.CompareLicenses(newLicense, CurrentState);

        LogHelper.Debug(Host.Logger, 1020001450, new object[] { newLicense, comparison });

        switch (comparison)
        {
            case CompareResult.FullStateChange:
            case CompareResult.MinorStateChange:
            case CompareResult.PartialStateChange:
                _ = License;

                if (comparison == CompareResult.FullStateChange)
                {
                    LogHelper.Debug(Host.Logger, 1020000680, Array.Empty<object>());

                    // Runs while CurrentState still holds the old license, so the Active-to-Active
                    // check inside compares the old and new terms.
                    ApplyKeyState(newLicense);

                    LogHelper.Information(Host.Logger, 20000020, Resources.LogLicenseResourceMajorChange, new object[]
                    {
                        ResourceKind,
                        CurrentState?.Owner,
                        CurrentState?.State.ToString(),
                        newLicense.Owner,
                        newLicense.State.ToString(),
                        newLicense.ErrorCode != 0 ? LicenseHelpers.GetStatusCodeText(newLicense.ErrorCode, new CultureInfo(ResourceStrings.GetString(7609))) : ""
                    });
                }
                else
                {
                    LogHelper.Debug(Host.Logger, 1020000690, Array.Empty<object>());

                    // Minor changes re-apply key state only for printer resources; other kinds
                    // just take the new terms below.
                    if (comparison == CompareResult.MinorStateChange && ResourceKind == PellaRix.LicenseResourceType.Printer)
                    {
                        ApplyKeyState(newLicense);
                    }
                }

                CurrentState = newLicense;

                SessionCache = Edition.Active;

                Info = newLicense.ToKeyRecord();

                License = newLicense.ToLegacyRecord();

                // Policy comes from the rule source keyed by the new terms. A null reply falls
                // back to empty ProductSettings, so Policy is never left null.
                Policy = Host.RuleSource.Request(CurrentState.Edition.ToString(), CurrentState.Level.ToString(), CurrentState.Seats.ToString(), CurrentState.Flags.ToString(), CurrentState.EncodedCode);

                if (Policy == null)
                {
                    LogHelper.Debug(Host.Logger, 1020001340, Array.Empty<object>());

                    Policy = new ProductSettings();
                }

                // Any non-default key status counts as restored, which makes a later RestoreState
                // keep these terms rather than install defaults.
                if (CurrentState.State != default(JaldeVik.KeyStatus))
                {
                    IsRestored = true;
                }

                Validate();
                return;

            case CompareResult.Unspecified:
                LogHelper.Debug(Host.Logger, 1020000700, Array.Empty<object>());

                CurrentState = newLicense;

                SessionCache = Edition.Active;

                Info = newLicense.ToKeyRecord();

                License = newLicense.ToLegacyRecord();

                // Same rebuild as above but without key-state handling, the IsRestored flag or
                // Validate; the third key here is the revision rather than the seat count.
                Policy = Host.RuleSource.Request(CurrentState.Edition.ToString(), CurrentState.Level.ToString(), CurrentState.Revision.ToString(), CurrentState.Flags.ToString(), CurrentState.EncodedCode);

                if (Policy == null)
                {
                    LogHelper.Debug(Host.Logger, 1020001340, Array.Empty<object>());

                    Policy = new ProductSettings();
                }
                return;

            case CompareResult.NoStateChange:
                return;

            default:
                // Any comparison value not handled above is treated as a programming error.
                throw new InvalidOperationException($"{ResourceStrings.GetString(7562)}{comparison}");
        }
    }

    public override void SetOffline(bool offline)
    {
        // The offline flag is only logged. The call refreshes the usage window and overuse state
        // under the write lock, then repeats any due daily warnings.
        using (Host.Locks.WriteLock())
        {
            LogHelper.Debug(Host.Logger, 1020000540, new object[] { GetStatus(false, false), offline });

            DateTime timestamp = Host.Clock.CurrentTime;

            UpdateUsage(CurrentState.State, CurrentState.Kind, timestamp);

            LogGraceStatus();

            CheckDepletionWarning();
        }
    }

    public override void Deactivate()
    {
    }

    public virtual LicenseState2 CreateSnapshot()
    {
        return new LicenseState2
        {
            ResourceType = ResourceKind,
            LicenseRecord = Info,
            LicenseDetails = Policy,
            Activation = License,
            Limits = SessionCache,
            Terms = CurrentState,
            RuleIds = UsageHistory.ToArray(),
            LastCheck = LastResetTime,
            ConsumptionCount = ActiveCount,
            Rules = OveruseState,
            IssuedAt = GraceStartTime,
            ExpiresAt = GraceEndTime,
        };
    }

    /// <summary>
    /// Restores every field from a snapshot made by CreateSnapshot for the same resource kind. A
    /// mismatched kind throws before anything is changed.
    /// </summary>
    public virtual void RestoreSnapshot(LicenseState2 state)
    {
        if (ResourceKind != state.ResourceType)
        {
            throw new InvalidOperationException(ResourceStrings.GetString(7351));
        }

        Info = state.LicenseRecord;
        Policy = state.LicenseDetails;
        License = state.Activation;
        SessionCache = state.Limits;
        CurrentState = state.Terms;

        // ApplyKeyState may zero buckets and change the overuse state here, but the history and
        // overuse fields loaded below overwrite those changes in memory.
        ApplyKeyState(CurrentState);

        UsageHistory.Clear();
        UsageHistory.AddRange(state.RuleIds);

        LastResetTime = state.LastCheck;
        ActiveCount = state.ConsumptionCount;
        OveruseState = state.Rules;
        GraceStartTime = state.IssuedAt;
        GraceEndTime = state.ExpiresAt;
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
            Features = Array.Empty<ILicenseSessionState>(),
            Codes = Array.Empty<int>(),
            Ids = Array.Empty<int>(),
            Expiry = DateTime.MinValue,
        };
    }

    /// <summary>
    /// Only logs the configured limits; subclasses can add checks.
    /// </summary>
    public override void Validate()
    {
        LogHelper.Debug(Host.Logger, 1020002240, new object[] { ResourceKind, TotalLicenses, OveruseLicenses, WindowSize, RetentionMinutes, GracePeriod, ExtendedGracePeriod });
    }

    public override void Reset()
    {
    }

    public override void Release()
    {
    }

    #endregion

    #region Consumption

    /// <summary>
    /// Checks without recording anything: the usage window is refreshed, and the request fits if
    /// the remaining licenses under the effective limit cover the requested seats. For example,
    /// with 10 seats, a ceiling of 15 in active grace and 12 used, 3 remain, so 3 seats pass and 4
    /// fail with a warning.
    /// </summary>
    public bool TryConsume(LicenseDetails details)
    {
        bool result = false;

        using (Host.Locks.WriteLock())
        {
            DateTime timestamp = Host.Clock.CurrentTime;

            UpdateUsage(CurrentState.State, CurrentState.Kind, timestamp);

            int remaining = GetRemainingLicensesAt(timestamp);

            result = remaining >= details.Seats;

            if (!result)
            {
                LogHelper.Warning(Host.Logger, 20000190, Resources.LogLicenseResourceConsumeFailed, new object[] { CurrentState.Owner, ResourceKind, details.Seats, remaining, details.Version.ToString() });
            }
        }

        return result;
    }

    public void ConsumeLicense(LicenseRecord record, out int remaining)
    {
        DateTime timestamp = Host.Clock.CurrentTime;

        // The first UpdateUsage shifts the buckets so that index 0 is today and the list is long
        // enough for AddUsage. The second lets the overuse state react to the usage just added.
        using (Host.Locks.WriteLock())
        {
            UpdateUsage(CurrentState.State, CurrentState.Kind, timestamp);

            AddUsage(record.Quantity);

            LogUsage(record.Quantity, record.Product, record.Contact, timestamp);

            UpdateUsage(CurrentState.State, CurrentState.Kind, timestamp);

            SaveState();

            // Reported against TotalLicenses: with 10 seats and 12 used this gives -2, which
            // CheckDepletionWarning then ignores.
            remaining = GetRemainingLicenses();

            LogHelper.Information(Host.Logger, 20000180, Resources.LogLicenseResourceConsumeSuccess, new object[] { CurrentState.Owner, ResourceKind, record.Quantity, remaining, record.Product.ToString() });

            CheckDepletionWarning();
        }
    }

    /// <summary>
    /// Acts only when both the current and the incoming key are Active. It then clears all usage
    /// and forces the overuse state back to NoOveruseAllowed, saving only if something actually
    /// changed.
    /// </summary>
    protected virtual void ApplyKeyState(LicenseData license)
    {
        DateTime timestamp = Host.Clock.CurrentTime;

        bool changed = false;

        if (CurrentState.State != JaldeVik.KeyStatus.Active || license.State != JaldeVik.KeyStatus.Active)
        {
            return;
        }

        for (int i = 0; i < UsageHistory.Count; i++)
        {
            if (UsageHistory[i] != 0)
            {
                UsageHistory[i] = 0;

                changed = true;
            }
        }

        if (changed)
        {
            // The reset time is updated only when a non-zero bucket was cleared; an all-zero
            // history leaves it as it was.
            LastResetTime = timestamp;
        }

        if (OveruseState != GracePeriodState.NoOveruseAllowed)
        {
            CurrentState.SelectedResource = license.SelectedResource;

            TransitionOveruse(GracePeriodState.NoOveruseAllowed, timestamp, timestamp);

            changed = true;
        }

        if (changed)
        {
            SaveState();
        }
    }

    #endregion

    #region Usage window and overuse

    /// <summary>
    /// Brings all derived state up to date at a timestamp, in a fixed order: sync the active count,
    /// possibly clear history, shift the day buckets, repair grace times, then step the overuse
    /// machine. Later steps read what earlier ones produced. Saves once if any step reported a
    /// change.
    /// </summary>
    protected bool UpdateUsage(JaldeVik.KeyStatus licenseStatus, JaldeVik.KeyType licenseType, DateTime timestamp)
    {
        bool changed = false;

        using (Host.Locks.WriteLock())
        {
            int previousCount = ActiveCount;

            if (ActiveCount != TotalLicenses)
            {
                ActiveCount = TotalLicenses;

                changed = true;
            }

            if (ShouldResetUsage(licenseStatus, licenseType, previousCount, ActiveCount))
            {
                changed = true;
            }

            if (IsPeriodExpired(timestamp))
            {
                changed = true;
            }

            if (UpdateGracePeriod(timestamp))
            {
                changed = true;
            }

            if (ShouldAdvanceOveruse(timestamp))
            {
                changed = true;
            }

            if (changed)
            {
                SaveState();
            }
        }

        return changed;
    }

    /// <summary>
    /// Clears the whole history whenever the passed status and the current status are both Active.
    /// IsPeriodExpired then pads the list back to full length with zeros.
    /// </summary>
    protected bool ShouldResetUsage(JaldeVik.KeyStatus licenseStatus, JaldeVik.KeyType licenseType, int previousCount, int currentCount)
    {
        bool result = false;

        if (licenseStatus == JaldeVik.KeyStatus.Active && CurrentState.State == JaldeVik.KeyStatus.Active)
        {
            UsageHistory.Clear();

            result = true;
        }

        return result;
    }

    protected bool IsPeriodExpired(DateTime timestamp)
    {
        int targetCount = RetentionMinutes;

        // The reset time is passed by reference, so Advance updates the field directly without
        // going through the property setter.
        return RollingWindow.Advance(UsageHistory, ref lastResetTime, targetCount, timestamp.ToLocalTime());
    }

    protected bool UpdateGracePeriod(DateTime timestamp)
    {
        bool changed = false;

        // With no grace period configured, any leftover grace state is cleared so that
        // GetEffectiveLimit and the session report show no overuse.
        if (GracePeriod == default(TimeSpan) && OveruseState != GracePeriodState.NoOveruseAllowed)
        {
            OveruseState = GracePeriodState.NoOveruseAllowed;
            GraceStartTime = DateTime.MinValue;
            GraceEndTime = DateTime.MinValue;

            changed = true;
        }

        // Grace times lying in the future, for example after the clock was set back, are pulled
        // back to now so that the elapsed-time checks stay meaningful.
        if (GraceStartTime != DateTime.MinValue && GraceStartTime > timestamp)
        {
            GraceStartTime = timestamp;

            changed = true;
        }

        if (GraceEndTime != DateTime.MinValue && GraceEndTime > timestamp)
        {
            GraceEndTime = timestamp;

            changed = true;
        }

        return changed;
    }

    protected bool ShouldAdvanceOveruse(DateTime timestamp)
    {
        bool changed = false;

        // Two passes let one call cover two steps. For example, Active with usage back under the
        // limit moves to Expired in the first pass, and if ExtendedGracePeriod has already run
        // out, to NoOveruseAllowed in the second.
        for (int i = 0; i < 2; i++)
        {
            if (EvaluateOveruse(timestamp))
            {
                changed = true;
            }
        }

        return changed;
    }

    protected bool EvaluateOveruse(DateTime timestamp)
    {
        bool changed = false;

        if (GracePeriod == default(TimeSpan))
        {
            return changed;
        }

        switch (OveruseState)
        {
            case GracePeriodState.NoOveruseAllowed:
            {
                // Usage summed over the last WindowSize days above TotalLicenses starts a grace
                // period now.
                if (IsOverLimit(TotalLicenses, WindowSize, 0))
                {
                    TransitionOveruse(GracePeriodState.ActiveGracePeriod, timestamp, timestamp);

                    changed = true;
                }
            }
            break;

            case GracePeriodState.ActiveGracePeriod:
            {
                if (!IsOverLimit(TotalLicenses, WindowSize, 0))
                {
                    // The end of the overage is dated back by the offset FindOverageStart returns.
                    // With an offset of 2 and a timestamp of the 10th at 15:00, GraceEndTime
                    // becomes the 8th at midnight.
                    int overageStart = FindOverageStart(TotalLicenses, WindowSize);

                    TransitionOveruse(GracePeriodState.ExpiredGracePeriod, timestamp.Date.AddDays(-overageStart), timestamp);

                    changed = true;
                }
                else
                {
                    DateTime graceExpiration = GraceStartTime + GracePeriod;

                    if (timestamp > graceExpiration)
                    {
                        // The switch to Inactive is dated at the moment the grace period ran out,
                        // not at the current check time.
                        TransitionOveruse(GracePeriodState.InactiveGracePeriod, graceExpiration, timestamp);

                        changed = true;
                    }
                }
            }
            break;

            case GracePeriodState.InactiveGracePeriod:
            {
                if (!IsOverLimit(TotalLicenses, WindowSize, 0))
                {
                    int overageStart = FindOverageStart(TotalLicenses, WindowSize);

                    TransitionOveruse(GracePeriodState.ExpiredGracePeriod, timestamp.Date.AddDays(-overageStart), timestamp);

                    changed = true;
                }
            }
            break;

            case GracePeriodState.ExpiredGracePeriod:
            {
                if (!IsOverLimit(TotalLicenses, WindowSize, 0))
                {
                    DateTime extendedExpiration = GraceEndTime + ExtendedGracePeriod;

                    if (timestamp > extendedExpiration)
                    {
                        // Overuse is forgiven only after the window stays under the limit for the
                        // whole extended period past GraceEndTime.
                        TransitionOveruse(GracePeriodState.NoOveruseAllowed, extendedExpiration, timestamp);

                        changed = true;
                    }
                }
                else
                {
                    DateTime graceExpiration = GraceStartTime + GracePeriod;

                    // Renewed overuse within the original grace window goes back to Active.
                    // TransitionOveruse keeps GraceStartTime when coming from Expired, so the
                    // clock is not restarted.
                    if (timestamp < graceExpiration)
                    {
                        TransitionOveruse(GracePeriodState.ActiveGracePeriod, GraceStartTime, timestamp);
                    }
                    else
                    {
                        TransitionOveruse(GracePeriodState.InactiveGracePeriod, timestamp, timestamp);
                    }

                    changed = true;
                }
            }
            break;
        }

        return changed;
    }

    /// <summary>
    /// Returns false and logs nothing when the state does not change. Otherwise it records the new
    /// state and sets the time fields that the target state measures from. Entering Active or
    /// Inactive marks that warning as logged today.
    /// </summary>
    protected bool TransitionOveruse(GracePeriodState state, DateTime beginningTimestamp, DateTime timestamp)
    {
        if (state == OveruseState)
        {
            return false;
        }

        GracePeriodState previousState = OveruseState;

        OveruseState = state;

        switch (state)
        {
            case GracePeriodState.NoOveruseAllowed:
            {
                int licensesInUse = SumUsage(WindowSize, 0);

                LogHelper.Information(Host.Logger, 20000160, Resources.LogLicenseOveruseGracePeriodReset, new object[] { CurrentState.Owner, ResourceKind, licensesInUse, TotalLicenses });
            }
            break;

            case GracePeriodState.ActiveGracePeriod:
            {
                if (previousState != GracePeriodState.ExpiredGracePeriod)
                {
                    GraceStartTime = beginningTimestamp;
                }

                int licensesInUse = SumUsage(WindowSize, 0);

                featureFlags.MarkToday(20000140);

                LogHelper.Warning(Host.Logger, 20000140, Resources.LogLicenseOveruseGracePeriodActive, new object[] { CurrentState.Owner, ResourceKind, GetGraceSecondsLeft(timestamp), licensesInUse, TotalLicenses, true });
            }
            break;

            case GracePeriodState.InactiveGracePeriod:
            {
                int licensesInUse = SumUsage(WindowSize, 0);

                featureFlags.MarkToday(20000150);

                LogHelper.Warning(Host.Logger, 20000150, Resources.LogLicenseOveruseGracePeriodExpired, new object[] { CurrentState.Owner, ResourceKind, licensesInUse, TotalLicenses, true });
            }
            break;

            case GracePeriodState.ExpiredGracePeriod:
                // Only the Expired state sets GraceEndTime; the NoOveruseAllowed transition leaves
                // both grace times in place.
                GraceEndTime = beginningTimestamp;
                break;

            default:
                break;
        }

        return true;
    }

    /// <summary>
    /// Repeats the grace warning at most once per day per message id, using the same ids that
    /// TransitionOveruse marks, so a transition and a status check on the same day do not both log
    /// it.
    /// </summary>
    protected virtual void LogGraceStatus()
    {
        using (Host.Locks.ReadLock())
        {
            switch (OveruseState)
            {
                case GracePeriodState.ActiveGracePeriod:
                {
                    if (featureFlags.IsNewDay(20000140, true))
                    {
                        DateTime timestamp = Host.Clock.CurrentTime;

                        int licensesInUse = SumUsage(WindowSize, 0);

                        LogHelper.Warning(Host.Logger, 20000140, Resources.LogLicenseOveruseGracePeriodActive, new object[] { CurrentState.Owner, ResourceKind, GetGraceSecondsLeft(timestamp), licensesInUse, TotalLicenses, true });
                    }
                }
                break;

                case GracePeriodState.InactiveGracePeriod:
                {
                    if (featureFlags.IsNewDay(20000150, true))
                    {
                        _ = Host.Clock.CurrentTime;

                        int licensesInUse = SumUsage(WindowSize, 0);

                        LogHelper.Warning(Host.Logger, 20000150, Resources.LogLicenseOveruseGracePeriodExpired, new object[] { CurrentState.Owner, ResourceKind, licensesInUse, TotalLicenses, true });
                    }
                }
                break;
            }
        }
    }

    /// <summary>
    /// Counts against the base seat count. GetRemainingLicensesAt below uses the effective limit
    /// instead, which can be higher during grace.
    /// </summary>
    protected int GetRemainingLicenses()
    {
        int licensesInUse = SumUsage(WindowSize, 0);

        return TotalLicenses - licensesInUse;
    }

    protected int GetRemainingLicensesAt(DateTime timestamp)
    {
        int licensesInUse = SumUsage(WindowSize, 0);

        return GetEffectiveLimit(timestamp) - licensesInUse;
    }

    protected void AddUsage(int quantity)
    {
        // Requires at least one bucket; UpdateUsage runs first so that Advance has sized the list
        // and made index 0 today.
        UsageHistory[0] += quantity;
    }

    /// <summary>
    /// Warns when the remaining licenses fall to a percentage of the seat count, with a minimum of
    /// one.
    /// </summary>
    protected virtual void CheckDepletionWarning()
    {
        LogHelper.Debug(Host.Logger, 1020002210, new object[] { GetStatus(false, false) });

        int licensesTotal = TotalLicenses;

        int licensesRemaining = GetRemainingLicenses();

        // For example, 50 seats at a 10 percent setting gives round(5.0) = 5, while 4 seats at 10
        // percent rounds to 0 and is raised to 1.
        int threshold = Math.Max((int)Math.Round(TotalLicenses * Host.Configuration.LicensesDepletionWarningThreshold / 100d), 1);

        LogHelper.Debug(Host.Logger, 1020002220, new object[] { licensesRemaining, threshold });

        // Requires some seats and a non-negative remainder, so resources without seats and
        // overused windows produce no depletion warning.
        if (licensesTotal > 0 && 0 <= licensesRemaining && licensesRemaining <= threshold)
        {
            string separator = ResourceStrings.GetString(7305);

            // The daily key includes the remaining count, so each distinct remaining value can be
            // warned about once per day.
            if (featureFlags.IsNewDay($"{0}{separator}{20000030}{separator}{licensesRemaining}", true))
            {
                LogHelper.WarningFor(Host.Logger, 20000030, new OptionalString(License.Owner), Resources.LogLicenseResourceDepleted, new object[] { licensesRemaining, License.Owner, ResourceKind, 0 });
            }
        }
    }

    /// <summary>
    /// Appends one line per consumption to a rolling log under the common application data folder.
    /// Each line holds the local time, the quantity and five contact and product fields.
    /// </summary>
    protected bool LogUsage(int quantity, ProductInfo product, ContactInfo contact, DateTime timestamp)
    {
        string fileName = ResourceStrings.GetString(3192);

        DateTime localTime = timestamp.ToLocalTime();

        string directory = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), ResourceStrings.GetString(3106)), ResourceStrings.GetString(3079));

        RollingLogWriter writer = new RollingLogWriter(directory, ResourceStrings.GetString(3083), fileName, 60);

        string separator = ResourceStrings.GetString(3320);
        string replacement = ResourceStrings.GetString(3322);

        StringBuilder line = new StringBuilder();
        line.Append(DateFormatter.Format(localTime));
        line.Append(separator);
        line.Append(quantity.ToString());

        foreach (string field in new[] { contact.Street, contact.City, contact.PostalCode, product.Edition, product.Name })
        {
            line.Append(separator);
            // Separator characters inside a field are replaced, so every line keeps the same
            // number of fields.
            line.Append(field.Replace(separator, replacement));
        }

        line.Append(ResourceStrings.GetString(3300));

        return writer.AppendEntry(localTime, line.ToString());
    }

    /// <summary>
    /// The ceiling used by TryConsume. Without grace it is always TotalLicenses; otherwise the
    /// higher OveruseLicenses applies before and during an active grace period. After overuse ends,
    /// the ceiling stays raised only while the original grace window is still open.
    /// </summary>
    protected int GetEffectiveLimit(DateTime timestamp)
    {
        if (!HasOveruseGrace)
        {
            return TotalLicenses;
        }

        switch (OveruseState)
        {
            case GracePeriodState.NoOveruseAllowed:
            case GracePeriodState.ActiveGracePeriod:
                return OveruseLicenses;

            case GracePeriodState.ExpiredGracePeriod:
                // For example, with GraceStartTime on the 1st and a 30-day GracePeriod, a check on
                // the 20th still allows the overuse ceiling, while a check on the 40th day falls
                // back to TotalLicenses.
                return (timestamp < GraceStartTime + GracePeriod) ? OveruseLicenses : TotalLicenses;

            default:
                return TotalLicenses;
        }
    }

    protected virtual int GetGraceSecondsLeft(DateTime timestamp)
    {
        if (OveruseState != GracePeriodState.ActiveGracePeriod)
        {
            return 0;
        }

        // For example, 30 days of grace with 29.5 days elapsed leaves 12 hours, reported as 43200;
        // an overrun is clamped to 0.
        TimeSpan remaining = GraceStartTime + GracePeriod - timestamp;

        return (int)Math.Round(Math.Max(remaining.TotalSeconds, 0d));
    }

    protected virtual int GetExpirySecondsLeft(DateTime timestamp)
    {
        if (OveruseState != GracePeriodState.ExpiredGracePeriod)
        {
            return 0;
        }

        TimeSpan remaining = GraceEndTime + ExtendedGracePeriod - timestamp;

        return (int)Math.Round(Math.Max(remaining.TotalSeconds, 0d));
    }

    #endregion

    #region License counting methods

    /// <summary>
    /// Sums count buckets starting at offset and stops at the end of the list, so a short history
    /// gives a smaller sum rather than an error.
    /// </summary>
    protected int SumUsage(int count, int offset = 0)
    {
        int sum = 0;

        int end = Math.Min(offset + count, UsageHistory.Count);

        for (int i = offset; i < end; i++)
        {
            sum += UsageHistory[i];
        }

        return sum;
    }

    protected bool IsOverLimit(int limit, int count, int offset = 0)
    {
        return SumUsage(count, offset) > limit;
    }

    /// <summary>
    /// Slides a count-day window from today backwards and returns the last offset before the first
    /// window over the limit. It returns -1 if even today's window is over or the history is
    /// shorter than count. For example, with limit 10 and window sums of 8, 9 and 11 at offsets 0
    /// to 2, the result is 1.
    /// </summary>
    protected int FindOverageStart(int limit, int count)
    {
        int result = -1;

        for (int i = 0; i + count <= UsageHistory.Count; i++)
        {
            if (IsOverLimit(limit, count, i))
            {
                break;
            }

            result = i;
        }

        return result;
    }

    #endregion

    #region State persistence

    protected virtual void SaveState()
    {
        LogHelper.Debug(Host.Logger, 1020001190, Array.Empty<object>());

        // Invalid terms are never persisted, which keeps a blank state from overwriting a stored
        // good one.
        if (CurrentState.IsValid)
        {
            try
            {
                LicenseState2 state = CreateSnapshot();

                PersistSnapshot(state);
            }
            catch (Exception ex)
            {
                // Persistence failures are logged and swallowed, so a storage error does not abort
                // consumption or activation.
                LogHelper.DebugException(Host.Logger, ex, 1020001370, Array.Empty<object>());
            }
        }
        else
        {
            LogHelper.Debug(Host.Logger, 1020001350, Array.Empty<object>());
        }
    }

    protected virtual void PersistSnapshot(LicenseState2 state)
    {
        string stateToSave = Newtonsoft.Json.JsonConvert.SerializeObject(state);

        Host.Catalog.SetResourceState(ResourceName, stateToSave);

        LogHelper.Debug(Host.Logger, 1020001360, Array.Empty<object>());
    }

    protected virtual void RestoreState()
    {
        LogHelper.Debug(Host.Logger, 1020001200, Array.Empty<object>());

        try
        {
            LicenseState2 state = LoadSnapshot();

            if (state != null)
            {
                // Enabled terms stored without a source are marked as restored, so later code can
                // tell where they came from.
                if (state.Terms.IsEnabled && state.Terms.Source == default(LicenseSource))
                {
                    state.Terms.Source = LicenseSource.Restored;
                }

                RestoreSnapshot(state);

                LogHelper.Debug(Host.Logger, 1020001230, Array.Empty<object>());

                _ = Host.Clock.CurrentTime;

                SessionCache = Edition.NotSet;

                // Reset and Release are empty in this class, so these calls only have effect in a
                // subclass that overrides them.
                Reset();

                Reset();

                System.Diagnostics.Trace.WriteLine(ResourceStrings.GetString(3265));

                Release();

                LogHelper.Debug(Host.Logger, 1020001240, Array.Empty<object>());

                IsRestored = true;
            }
        }
        catch (LicenseLoadException)
        {
            // Load failures of this type propagate to the caller. Any other error only logs a
            // warning and falls through to the defaults.
            throw;
        }
        catch (Exception ex)
        {
            LogHelper.DebugException(Host.Logger, ex, 1020001250, Array.Empty<object>());

            LogHelper.Warning(Host.Logger, 20000100, Resources.LogFailedToRestoreLicenseProviderState, new object[] { ResourceName });
        }

        // Defaults are installed only if neither this restore nor an earlier Apply set IsRestored.
        if (IsRestored)
        {
            return;
        }

        LogHelper.Debug(Host.Logger, 1020001380, Array.Empty<object>());

        Info = new LicenseInfo4();

        Policy = new ProductSettings();

        License = new LicenseData2();

        SessionCache = Edition.Default;

        LogHelper.Debug(Host.Logger, 1020001390, Array.Empty<object>());
    }

    /// <summary>
    /// Returns null when no state is stored, which RestoreState treats as nothing to restore.
    /// </summary>
    protected virtual LicenseState2 LoadSnapshot()
    {
        string content = Host.Catalog.GetResourceState(ResourceName);

        if (!string.IsNullOrEmpty(content))
        {
            LogHelper.Debug(Host.Logger, 1020001220, Array.Empty<object>());

            LicenseState2 state = Newtonsoft.Json.JsonConvert.DeserializeObject<LicenseState2>(content);

            LogHelper.Debug(Host.Logger, 1020001500, Array.Empty<object>());

            return state;
        }
        else
        {
            LogHelper.Debug(Host.Logger, 1020001260, Array.Empty<object>());
        }

        return null;
    }

    protected virtual bool TryRestoreLicenseProviderState()
    {
        return false;
    }

    #endregion

    #region ToString

    public override string ToString()
    {
        return GetType().Name + $"{ResourceStrings.GetString(2938)}{ResourceKind}";
    }

    #endregion
}

/// <summary>
/// Day buckets of a usage history: the first bucket is today
/// </summary>
public static class RollingWindow
{
    /// <summary>
    /// Shifts the buckets by the days since the last shift and keeps <paramref name="count"/> of them.
    /// Returns true when the buckets changed.
    /// </summary>
    public static bool Advance(List<int> buckets, ref DateTime lastShift, int count, DateTime localTime)
    {
        bool changed = false;
        // The shift is capped at count, so a long gap or an unset DateTime.MinValue reset time
        // zeroes the whole window instead of inserting millions of buckets. A clock set back gives
        // a negative value and shifts nothing.
        int days = (int)Math.Min((localTime.Date - lastShift.Date).TotalDays, count);
        if (days > 0)
        {
            // For example, with count 60, a full list and a last shift 3 days ago, 3 zero buckets
            // are inserted at the front and the 3 oldest are trimmed below, leaving 60.
            buckets.InsertRange(0, new int[days]);
            lastShift = localTime.Date;
            changed = true;
        }
        // Pads a short or empty list with zero buckets, so callers can index bucket 0 after the
        // first call whenever count is positive.
        while (buckets.Count < count)
        {
            buckets.Add(0);
            changed = true;
        }
        if (buckets.Count > count)
        {
            buckets.RemoveRange(count, buckets.Count - count);
            changed = true;
        }
        return changed;
    }
}
