/*
 * Defines a printer license resource whose fixed policy values come from constant overrides:
 * disabled, no check-in, periodic with a 7-day period, a bonus count of 2 and a capacity of 2.
 * While the license is expirable, it doubles slot limits on activation and on refresh during
 * normal use or early overuse. When a new profile arrives, it can reset overuse to Normal, clear
 * borrowed locks or hide trial sessions, then save. Persist and LoadState keep a second copy of
 * the LicenseState3 in a LicenseFileStore. When both copies exist, loading reconciles them and
 * discards the state if the usage data differs.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using JaldeVik;
using PellaRix;

public class PrinterLicense : LicenseBase2
{
    /// <summary>
    /// In this class it is assigned only in OnProfileSet, and only for dongle-sourced profiles.
    /// Until then it holds TimeSpan.Zero.
    /// </summary>
    private TimeSpan _CheckInterval;
    private LicenseFileStore _Storage;

    public PrinterLicense(string name,
                          DongleLicenseProvider provider,
                          LicenseFileStore storage) : base(name, provider, LicenseResourceType.Printer)
    {
        Storage = storage;
    }

    public override bool IsEnabled
    {
        get { return false; }
    }

    public override bool RequiresCheckIn
    {
        get { return false; }
    }

    public override bool IsPeriodic
    {
        get { return true; }
    }

    public override int PeriodLength
    {
        get { return 7; }
    }

    public override int BonusCount
    {
        get { return 2; }
    }

    public override TimeSpan CheckInterval
    {
        get { return _CheckInterval; }
    }

    public override bool IsExpirable
    {
        get
        {
            // If there is no overuse grace period, the license never expires. Beyond that, only
            // licenses whose current profile comes from a dongle are expirable.
            if (OveruseGracePeriod == TimeSpan.Zero || Capacity <= 0)
            {
                return false;
            }
            return (CurrentProfile.Source == LicenseSource.Dongle);
        }
    }

    public override TimeSpan OveruseGracePeriod
    {
        // Starts from 30 days, scales it through the product rules and then passes it through the
        // printer tailoring, so the effective period can differ from 30 days.
        get { return LicenseTailoring.GetPrinterOverUseGracePeriod(ProductRules.ScaleSpanA(TimeSpan.FromDays(30))); }
    }

    public override TimeSpan ExpiredGracePeriod
    {
        get { return LicenseTailoring.GetPrinterOverUseCompliantPeriod(ProductRules.ScaleSpanB(TimeSpan.FromDays(15))); }
    }

    public override int Capacity
    {
        get { return 2; }
    }

    public override int MaxUsage
    {
        // For example, a current profile with SelectedResource 5 gives 2 * 5 = 10.
        get { return BonusCount * CurrentProfile.SelectedResource; }
    }

    public LicenseFileStore Storage
    {
        get { return _Storage; }
        private set { _Storage = value; }
    }

    public override bool TryAcquire(ILicenseSession session, LicenseResource2 request)
    {
        LogHelper.LogInformation(Host.Logger, 1020001510, session.GetState(false), request);
        // Splits the request key into delimited parts. The request is granted only when the key's
        // header matches the session description, ignoring case.
        var c = new DelimitedText(request.Key);
        if (String.Compare(session.Description, c.Header, ignoreCase: true) != 0)
        {
            LogHelper.LogInformation(Host.Logger, 1020001520);
            return false;
        }
        else
        {
            LogHelper.LogInformation(Host.Logger, 1020001530);
        }
        return true;
    }

    public override bool IsAllowed(LicenseResource2 request)
    {
        return true;
    }

    /// <summary>
    /// The array returned by the base method is modified in place and then returned. Nothing
    /// changes when the license is not expirable, or for events other than Refresh and Activate.
    /// </summary>
    public override int[] GetSlotLimits(UsageEvent usageEvent, DateTime clientLocalTime, LicenseData profile = null)
    {
        int[] result = base.GetSlotLimits(usageEvent, clientLocalTime, profile);

        if (IsExpirable)
        {
            switch (usageEvent)
            {
                case UsageEvent.Refresh:
                    // On Refresh in the Normal or Warning state, each limit is multiplied by
                    // Capacity, so [3, 1] becomes [6, 2]. In any other state except Overuse, the
                    // base limits are returned unchanged.
                    if (OveruseState == GracePeriodState.Normal ||
                        OveruseState == GracePeriodState.Warning)
                    {
                        for (int i = 0; i < result.Length; ++i)
                        {
                            result[i] *= Capacity;
                        }
                    }
                    else if (OveruseState == GracePeriodState.Overuse)
                    {
                        // In Overuse, the doubled limits apply only while the client's local time
                        // is earlier than OveruseStartTime plus OveruseGracePeriod. From that
                        // point on, the base limits are used.
                        DateTime halfOverUseTime = OveruseStartTime + OveruseGracePeriod;
                        if (clientLocalTime < halfOverUseTime)
                        {
                            for (int i = 0; i < result.Length; ++i)
                            {
                                result[i] *= Capacity;
                            }
                        }
                    }
                    break;
                case UsageEvent.Activate:
                    // Activation always multiplies the limits by Capacity while the license is
                    // expirable, whatever the overuse state.
                    for (int i = 0; i < result.Length; ++i)
                    {
                        result[i] *= Capacity;
                    }
                    break;
            }
        }
        return result;
    }

    /// <summary>
    /// The base handler runs first. The check interval is set before the early return, so it is
    /// updated even when no slots exist yet.
    /// </summary>
    protected override void OnProfileSet(LicenseData profile)
    {
        base.OnProfileSet(profile);

        if (profile.Source == LicenseSource.Dongle)
        {
            _CheckInterval = TimeSpan.FromDays(7);
            LogHelper.LogInformation(Host.Logger, 1020002000, profile.Expiry, _CheckInterval);
        }

        if (Slots == null)
        {
            return;
        }

        DateTime now = Host.Clock.CurrentTime;
        bool changed = false;

        // Moving from a trial to an active profile while the license is outside Normal resets the
        // locks on every session in the first slot and returns the state to Normal.
        if (CurrentProfile.State == KeyStatus.Trial &&
            profile.State == KeyStatus.Active &&
            OveruseState != GracePeriodState.Normal)
        {
            // The sessions are copied to an array before the loop, so the loop walks a snapshot of
            // the first slot.
            var sessions = Slots[0].ToArray();
            for (int i = 0; i < sessions.Length; ++i)
            {
                sessions[i].ResetLocks(null, CheckInReason.ClearBorrow);
            }

            ChangeState(GracePeriodState.Normal, now);
            changed = true;
        }

        // When the incoming profile selects more resources and is not server-based, overuse is
        // cleared and the sessions in the first slot that are marked trial are hidden.
        if (CurrentProfile.SelectedResource < profile.SelectedResource &&
            !KeyTypeExtensions.IsServerBased(profile.Kind))
        {
            if (OveruseState != GracePeriodState.Normal)
            {
                ChangeState(GracePeriodState.Normal, now);
                changed = true;
            }

            var sessions = Slots[0].ToArray();
            for (int i = 0; i < sessions.Length; ++i)
            {
                ClientLockSession session = sessions[i];
                if (session.IsTrial)
                {
                    session.SetVisible(false);
                    changed = true;
                }
            }
        }

        // The state is saved once, and only when at least one of the branches above changed
        // something.
        if (changed)
        {
            SaveState();
        }
    }

    /// <summary>
    /// Slots are rebuilt only when their count differs from the number of limits, with null Slots
    /// counted as 0. For example, 2 existing slots and 2 new limits leave the slots untouched, even
    /// if the limit values differ.
    /// </summary>
    protected override void ResetSlots(bool force, int[] limits, bool notify)
    {
        int slotCount = Slots != null ? Slots.Length : 0;
        if (slotCount != limits.Length)
        {
            base.ResetSlots(force, limits, notify);
        }
    }

    /// <summary>
    /// The base persistence always runs first. The extra file copy is written only when the current
    /// profile is valid.
    /// </summary>
    protected override void Persist(LicenseState3 state)
    {
        LogHelper.LogInformation(Host.Logger, 1020001540);
        base.Persist(state);

        if (CurrentProfile.IsValid)
        {
            LogHelper.LogInformation(Host.Logger, 1020001550);
            try
            {
                JObject json = new JObject();
                LicenseState3.Serialize(state, json);
                // Adds one extra key with the value 1 to the serialized state before it is turned
                // into text.
                json[ResourceStrings.GetString(6586)] = 1;
                string text = json.ToString();
                LogHelper.LogInformation(Host.Logger, 1020001560, Host.Configuration.AppDataFolderPath, GetLicenseFileName());
                // Even with a valid current profile, nothing is written to the store unless the
                // state's own usage data is also valid. The log message before this line is
                // written in both cases.
                if (state.Usage.IsValid)
                {
                    Storage.SaveLicense(Host.Configuration.AppDataFolderPath, Host.Configuration.RegistryKeyPath, GetLicenseFileName(), text);
                }
                LogHelper.LogInformation(Host.Logger, 1020001570);
            }
            catch (Exception ex)
            {
                LogHelper.LogError(Host.Logger, ex, 1020001590);
            }
        }
        else
        {
            LogHelper.LogInformation(Host.Logger, 1020001580, CurrentProfile.IsValid, CurrentProfile.State);
        }
    }

    protected override LicenseState3 LoadState()
    {
        LogHelper.LogInformation(Host.Logger, 1020001600);
        LicenseState3 state = base.LoadState();
        LogHelper.LogInformation(Host.Logger, 1020001610, Host.Configuration.AppDataFolderPath, GetLicenseFileName());

        // When the base state or its usage data is missing, the code -1 is used for the rules
        // lookup and a fixed resource string is used as the tailoring owner. These values decide
        // whether storage integrity may be treated as flexible.
        IProductRules rules = Host.Rules.GetProductRules(state?.Usage?.Code ?? -1);
        bool isFlexible = Host.Tailorings.GetLicenseTailoring(state?.Usage?.Owner ?? ResourceStrings.GetString(6253)).IsFlexibleLicenseStorageIntegrity(rules.ScaleFlagB(false));
        bool tampered;
        // Returns the stored text and reports through the out flag whether the store judged it
        // tampered.
        string stored = Storage.ReadVerifiedState(Host.Configuration.AppDataFolderPath, Host.Configuration.RegistryKeyPath, GetLicenseFileName(), isFlexible, out tampered);

        // The stored copy stands in for a missing base state. If it cannot be deserialized,
        // flexible integrity leaves the state null, and strict integrity throws
        // LicenseLoadException. The tampered flag is checked only when this branch is not taken,
        // and it then discards the base state.
        if (state == null && !string.IsNullOrEmpty(stored))
        {
            LogHelper.LogInformation(Host.Logger, 1020002260);
            try
            {
                state = JsonConvert.DeserializeObject<LicenseState3>(stored);
                LogHelper.LogInformation(Host.Logger, 1020002270, ResourceName);
            }
            catch (Exception)
            {
                if (isFlexible)
                {
                    LogHelper.LogInformation(Host.Logger, 1020002280);
                }
                else
                {
                    throw new LicenseLoadException(string.Concat(ResourceStrings.GetString(6201), ResourceName, ResourceStrings.GetString(1864)));
                }
            }
        }
        else if (tampered)
        {
            LogHelper.LogInformation(Host.Logger, 1020002310, ResourceName);
            state = null;
        }

        // With both a state and stored text present, the stored text is deserialized again and
        // compared with the state. This second deserialization is outside any try block, so its
        // exceptions reach the caller.
        if (state == null)
        {
            LogHelper.LogInformation(Host.Logger, 1020001640);
        }
        else if (string.IsNullOrEmpty(stored))
        {
            LogHelper.LogInformation(Host.Logger, 1020001930);
        }
        else
        {
            LogHelper.LogInformation(Host.Logger, 1020001620);
            LicenseState3 saved = JsonConvert.DeserializeObject<LicenseState3>(stored);
            LogHelper.LogInformation(Host.Logger, 1020001630);
            // If the usage data in the two copies compares as Different, the whole state is
            // discarded. Otherwise the state keeps its own usage data and takes Rules, Seats and
            // IssuedAt from the stored copy.
            if (LicenseData.CompareLicenses(saved.Usage, state.Usage) == CompareResult.Different)
            {
                LogHelper.LogInformation(Host.Logger, 1020001920);
                state = null;
            }
            else
            {
                LogHelper.LogInformation(Host.Logger, 1020001910);
                state.Rules = saved.Rules;
                state.Seats = saved.Seats;
                state.IssuedAt = saved.IssuedAt;
            }
        }
        return state;
    }

    /// <summary>
    /// The same name is used for saving in Persist and for reading in LoadState. A subclass that
    /// overrides it moves both.
    /// </summary>
    protected virtual string GetLicenseFileName()
    {
        // Built from the provider id, a separator taken from ResourceStrings and the resource
        // name.
        return Host.ProviderId + ResourceStrings.GetString(1987) + ResourceName;
    }

    /// <summary>
    /// Two states count as the same key type only when the state's usage Kind and Owner both equal
    /// those of the current profile. Kind is checked first, and each mismatch is logged with both
    /// values.
    /// </summary>
    protected bool IsSameKeyType(LicenseState3 state)
    {
        LogHelper.LogInformation(Host.Logger, 1020001810);
        if (state.Usage.Kind != CurrentProfile.Kind)
        {
            LogHelper.LogInformation(Host.Logger, 1020001820, state.Usage.Kind, CurrentProfile.Kind);
            return false;
        }
        if (state.Usage.Owner != CurrentProfile.Owner)
        {
            LogHelper.LogInformation(Host.Logger, 1020001830, state.Usage.Owner, CurrentProfile.Owner);
            return false;
        }
        LogHelper.LogInformation(Host.Logger, 1020001840);
        return true;
    }

    protected void TrimResources(LicenseState3 state)
    {
        // The limit is the first id that the current profile returns for this resource's kind.
        int limit = CurrentProfile.GetResourceIds(((LicensedResource)this).ResourceKind)[0];
        LogHelper.LogInformation(Host.Logger, 1020001850, state.Rules.Length, limit);
        // Rules is shortened only when it is longer than the limit, so 5 rules with a limit of 3
        // become 3. A shorter array is left as it is.
        if (state.Rules.Length > limit)
        {
            LogHelper.LogInformation(Host.Logger, 1020001860);
            state.Rules = ArrayHelpers.Resize<LicenseSummary>(state.Rules, limit);
        }
        LogHelper.LogInformation(Host.Logger, 1020001870, state.Rules.Length);
    }
}
