/*
 * Builds a LicenseData snapshot from a licence client and the service settings. InitializeLicense
 * writes the dongle port setting into an INI file under the common application data folder, then
 * initialises the key provider against that file. BuildLicenseStatus runs that initialisation once
 * if needed, then reads the key provider's state into a LicenseData and adjusts it through a fixed
 * sequence of checks. Those checks cover clock rollback, revision scaling, perpetual keys,
 * per-edition trial defaults, slot lookup, access source and device refresh; several of them
 * return early with an error code. The last-check time is per instance, but the cached limit and
 * last device sync time are static, so all instances share them.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using JaldeVik;
using PellaRix;

/// <summary>
/// Owns the key provider: Dispose disposes it, so callers must not dispose the provider themselves
/// or use this manager afterwards.
/// </summary>
public class LicenseManager : IDisposable
{
    public readonly TimeSpan RetryInterval = TimeSpan.FromSeconds(2.0);

    /// <summary>
    /// The maximum amount the clock may move backwards between two status builds before trial or
    /// offline licences fail; see the check in BuildLicenseStatus.
    /// </summary>
    public readonly TimeSpan RenewalWindow = TimeSpan.FromHours(2.0);

    /// <summary>
    /// Minimum gap between device refreshes for active software keys, measured against the static
    /// lastDeviceSync.
    /// </summary>
    public readonly TimeSpan KeyRefreshInterval = TimeSpan.FromHours(2.0);

    /// <summary>
    /// Matches the Resources array length used when a licence key is present; the array is sized
    /// with the literal 6, not this constant.
    /// </summary>
    public const int FullKeySlotCount = 6;

    /// <summary>
    /// Matches the Resources array length used when no licence key is present; the array is sized
    /// with the literal 1.
    /// </summary>
    public const int TrialSlotCount = 1;

    private readonly LicenseClientBase keyProvider;

    private readonly ILicenseProviderConfiguration configuration;

    public ILicenseRequester KeyLookup;

    public ILicenseEvents Features;

    public ILicenseFileLoader ProductRules;

    private readonly IExpirable clock;

    private readonly ILogger logger;

    protected bool initialized;

    /// <summary>
    /// Static, so it is shared by every instance. It starts at -1 and is only replaced when a
    /// software-key device refresh runs. Every status build copies it into Limit, so between
    /// refreshes callers see the last fetched value.
    /// </summary>
    protected static int CachedSlot = -1;

    /// <summary>
    /// Time of the last accepted status build, seeded by InitializeLicense. It is not updated when
    /// the rollback check fails, so a failed build does not move the reference point.
    /// </summary>
    protected DateTime lastChecked;

    /// <summary>
    /// Static and starts at DateTime.MinValue, so the first sync request in the process always
    /// passes the KeyRefreshInterval test.
    /// </summary>
    protected static DateTime lastDeviceSync;

    /// <summary>
    /// Accepts a category-typed logger and forwards it as a plain ILogger to the main constructor.
    /// </summary>
    public LicenseManager(LicenseClientBase keyProvider, PellaRix.ILicenseProviderConfiguration configuration, ILicenseRequester keyLookup, ILicenseEvents features, ILicenseFileLoader productRules, IExpirable clock, ILogger<LicenseServerLogCategory> logger)
        : this(keyProvider, configuration, keyLookup, features, productRules, clock, (ILogger)logger)
    {
    }

    public LicenseManager(LicenseClientBase keyProvider, PellaRix.ILicenseProviderConfiguration configuration, ILicenseRequester keyLookup, ILicenseEvents features, ILicenseFileLoader productRules, IExpirable clock, ILogger logger)
    {
        this.keyProvider = keyProvider;
        this.configuration = configuration;
        this.KeyLookup = keyLookup;
        this.Features = features;
        this.ProductRules = productRules;
        this.clock = clock;
        this.logger = logger;
    }

    public LicenseClientBase KeyProvider => this.keyProvider;

    public PellaRix.ILicenseProviderConfiguration Configuration => this.configuration;

    public IExpirable Clock => this.clock;

    public ILogger Logger => this.logger;

    /// <summary>
    /// Queries the key provider on every access; a null or empty key counts as no key.
    /// </summary>
    public bool HasLicenseKey => !string.IsNullOrEmpty(this.KeyProvider.GetLicenseKey());

    /// <summary>
    /// Must run before any status query; BuildLicenseStatus calls it automatically the first time.
    /// The initialized flag is set only after KeyProvider.Initialize returns, so if initialisation
    /// throws, the next status build tries again.
    /// </summary>
    public virtual void InitializeLicense()
    {
        LogHelper.Log(this.Logger, (EventId)1020000010);
        // Seeds the rollback reference so that the first BuildLicenseStatus compares against the
        // initialisation time.
        this.lastChecked = this.Clock.CurrentTime;
        string text = null;
        string text2 = TypeExtensions.GetAssemblyDirectory(typeof(LicenseManager)) + ResourceStrings.GetString(7903);
        string configPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), ResourceStrings.GetString(7836));
        bool bypassMac = true;
        int flagBits = 0;
        short rootVersion = 0;
        short customerNumber = 0;
        short quotasType = 0;
        short auxParam = 0;
        int clockVersion = 16;
        int hostProtectionLevel = 5;
        bool networkCommunication = true;
        IntPtr etouchPtr = IntPtr.Zero;
        // Writes the dongle protocol into the same file whose path is then passed to Initialize,
        // so this must come first.
        this.PrepareDongleFile(configPath);
        LogHelper.Log(this.Logger, (EventId)1020002150);
        // Called before Initialize, so the prohibit setting is already in place while the provider
        // initialises.
        this.KeyProvider.SetProhibit(true);
        LogHelper.Log(this.Logger, (EventId)1020000020);
        this.KeyProvider.Initialize(text, text2, configPath, bypassMac, flagBits, rootVersion, customerNumber, quotasType, auxParam, clockVersion, hostProtectionLevel, networkCommunication, etouchPtr);
        LogHelper.Log(this.Logger, (EventId)1020001400);
        this.initialized = true;
    }

    /// <summary>
    /// Passing force as true makes CheckLicense run a forced check, and a first call always forces
    /// because it also initialises. syncDevice only has an effect for active software keys, and
    /// then at most once per KeyRefreshInterval across all instances. Every error path returns the
    /// partly filled object with a code set through SetError or directly. Returning through the
    /// final success path sets ErrorCode to 0.
    /// </summary>
    public virtual LicenseData BuildLicenseStatus(bool force, bool syncDevice)
    {
        LogHelper.Log(this.Logger, (EventId)1020000050, force);
        if (!this.initialized)
        {
            this.InitializeLicense();
            force = true;
        }
        LicenseData obj = new LicenseData(this.Clock.CurrentTime);
        LogHelper.Log(this.Logger, (EventId)1020000030, force);
        bool flag = this.KeyProvider.CheckLicense(force);
        LogHelper.Log(this.Logger, (EventId)1020000040, flag);
        // num records whether a licence key string is present. It decides the Resources length and
        // several later branches.
        bool num = this.HasLicenseKey;
        obj.ErrorCode = this.KeyProvider.GetErrorCode();
        obj.Kind = this.KeyProvider.GetKeyType();
        obj.State = this.KeyProvider.GetKeyStatus();
        obj.ErrorMessage = this.KeyProvider.GetStatusMessage();
        LogHelper.Log(this.Logger, (EventId)1020000060, num, obj.ErrorCode, obj.Kind, obj.State);
        // An expired key is relabelled as an expired trial only while the provider reports itself
        // online; offline expired keys keep the Expired state.
        if (obj.State == KeyStatus.Expired && !this.KeyProvider.IsOffline())
        {
            obj.State = KeyStatus.ExpiredTrial;
            obj.ErrorMessage = ResourceStrings.GetString(6923);
            LogHelper.Log(this.Logger, (EventId)1020000070);
        }
        obj.Edition = this.KeyProvider.GetEdition();
        obj.Level = this.KeyProvider.GetLevel();
        obj.Revision = this.KeyProvider.GetRevision();
        // Seats takes the raw revision before the rescaling below, so for a revision of 2150 Seats
        // stays 2150 while Revision becomes 1500.
        obj.Seats = obj.Revision;
        obj.Code = this.KeyProvider.GetCode();
        obj.Flags = this.KeyProvider.GetFlags();
        obj.SelectedResource = this.KeyProvider.GetSelectedResource();
        // Six slots when a key string exists, otherwise one. The per-edition loops below rely on
        // this length.
        obj.Resources = new Int32[num ? 6 : 1];
        obj.Tier = this.KeyProvider.GetTier();
        obj.IsTrial = this.KeyProvider.IsTrial();
        obj.Quota = this.KeyProvider.GetQuota();
        obj.Limit = LicenseManager.CachedSlot;
        obj.IsActivated = this.KeyProvider.IsActivated();
        obj.IsLocked = this.KeyProvider.IsLocked();
        obj.ProductName = this.KeyProvider.GetProductName();
        obj.ContactEmail = this.KeyProvider.GetContactEmail();
        obj.Owner = this.KeyProvider.GetOwner();
        obj.Sequence = this.KeyProvider.GetSequence();
        obj.IsOffline = this.KeyProvider.IsOffline();
        obj.Duration = this.Configuration.ClientVersion;
        obj.Customer = this.KeyProvider.GetCustomer();
        obj.Lifetime = this.Configuration.ClientTolerancePeriod;
        obj.IssuedAt = this.Clock.CurrentTime;
        obj.Tag = LicenseNative.GetErrorCode();
        obj.Notes = LicenseNative.GetFlags().ToString(ResourceStrings.GetString(7145));
        obj.Priority = this.KeyProvider.GetPriority();
        // Detects the clock moving backwards. If lastChecked is 12:00 and the current time is
        // 09:30, then 09:30 is earlier than 10:00 (12:00 minus the two-hour window) and the branch
        // is taken. Only trial or offline licences fail here, with code 108; others continue and
        // reset lastChecked to the earlier time.
        if (obj.IssuedAt < this.lastChecked - this.RenewalWindow)
        {
            LogHelper.Log(this.Logger, (EventId)1020001280, DateFormatter.Format(obj.IssuedAt), DateFormatter.Format(this.lastChecked), this.RenewalWindow);
            if (obj.State == KeyStatus.Trial || obj.IsOffline)
            {
                obj.State = KeyStatus.Failed;
                obj.ErrorMessage = ResourceStrings.GetString(7124);
                obj.ErrorCode = 108;
                LogHelper.Log(this.Logger, (EventId)1020001290, obj);
                return obj;
            }
        }
        this.lastChecked = obj.IssuedAt;
        LogHelper.Log(this.Logger, (EventId)1020000080, obj);
        // For non-software keys of editions 1, 2 or 15, revisions above 2000 are rescaled: 2150
        // becomes (2150 - 2000) * 10 = 1500. All later revision thresholds compare against the
        // rescaled value.
        if (obj.Kind != KeyType.KeySWKey && obj.Revision > 2000 && (obj.Edition == 1 || obj.Edition == 2 || obj.Edition == 15))
        {
            obj.Revision = (obj.Revision - 2000) * 10;
            LogHelper.Log(this.Logger, (EventId)1020000130, obj.Revision);
        }
        // An active key with Code -32768 and one of the three listed revisions is treated as
        // perpetual. In Restricted mode it is rejected with -1. Otherwise its edition is replaced
        // by the numeric value of the service mode.
        if (obj.State == KeyStatus.Active && obj.Code == -32768 && (obj.Revision == -32768 || obj.Revision == -32767 || obj.Revision == -32766))
        {
            if (ServiceSettings.Instance.Mode == LicenseState.Restricted)
            {
                obj.SetError(-1, ResourceStrings.GetString(7092));
                LogHelper.Log(this.Logger, (EventId)1020002030, obj);
                return obj;
            }
            LogHelper.Log(this.Logger, (EventId)1020000090);
            obj.IsPerpetual = true;
            if (obj.Edition != (int)ServiceSettings.Instance.Mode)
            {
                obj.Edition = (int)ServiceSettings.Instance.Mode;
                LogHelper.Log(this.Logger, (EventId)1020002200, obj.Edition);
            }
        }
        // Without a key string, the check result is overridden to failure when the key type is 0
        // or the state is neither Active nor Trial.
        if (!num && ((int)obj.Kind == 0 || (obj.State != KeyStatus.Active && obj.State != KeyStatus.Trial)))
        {
            LogHelper.Log(this.Logger, (EventId)1020000100);
            flag = false;
        }
        if (!flag)
        {
            obj.SetError(-1, ResourceStrings.GetString(7061));
            LogHelper.Log(this.Logger, (EventId)1020000110, obj);
            return obj;
        }
        // A zero ClientVersion from configuration falls back to the (possibly rescaled) revision.
        // TryResolveSlot later compares this Duration against 800 and 900.
        if (obj.Duration == 0)
        {
            obj.Duration = obj.Revision;
            LogHelper.Log(this.Logger, (EventId)1020000140, obj.Duration);
        }
        if (obj.State == KeyStatus.Active)
        {
            LogHelper.Log(this.Logger, (EventId)1020000150);
            if (!obj.IsPerpetual)
            {
                // Non-perpetual active keys take slot 0 from the provider, and 1023 is stored as
                // 32767. Only edition 12 reads the remaining slots; with a one-slot array that
                // loop does nothing.
                obj.Resources[0] = this.KeyProvider.GetResource(0);
                if (obj.Resources[0] == 1023)
                {
                    obj.Resources[0] = 32767;
                    LogHelper.Log(this.Logger, (EventId)1020002040, obj.Resources[0]);
                }
                if (obj.Edition == 12)
                {
                    for (int i = 1; i < obj.Resources.Length; i++) obj.Resources[i] = this.KeyProvider.GetResource(i);
                }
            }
            else if (!num)
            {
                obj.Resources[0] = 1;
            }
            else
            {
                for (int j = 0; j < obj.Resources.Length; j++) obj.Resources[j] = 1;
            }
            LogHelper.Log(this.Logger, (EventId)1020000160, string.Join(ResourceStrings.GetString(6698), obj.Resources.Select((Int32 a) => a.ToString())));
        }
        else if (obj.State == KeyStatus.Trial)
        {
            LogHelper.Log(this.Logger, (EventId)1020000170);
            // Trial licences get fixed per-edition values for code, flags, selected resource, slot
            // 0 and tier. They overwrite what the provider reported.
            switch (obj.Edition)
            {
                case 1:
                    obj.Code = 16;
                    obj.Flags = 0;
                    obj.SelectedResource = -1;
                    obj.Resources[0] = 1;
                    // Edition 1 tier by rescaled revision: 2500 or more gives 136, 1400 to 2499
                    // gives 8, anything lower gives 0.
                    if (obj.Revision >= 2500)
                    {
                        obj.Tier = 136;
                    }
                    else if (obj.Revision >= 1400)
                    {
                        obj.Tier = 8;
                    }
                    else
                    {
                        obj.Tier = 0;
                    }
                    break;
                case 2:
                    // Edition 2 takes its code from the product rules loaded for id -1, scaled by
                    // 10, instead of a constant.
                    obj.Code = this.ProductRules.GetProductRules(-1).ScaleIntB(10);
                    obj.Flags = 0;
                    obj.SelectedResource = -1;
                    obj.Resources[0] = 1;
                    if (obj.Revision >= 1400)
                    {
                        obj.Tier = 8;
                    }
                    else
                    {
                        obj.Tier = 0;
                    }
                    break;
                case 31:
                    obj.Code = 20;
                    obj.Flags = 7;
                    obj.SelectedResource = -1;
                    obj.Resources[0] = 1;
                    obj.Tier = 0;
                    break;
                case 12:
                    obj.Code = 1;
                    obj.Flags = 1;
                    obj.SelectedResource = 0;
                    obj.Resources[0] = 0;
                    obj.Tier = 0;
                    // Edition 12 trials put 100 in every slot, which overrides the 0 written to
                    // slot 0 just above.
                    for (int k = 0; k < obj.Resources.Length; k++)
                    {
                        obj.Resources[k] = 100;
                    }
                    break;
                case 15:
                    obj.Code = 14;
                    obj.Flags = 0;
                    obj.SelectedResource = -1;
                    obj.Resources[0] = 1;
                    obj.Tier = 8;
                    break;
                default:
                    obj.Code = -32768;
                    obj.Flags = 0;
                    obj.SelectedResource = -1;
                    obj.Resources[0] = 1;
                    obj.Tier = 0;
                    break;
            }
            LogHelper.Log(this.Logger, (EventId)1020000180, obj.Code, obj.Flags, obj.SelectedResource, string.Join(ResourceStrings.GetString(6698), obj.Resources.Select((Int32 a) => a.ToString())), obj.Tier);
        }
        else
        {
            // Any other state clears the licence fields. Slot 0 is set to -1 but the loop then
            // sets every slot, including slot 0, to 0.
            LogHelper.Log(this.Logger, (EventId)1020000190);
            obj.Code = 0;
            obj.Flags = 0;
            obj.SelectedResource = -1;
            obj.Resources[0] = -1;
            obj.Tier = 0;
            for (int l = 0; l < obj.Resources.Length; l++)
            {
                obj.Resources[l] = 0;
            }
        }
        // Editions 1 (revision 800+), 2 (revision 900+) and 15 (any positive revision) require a
        // slot from the key lookup. The slot is stored in Expiry, and Expiry then drives the
        // feature checks below. A failed lookup returns -5.
        if ((obj.Edition == 1 && obj.Revision >= 800) || (obj.Edition == 2 && obj.Revision >= 900) || (obj.Edition == 15 && obj.Revision > 0))
        {
            if (this.TryResolveSlot(obj, out var b2))
            {
                obj.Expiry = b2;
            }
            else
            {
                obj.SetError(-5, ResourceStrings.GetString(6676));
                LogHelper.Log(this.Logger, (EventId)1020000200, obj);
                return obj;
            }
        }
        else if (!obj.IsPerpetual && obj.Resources[0] == -1 && !num)
        {
            obj.SetError(-3, ResourceStrings.GetString(6885));
            LogHelper.Log(this.Logger, (EventId)1020000210, obj);
            return obj;
        }
        // Source selection when connected: Cloud if remote access is disabled for this Expiry, or
        // if the licence is perpetual under Default or Restricted mode. Otherwise Network if
        // network access is disabled, and otherwise Local. When not connected the source is always
        // Local and unverified.
        if (this.Features.IsConnected)
        {
            if (!this.Features.IsEnabled(obj.Expiry, ErrorCode2.RemoteAccess) || (((ServiceSettings.Instance.Mode == LicenseState.Default || ServiceSettings.Instance.Mode == LicenseState.Restricted) && obj.IsPerpetual)))
            {
                obj.Source = LicenseSource.Cloud;
            }
            else if (!this.Features.IsEnabled(obj.Expiry, ErrorCode2.NetworkAccess))
            {
                obj.Source = LicenseSource.Network;
            }
            else
            {
                obj.Source = LicenseSource.Local;
            }
            // IsRevoked is only assigned when verification or revocation is enabled, and is then
            // true except in Standard mode. In every other path it keeps the value it already had.
            if (this.Features.IsEnabled(obj.Expiry, ErrorCode2.Verification) || this.Features.IsEnabled(obj.Expiry, ErrorCode2.Revocation))
            {
                obj.IsVerified = true;
                if (ServiceSettings.Instance.Mode == LicenseState.Standard)
                {
                    obj.IsRevoked = false;
                }
                else
                {
                    obj.IsRevoked = true;
                }
            }
            else
            {
                obj.IsVerified = false;
            }
        }
        else
        {
            obj.Source = LicenseSource.Local;
            obj.IsVerified = false;
        }
        LogHelper.Log(this.Logger, (EventId)1020002010, obj.Source);
        LogHelper.Log(this.Logger, (EventId)1020002250, obj.IsVerified, obj.IsRevoked);
        // For any source whose underlying value is non-zero, trials and perpetual licences get
        // selected resource 2. Other licences get 1 only when no resource was selected (a negative
        // value).
        if ((int)obj.Source != 0)
        {
            if (obj.State == KeyStatus.Trial || obj.IsPerpetual)
            {
                obj.SelectedResource = 2;
            }
            else if (obj.SelectedResource < 0)
            {
                obj.SelectedResource = 1;
            }
            LogHelper.Log(this.Logger, (EventId)1020002020, obj.SelectedResource);
        }
        if (syncDevice)
        {
            LogHelper.Log(this.Logger, (EventId)1020001300);
            if (obj.Kind == KeyType.KeySWKey && obj.State == KeyStatus.Active)
            {
                DateTime now = this.Clock.CurrentTime;
                LogHelper.Log(this.Logger, (EventId)1020002120, now, LicenseManager.lastDeviceSync);
                // Throttles device refresh. The static timestamp is updated before RefreshDevice
                // runs, so a refresh that throws still blocks retries for KeyRefreshInterval.
                if (now - LicenseManager.lastDeviceSync > this.KeyRefreshInterval)
                {
                    LicenseManager.lastDeviceSync = now;
                    LogHelper.Log(this.Logger, (EventId)1020001310);
                    this.KeyProvider.RefreshDevice();
                    LogHelper.Log(this.Logger, (EventId)1020001320);
                    // Stores the new limit both on this result and in the shared static cache that
                    // later builds copy from.
                    obj.Limit = (LicenseManager.CachedSlot = this.KeyProvider.GetLimit());
                    LogHelper.Log(this.Logger, (EventId)1020001330, obj.Limit);
                }
            }
        }
        // Because && binds tighter than ||, this reads: (edition 1, 2, 31, 3 or 15 with slot 0
        // above zero) or edition 12 or perpetual. Anything else ends with -3.
        if (((((obj.Edition == 1 || obj.Edition == 2) || obj.Edition == 31) || obj.Edition == 3) || obj.Edition == 15) && obj.Resources[0] > 0 || ((obj.Edition == 12 || obj.IsPerpetual)))
        {
            obj.ErrorCode = 0;
            LogHelper.Log(this.Logger, (EventId)1020000220, obj);
            return obj;
        }
        obj.SetError(-3, ResourceStrings.GetString(6885));
        LogHelper.Log(this.Logger, (EventId)1020001100, obj);
        return obj;
    }

    /// <summary>
    /// Asks the key lookup with the licence fields formatted as strings plus EncodedCode, and
    /// parses Setting21 as the slot. A null reply leaves slot at -1 and an unparsable one leaves it
    /// at 0; both return false. After a successful parse, edition 1 with Duration below 800 is
    /// forced to 14 and edition 2 with Duration below 900 to 10.
    /// </summary>
    protected virtual bool TryResolveSlot(LicenseData license, out int slot)
    {
        slot = -1;
        ILicenseInfo info = this.KeyLookup.Request(license.Edition.ToString(), license.Level.ToString(), license.Revision.ToString(), license.Flags.ToString(), license.EncodedCode);
        if (info == null || !int.TryParse(info.Setting21, out slot))
        {
            return false;
        }
        if (license.Edition == 1 && license.Duration < 800)
        {
            slot = 14;
        }
        if (license.Edition == 2 && license.Duration < 900)
        {
            slot = 10;
        }
        return true;
    }

    /// <summary>
    /// The Conditional attribute keeps calls to this method only where DEBUG is defined. It reports
    /// failure through license.ErrorCode: -6 when the file is missing, -7 when the connection fails
    /// and -5 when the status is non-zero. slot stays -1 in each of these cases.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG")]
    protected virtual void ApplyKeyFile(LicenseData license, ref int slot)
    {
        slot = -1;
        string text = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), ResourceStrings.GetString(2830));
        if (text.StartsWith(ResourceStrings.GetString(2976)))
        {
            // Drops the first six characters when the path begins with the resource prefix, before
            // the file existence check.
            text = text.Substring(6);
        }
        LogHelper.Log(this.Logger, (EventId)1020000230, text);
        if (!File.Exists(text))
        {
            LogHelper.Log(this.Logger, (EventId)1020000310);
            license.ErrorCode = -6;
        }
        else
        {
            using (LicenseSession session = new LicenseSession())
            {
                LogHelper.Log(this.Logger, (EventId)1020000240);
                if (session.Connect(text) == 0)
                {
                    // Only edition 1 is rescaled here, and unconditionally: a revision of 2150 is
                    // passed as 1500.
                    int num3 = ((license.Edition == 1) ? ((license.Revision - 2000) * 10) : license.Revision);
                    LogHelper.Log(this.Logger, (EventId)1020000250, license.Edition, license.Level, license.Code, license.Flags);
                    session.Configure(license.Edition, license.Level, license.Code, num3, license.Flags);
                    LogHelper.Log(this.Logger, (EventId)1020000260);
                    if (session.GetStatus() == 0)
                    {
                        LogHelper.Log(this.Logger, (EventId)1020000270);
                        slot = session.GetRemaining();
                        if (license.Edition == 1 && license.Duration < 800)
                        {
                            slot = 14;
                        }
                        if (license.Edition == 2 && license.Duration < 900)
                        {
                            slot = 10;
                        }
                        LogHelper.Log(this.Logger, (EventId)1020000280, slot);
                    }
                    else
                    {
                        session.Reset();
                        LogHelper.Log(this.Logger, (EventId)1020000290);
                        license.ErrorCode = -5;
                    }
                }
                else
                {
                    session.Reset();
                    LogHelper.Log(this.Logger, (EventId)1020000300);
                    license.ErrorCode = -7;
                }
            }
        }
        LogHelper.Log(this.Logger, (EventId)1020000320);
    }

    /// <summary>
    /// Maps the upper-cased DonglePort to a protocol number, which stays 0 when the port equals the
    /// first resource string or matches neither prefix. For the first prefix, the text after the
    /// third character is parsed: 3 gives 203, and an empty, zero or non-numeric suffix gives 201.
    /// For the second prefix the base is 101, so 2 gives 103 and a missing number gives 102.
    /// </summary>
    protected void PrepareDongleFile(string path)
    {
        var portSpec = this.Configuration.DonglePort.ToUpper();
        var protocol = 0;

        if (portSpec != ResourceStrings.GetString(2417))
        {
            if (portSpec.StartsWith(ResourceStrings.GetString(2388)))
            {
                var num = 0;
                int.TryParse(portSpec.Substring(3), out num);
                protocol = 200 + (num > 0 ? num : 1);
            }
            else if (portSpec.StartsWith(ResourceStrings.GetString(2384)))
            {
                var num2 = 0;
                int.TryParse(portSpec.Substring(3), out num2);
                protocol = 101 + (num2 > 0 ? num2 : 1);
            }
        }

        // Creates the parent directory and applies its attributes when it is missing, so the INI
        // write has somewhere to go.
        var directoryName = Path.GetDirectoryName(path);
        if (!Directory.Exists(directoryName))
        {
            DirectoryAttributeSetter.Apply(Directory.CreateDirectory(directoryName));
        }

        // Existence is checked before the write because the write can create the file. This way
        // the file attributes are applied only to a newly created file.
        var fileExists = File.Exists(path);

        IniFileReader.WriteValue(path, ResourceStrings.GetString(2354), ResourceStrings.GetString(2362), protocol);

        if (!fileExists)
        {
            FileAttributeSetter.Apply(new FileInfo(path));
        }
    }

    /// <summary>
    /// Disposes only the key provider; the injected lookup, events, rules, clock and logger are
    /// left to their owners.
    /// </summary>
    public void Dispose()
    {
        this.KeyProvider.Dispose();
    }
}
