/*
 * Manages one block of license sessions (LicenseSession2) for a product-instance context, keyed by
 * session id, with each id also registered in Host.Registry so that id maps back to this block.
 * Clients add or reuse sessions through IsAllowed then Check or Lookup, keep them alive with Find,
 * Apply and Resolve, and give them back with CountUsed. Register and ResetLocks check in the whole
 * block and hand it back to the owning context through RemoveLicense. Maintain runs the periodic
 * abandoned, expired and inactive-user cleanups, and Snapshot/Restore round-trip the block's
 * state. Lookup, Find, CountUsed, Register and the cleanup passes change state inside
 * Host.Locks.WriteLock(); DelimitedText pulls the host part out of a client key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Logging;
using CalviVia.Properties;
using PellaRix;

/// <summary>
/// 指定されたリソースに対する1つのライセンス管理単位(ロックブロック)を表します。
/// </summary>
public class ClientLockSession : ILicenseSession
{
    /// <summary>
    /// インスタンス識別子。
    /// </summary>
    private string title;
    /// <summary>
    /// 所属するプロダクトインスタンス。
    /// </summary>
    protected LicenseBase2 serverContext;
    /// <summary>
    /// 現在のスレッドが保持しているロック数。
    /// </summary>
    private int totalCount;
    /// <summary>
    /// ロックブロック排他用ロック数。
    /// </summary>
    private int availableCount;
    /// <summary>
    /// クライアントマシンのホスト名。
    /// </summary>
    private string description;
    /// <summary>
    /// 版番号。
    /// </summary>
    private uint version;
    /// <summary>
    /// 独占ロックフラグ。
    /// </summary>
    private bool isActive;
    /// <summary>
    /// 超過利用猶予期間切れフラグ。
    /// true の時、無償状態であることを示す。
    /// </summary>
    private bool isTrial;
    /// <summary>
    /// ロックブロックID。
    /// </summary>
    private LicenseMode mode;
    /// <summary>
    /// ライセンス識別子をキー、ロック単位を値とするディクショナリ。
    /// </summary>
    protected Dictionary<string, LicenseSession2> locks = new Dictionary<string, LicenseSession2>();

    /// <summary>
    /// <paramref name="context"/> に対する新しいロックブロックを作成します。
    /// </summary>
    /// <param name="context">プロダクトインスタンス。</param>
    public ClientLockSession(LicenseBase2 context, int totalCount, int availableCount)
    {
        // Each new block gets a random GUID string as its Title; Restore later overwrites it with
        // the saved title.
        Title = Guid.NewGuid().ToString();
        serverContext = context;
        TotalCount = totalCount;
        AvailableCount = availableCount;
    }

    /// <summary>
    /// インスタンス識別子を返します。
    /// </summary>
    public string Title
    {
        get { return title; }
        private set { title = value; }
    }

    /// <summary>
    /// 所属するプロダクトインスタンスを返します。
    /// </summary>
    public ServerContextBase Owner
    {
        get { return serverContext; }
    }

    /// <summary>
    /// 所属するプロダクトを返します。
    /// </summary>
    public ILicenseHost Host
    {
        get { return serverContext.Host; }
    }

    /// <summary>
    /// 現在のスレッドが保持しているロック数を返します。
    /// </summary>
    public int TotalCount
    {
        get { return totalCount; }
        private set { totalCount = value; }
    }

    /// <summary>
    /// ロックブロック排他用ロック数を返します。
    /// </summary>
    public int AvailableCount
    {
        get { return availableCount; }
        private set { availableCount = value; }
    }

    /// <summary>
    /// ロックブロックID。
    /// </summary>
    public LicenseMode Mode
    {
        get { return mode; }
        protected set { mode = value; }
    }

    /// <summary>
    /// このロックブロックに関連付けられたライセンスのコレクション。
    /// </summary>
    public IEnumerable<AddressRule> Users
    {
        // Returns the dictionary's live value collection, so callers see later additions and
        // removals; anything that removes entries while walking it must copy it first.
        get { return locks.Values; }
    }

    /// <summary>
    /// クライアントマシンのホスト名。
    /// </summary>
    public string Description
    {
        get { return description; }
        private set { description = value; }
    }

    /// <summary>
    /// 版番号。
    /// </summary>
    public uint Version
    {
        get { return version; }
        private set { version = value; }
    }

    /// <summary>
    /// 独占ロックフラグ。
    /// </summary>
    public bool IsActive
    {
        get { return isActive; }
        private set { isActive = value; }
    }

    /// <summary>
    /// 超過利用猶予期間切れフラグ。
    /// true の時、無償状態であることを示す。
    /// </summary>
    public bool IsTrial
    {
        get { return isTrial; }
        private set { isTrial = value; }
    }

    /// <summary>
    /// ロック単位に記録された最初のロック日時のうち、最も古い日時を返します。
    /// </summary>
    public DateTime CreatedAt
    {
        // On an empty block DefaultIfEmpty yields default(DateTime), so CreatedAt becomes
        // DateTime.MinValue instead of Min throwing.
        get { return locks.Values.Select(a => a.CreatedAt).DefaultIfEmpty().Min(); }
    }

    /// <summary>
    /// ロック単位に記録された最終ロック日時のうち、最も新しい日時を返します。
    /// </summary>
    public DateTime ExpiresAt
    {
        // Newest LastChecked across sessions, or DateTime.MinValue when empty; both cleanup passes
        // measure idle time from this value.
        get { return locks.Values.Select(a => a.LastChecked).DefaultIfEmpty().Max(); }
    }

    /// <summary>
    /// ロック単位に記録された最終アクセス日時のうち、最も新しい日時を返します。
    /// </summary>
    public DateTime LastActivity
    {
        // Newest LastSeen, falling back to ExpiresAt when there are no sessions;
        // ReleaseInactiveUser adds its threshold to this value.
        get { return locks.Values.Select(a => a.LastSeen).DefaultIfEmpty(this.ExpiresAt).Max(); }
    }

    /// <summary>
    /// このライセンスロックブロックで使用する製品規定値を返します。
    /// </summary>
    protected IProductRules ProductRules
    {
        // The rule set is chosen by the license's MaxDevices value, so blocks of licenses with
        // different device limits can use different rules.
        get { return this.Owner.Host.Rules.GetProductRules(this.Owner.License.MaxDevices); }
    }

    /// <summary>
    /// このライセンスロックブロックで使用するライセンスカスタマイズ値を返します。
    /// </summary>
    protected ILicenseTailoring Tailoring
    {
        // Tailoring is looked up by the license owner and supplies the inactive-user threshold in
        // ReleaseInactiveUser.
        get { return this.Owner.Host.Tailorings.GetLicenseTailoring(this.Owner.License.Owner); }
    }

    /// <summary>
    /// 現在のロックブロックの状態を返します。
    /// </summary>
    /// <param name="summary">サマリーのみ返す場合は true。</param>
    /// <returns></returns>
    public JsonModel25 Acquire(bool summary)
    {
        // The state is captured for the trace before the read lock is taken.
        LogHelper.Trace(this.Owner.Host.Logger, (EventId)1020000890, this.GetState(false));
        using (this.Host.Locks.ReadLock())
        {
            // With summary true each entry is the session's full Snapshot; with false it is a
            // LicenseInfo3 carrying only the session id. Duration is the number of sessions
            // currently held.
            return new JsonModel25() { LicenseID = this.Title, Vendor = this.TotalCount, Version = this.AvailableCount, Type = this.Mode, Activation = this.CreatedAt, Deadline = this.ExpiresAt, Duration = locks.Count, Sign = this.Description, Base = locks.Values.Select(b => summary ? b.Snapshot() : (FeatureEntry)new LicenseInfo3() { Code = b.SessionId }), ServerDynamic = this.IsActive, IsT1 = this.IsTrial };
        }
    }

    /// <summary>
    /// 現在のロックブロックへライセンスを追加できるかを確認します。
    /// パラメータチェックを行い、問題なければ超過利用猶予期間のチェックを行います。
    /// 追加の実体はプロダクトインスタンスの TryAcquire メソッドが実行するので、それを使用してください。
    /// </summary>
    /// <param name="request">追加要求情報。</param>
    /// <returns>true … 成功、false … 失敗。</returns>
    public virtual bool IsAllowed(LicenseResource2 request)
    {
        // ロックブロックIDをチェック
        LogHelper.Trace(this.Owner.Host.Logger, (EventId)1020000900, this.GetState(false), request);
        // Only a block in Single mode accepts more licenses; ResetLocks sets Mode to Standard, so
        // a checked-in block refuses here until Check assigns a mode again.
        if (this.Mode != LicenseMode.Single)
        {
            LogHelper.Trace(this.Owner.Host.Logger, (EventId)1020001140, Array.Empty<object>());
            return false;
        }

        // プロダクトバージョンをチェック
        if (!VersionComparer.IsCompatibleWith(this.Owner.Info, request.Header))
        {
            // The product version must be compatible with the request header before the owning
            // context is consulted.
            LogHelper.Trace(this.Owner.Host.Logger, (EventId)1020000930, Array.Empty<object>());
            return false;
        }

        // 超過利用猶予期間チェック
        if (!serverContext.TryAcquire(this, request))
        {
            // The checks run in this order and stop at the first failure, so TryAcquire on the
            // context only runs once mode and version have passed.
            LogHelper.Trace(this.Owner.Host.Logger, (EventId)1020001710, Array.Empty<object>());
            return false;
        }

        // Reaching here means all three checks passed; each failure above logs its own trace
        // event, so the log shows which check stopped the request.
        LogHelper.Trace(this.Owner.Host.Logger, (EventId)1020000940, Array.Empty<object>());
        return true;
    }

    /// <summary>
    /// 指定されたロックブロックとして、与えられたライセンスの追加を行います。
    /// 基底クラスでは、指定されたライセンスを即時ロックします。
    /// </summary>
    /// <param name="request">追加要求情報。</param>
    /// <param name="mode">指定されたロックブロック。</param>
    /// <returns>追加結果情報。</returns>
    public virtual ActivationRequest Check(LicenseResource2 request, LicenseMode mode)
    {
        // Unlike Lookup, this always creates a new session and also sets the block's Mode from the
        // caller.
        LogHelper.Trace(this.Owner.Host.Logger, (EventId)1020000950, this.GetState(false), mode);

        // A null key leaves cvVar null, so Description below becomes null instead of DelimitedText
        // throwing on a null string.
        DelimitedText cvVar = request.Key != null ? new DelimitedText(request.Key) : null;

        // New sessions start as Floating; the key and secret from the request are kept on the
        // session.
        var lock2 = new LicenseSession2(this, request.Owner, request.Header, request.Key, request.Secret, LicenseStatus.Floating);

        // Description holds only the host part of the key, for example "pc01" from a key
        // "pc01\alice".
        this.Description = cvVar?.Header;
        this.Version = request.Revision;
        this.Mode = mode;
        // The indexer overwrites any entry with the same id, and the Register call below keeps the
        // registry pointing at this block for that id.
        this.locks[lock2.SessionId] = lock2;

        this.Host.Registry.Register(lock2.SessionId, this);

        // The caller receives the new session id as Token, and must send it back later to Find,
        // CountUsed, Apply or Resolve.
        ActivationRequest hqVar = new ActivationRequest() { Identity = new ProductSnapshot(serverContext.CurrentProfile), Token = lock2.SessionId, Version = AvailableCount, Flags = LicenseNative.GetErrorCode() };
        LogHelper.Trace(this.Owner.Host.Logger, (EventId)1020000960, hqVar);
        return hqVar;
    }

    /// <summary>
    /// 指定された条件でライセンスをロックします。
    /// </summary>
    /// <param name="request">ロック条件。</param>
    /// <returns></returns>
    public virtual ActivationRequest Lookup(LicenseResource2 request)
    {
        LogHelper.Trace(this.Owner.Host.Logger, (EventId)1020000970, this.GetState(false), request);
        LicenseSession2 lock2 = null;
        // A block flagged by SetVisible(true) rejects all further locks with an Overuse error,
        // before any session is looked up.
        if (this.IsTrial)
        {
            throw new LicenseDetailException($"既に利用超過状態となっているため、追加のロックは出来ません。 {{\"製品バージョン\": \"{request.ResourceType}\", \"クライアント\": \"{request.Key}\"}}", ExceptionCode.Overuse);
        }

        // A non-empty Signature names an existing session id to reuse; if no session has that id,
        // lock2 stays null and a later step supplies one.
        if (!string.IsNullOrEmpty(request.Signature))
        {
            lock2 = this.locks.Values.FirstOrDefault((LicenseSession2 b) => b.SessionId == request.Signature);
        }

        using (this.Host.Locks.WriteLock())
        {
            // For Printer resources a session of the same product is reused with any_version true,
            // so a request for version 2 of a product already held at version 1 gets back the
            // existing session's id.
            if (lock2 == null && this.Owner.ResourceKind == LicenseResourceType.Printer)
            {
                lock2 = this.locks.Values.FirstOrDefault((LicenseSession2 b) => ProductInfo.IsSameProduct(b.Product, request.Owner, any_version: true));
                if (lock2 != null)
                {
                    LogHelper.Trace(this.Owner.Host.Logger, (EventId)1020002160, lock2.GetLogState());
                }
                else
                {
                    LogHelper.Trace(this.Owner.Host.Logger, (EventId)1020002170, Array.Empty<object>());
                }
            }

            // Only when neither the signature nor the printer match found a session is a new
            // Floating one created.
            if (lock2 == null)
            {
                lock2 = new LicenseSession2(this, request.Owner, request.Header, request.Key, request.Secret, LicenseStatus.Floating);
            }

            // Storing and registering again is harmless for a reused session because the key is
            // its own id.
            this.locks[lock2.SessionId] = lock2;

            this.Host.Registry.Register(lock2.SessionId, this);

            // The request's revision becomes the block's Version, which Find later requires the
            // caller to send back in Features.
            this.Version = request.Revision;

            // Touch is called while the write lock is still held, after the session is stored, so
            // the context sees the updated block.
            serverContext.Touch(request, this);
        }

        ActivationRequest hqVar = new ActivationRequest() { Identity = new ProductSnapshot(serverContext.CurrentProfile), Token = lock2.SessionId, Version = AvailableCount, Flags = LicenseNative.GetErrorCode() };
        LogHelper.Trace(this.Owner.Host.Logger, (EventId)1020000980, hqVar);
        return hqVar;
    }

    /// <summary>
    /// 指定された条件で現在のロック単位を更新します。
    /// </summary>
    /// <param name="request">更新条件。</param>
    /// <returns>更新結果。</returns>
    public virtual ActivationRequest Find(LicenseRequest request)
    {
        LogHelper.Trace(this.Owner.Host.Logger, (EventId)1020000990, this.GetState(false), request);
        // The session is looked up by request.Region; an unknown id forces the client to check in.
        if (!this.locks.TryGetValue(request.Region, out var value))
        {
            throw new ForcedCheckInException("更新対象のライセンスが見つかりませんでした。 {\"インスタンス識別子\": \"" + request.Region + "\"}");
        }

        // Version works as a token the caller must echo: with Version 3, Features [2,3] passes,
        // while [4] or an empty or null array throws.
        if (request.Features == null || request.Features.Length == 0 || !request.Features.Contains(this.Version))
        {
            throw new ForcedCheckInException("現在実行中のライセンスサーバーのバージョン情報と、指定の条件が矛盾しています。 {\"呼び出し側の条件\": \"" + ((request.Features != null) ? string.Join(",", request.Features) : "<null> (= warm restart 時以外の条件)") + $"\", \"サーバ側の状態\": \"{this.Version}\"}}");
        }

        using (this.Host.Locks.WriteLock())
        {
            // After a successful refresh the block's Version is replaced with request.Flags, so
            // the next Find must present that new value.
            this.Version = request.Flags;
            value.OnRefreshed(request);
        }

        ActivationRequest hqVar = new ActivationRequest() { Identity = new ProductSnapshot(serverContext.CurrentProfile), Token = value.SessionId, Version = AvailableCount, Flags = LicenseNative.GetErrorCode() };
        LogHelper.Trace(this.Owner.Host.Logger, (EventId)1020001010, hqVar);
        return hqVar;
    }

    /// <summary>
    /// 指定されたライセンスをチェックインします。
    /// </summary>
    /// <param name="request">実行計画。</param>
    /// <returns>成功カウント。</returns>
    public virtual int CountUsed(ProductRequest request)
    {
        LogHelper.Trace(this.Owner.Host.Logger, (EventId)1020001020, this.GetState(false), request);
        // An unknown session id throws before the write lock is taken, so nothing is changed on
        // that path.
        if (!this.locks.TryGetValue(request.Name, out var block))
        {
            throw new ValidationLicenseException("削除対象のライセンスが見つかりませんでした。 {\"インスタンス識別子\": \"" + request.Name + "\"}");
        }

        using (this.Host.Locks.WriteLock())
        {
            DateTime now = this.Owner.Host.Clock.CurrentTime;
            // num selects a full explicit check-in: the request must ask for it, the block must
            // not be exclusively locked, a client tolerance period must be set or the resource
            // must be a Printer, and explicit check-in must be enabled in configuration.
            bool num = request.IsEnabled && !this.IsActive && (this.Host.Configuration.ClientTolerancePeriod != TimeSpan.Zero || this.Owner.ResourceKind == LicenseResourceType.Printer) && this.Host.Configuration.IsExplicitCheckInEnabled;
            // For periodic contexts, a check-in that would empty the block (full explicit check-in
            // or removing the last session) throws when HasCapacityOn returns true for now.
            if (serverContext.IsPeriodic && (num || this.locks.Count == 1) && serverContext.HasCapacityOn(now))
            {
                throw new ConfigurationLicenseException("利用超過猶予可能最終期限を超過しています。");
            }

            if (num)
            {
                LogHelper.Trace(this.Owner.Host.Logger, (EventId)1020001270, Array.Empty<object>());
                // The values are copied with ToArray because entries are removed inside the loop,
                // and removing from a Dictionary while enumerating it throws
                // InvalidOperationException.
                foreach (LicenseSession2 item in this.locks.Values.ToArray())
                {
                    // Release is called until it returns zero or less, so a session with several
                    // nested holds is dropped entirely.
                    while (item.Release() > 0)
                    {
                    }

                    this.Host.Registry.Unregister(item.SessionId);
                    this.locks.Remove(item.SessionId);
                    // Only sessions other than the one named in the request get the information
                    // log for an explicit check-in.
                    if (item != block)
                    {
                        LogHelper.Information(this.Host.Logger, (EventId)20000090, Resources.LogLicenseLockCheckedInExplicit, this.Owner.License.Owner, this.Owner.ResourceKind, Description, TotalCount, AvailableCount, item.SessionId);
                    }
                }
            }
            else if (block.Release() <= 0)
            {
                LogHelper.Trace(this.Owner.Host.Logger, (EventId)1020001030, Array.Empty<object>());
                this.Host.Registry.Unregister(block.SessionId);
                this.locks.Remove(block.SessionId);
            }

            // When the last session is gone the whole block is reset and handed back to the
            // context, and periodic contexts record usage with the same timestamp used above.
            if (this.locks.Count == 0)
            {
                LogHelper.Trace(this.Owner.Host.Logger, (EventId)1020001040, Array.Empty<object>());
                this.ResetLocks(request, CheckInReason.Normal);
                if (serverContext.IsPeriodic)
                {
                    serverContext.RecordUsage(now);
                }
            }
        }

        // The result is always 0 on success; failures are reported by exceptions.
        return 0;
    }

    /// <summary>
    /// 指定された理由でチェックインします。
    /// </summary>
    /// <param name="reason">チェックイン理由。</param>
    public virtual void Register(CheckInReason reason)
    {
        LogHelper.Trace(this.Owner.Host.Logger, (EventId)1020001050, this.GetState(), (object?)reason);
        // Shutdown, Restart and Forced skip the capacity check and the usage recording below;
        // every other reason goes through both.
        bool onlyReservedFloatingLicense = reason switch
        {
            CheckInReason.Shutdown or CheckInReason.Restart or CheckInReason.Forced => false,
            _ => true,
        };
        using (this.Host.Locks.WriteLock())
        {
            DateTime now = this.serverContext.Host.Clock.CurrentTime;
            // Throws before anything is cleared, so a rejected check-in leaves all sessions in
            // place.
            if (this.serverContext.IsPeriodic && onlyReservedFloatingLicense && this.serverContext.HasCapacityOn(now))
            {
                throw new ConfigurationLicenseException("利用超過猶予可能最終期限を超過しています。");
            }

            // The ids are copied before ResetLocks clears the dictionary, because Users is a live
            // view and would be empty afterwards.
            List<string> list = this.Users.Select((AddressRule block) => block.SessionId).ToList();
            this.ResetLocks(null, reason);
            // Only InactiveUser check-ins report a Disabled event, first for each former session
            // id and then for the block's Title.
            if (reason == CheckInReason.InactiveUser)
            {
                foreach (string item in list)
                {
                    this.Host.Reporter.Report(item, new LicenseEvent() { Name = item, Kind = LicenseFlag.Disabled, State = LicenseOption.Default, Timestamp = now });
                }

                LogHelper.Trace(this.Owner.Host.Logger, (EventId)1020002050, string.Join(",", list));
                this.Host.Reporter.Report(this.Title, new LicenseEvent() { Name = this.Title, Kind = LicenseFlag.Disabled, State = LicenseOption.Default, Timestamp = now });
                LogHelper.Trace(this.Owner.Host.Logger, (EventId)1020002060, this.Title);
            }

            // Usage is recorded after the reset, still inside the write lock and with the same
            // timestamp as the capacity check.
            if (this.serverContext.IsPeriodic && onlyReservedFloatingLicense)
            {
                this.serverContext.RecordUsage(now);
            }
        }
    }

    /// <summary>
    /// ロック単位を変更します。
    /// </summary>
    /// <param name="request">ロック単位変更要求情報。</param>
    public virtual void Apply(JsonModel24 request)
    {
        LogHelper.Trace(this.Owner.Host.Logger, (EventId)1020001970, this.GetState(), (object)request);
        // Apply changes a single session and does not touch block-level fields.
        if (!this.locks.TryGetValue(request.Settings, out var value))
        {
            throw new ForcedCheckInException("変更対象のライセンスが見つかりませんでした。 {\"インスタンス識別子\": \"" + request.Settings + "\"}");
        }

        // The session applies the renewal itself, and this call is made without taking Host.Locks.
        value.OnRenewed(request);
    }

    /// <summary>
    /// ロック単位の条件を変更します。
    /// </summary>
    /// <param name="request">条件変更要求情報。</param>
    public virtual void Resolve(ClientInfo request)
    {
        LogHelper.Trace(this.Owner.Host.Logger, (EventId)1020001980, this.GetState(), (object)request);
        // Email carries the property name and Tag its value; SetProperty rejects any name except
        // "Returnable".
        if (!this.locks.TryGetValue(request.Label, out var value))
        {
            throw new ForcedCheckInException("変更対象のライセンスが見つかりませんでした。 {\"インスタンス識別子\": \"" + request.Label + "\"}");
        }

        this.SetProperty(request.Email, request.Tag, value);
    }

    /// <summary>
    /// 長時間未使用のライセンスの自動返却を行います。
    /// </summary>
    public virtual void Maintain()
    {
        LogHelper.Trace(this.Owner.Host.Logger, (EventId)1020001060, this.GetState());
        // Every cleanup is skipped unless the block is in Single mode; a block already reset to
        // Standard is left alone.
        if (this.Mode == LicenseMode.Single)
        {
            if (serverContext.IsEnabled)
            {
                // If this step checks in the whole block, the steps below still run, but
                // ReleaseInactiveUser does nothing then because IsIdle requires Single mode.
                this.CleanupAbandoned();
            }

            // A zero or negative CheckInterval turns off expiry, and an exclusively locked block
            // never expires.
            if (serverContext.CheckInterval > TimeSpan.Zero && !this.IsActive)
            {
                this.CleanupExpired();
            }

            // The inactive-user release runs only when offline use is supported, the option is
            // enabled, and every Floating session's tailoring version passes the version check.
            if (serverContext.SupportsOffline && this.Host.Configuration.IsInactiveUserReleaseEnabled && this.Users.Where((AddressRule a) => a.Mode == LicenseStatus.Floating).All((AddressRule a) => LicenseVersionCheck.IsVersionSupported(a.Tailoring.Version.ToString())))
            {
                this.ReleaseInactiveUser();
            }
        }
    }

    /// <summary>
    /// 現在のブロックをシリアライズ可能なコンテナへ複製して返します。
    /// </summary>
    /// <returns></returns>
    public virtual LicenseSummary Snapshot()
    {
        // Field names differ from the block's: Version holds TotalCount, Level holds
        // AvailableCount, Flags holds the block's Version and IsEnabled holds IsActive; Restore
        // reads them back with the same mapping.
        return new LicenseSummary() { Title = this.Title, Version = this.TotalCount, Level = this.AvailableCount, Kind = this.Mode, Items = locks.Values.Select((LicenseSession2 lock2) => lock2.SaveState()).ToArray(), Owner = this.Description, Flags = this.Version, IsEnabled = this.IsActive, IsTrial = this.IsTrial };
    }

    /// <summary>
    /// 指定されたシリアライズ可能なコンテナを現在のブロックへ複製します。
    /// </summary>
    /// <param name="summary">シリアライズ可能なコンテナ。</param>
    public virtual void Restore(LicenseSummary summary)
    {
        // Restore follows the same field mapping as Snapshot and replaces the constructor's GUID
        // title with the saved one.
        Title = summary.Title;
        TotalCount = summary.Version;
        AvailableCount = summary.Level;
        Mode = summary.Kind;
        foreach (LicenseSessionState item in summary.Items)
        {
            // Sessions are rebuilt with no key or secret, and an empty LicenseInfo4 when no
            // tailoring was saved, before RestoreState applies the saved fields.
            LicenseSession2 session = new LicenseSession2(this, item.Product, item.Tailoring ?? new LicenseInfo4(), null, null, LicenseStatus.Floating);
            session.RestoreState(item);
            // Entries are added to the existing dictionary; a saved id equal to one already
            // present replaces it, and each id is registered to this block again.
            locks[session.SessionId] = session;
            this.Host.Registry.Register(session.SessionId, this);
        }

        Description = summary.Owner;
        Version = summary.Flags;
        IsActive = summary.IsEnabled;
        IsTrial = summary.IsTrial;
        // The same trace event is used by UpdateTimestamps.
        LogHelper.Trace(this.Owner.Host.Logger, (EventId)1020001210, Array.Empty<object>());
    }

    /// <summary>
    /// 独占ロックフラグを設定します。
    /// </summary>
    /// <param name="value">独占フラグ。</param>
    public void SetEnabled(bool value)
    {
        // Writing only on a change keeps the setter from running when the value is unchanged.
        if (value != IsActive)
        {
            IsActive = value;
        }
    }

    /// <summary>
    /// 超過利用猶予期間切れフラグを設定します。
    /// </summary>
    /// <param name="value">無償利用フラグ。</param>
    public void SetVisible(bool value)
    {
        // The warning is logged only on a change from false to true; setting true twice logs once,
        // and setting false logs nothing.
        if (value != IsTrial)
        {
            IsTrial = value;
            if (value)
            {
                // The log lists every session id joined by spaces and the first session's Label,
                // or null when the block is empty.
                LogHelper.Warning(this.Host.Logger, (EventId)20000170, Resources.LogLicenseOveruseGracePeriodExpiredUnitDisabled, serverContext.CurrentProfile.Owner, this.Owner.ResourceKind, Description, AvailableCount, string.Join(" ", Users.Select(b => b.SessionId)), Users.FirstOrDefault()?.Label);
            }
        }
    }

    /// <summary>
    /// このブロックのエントリをログ用の構造化可能な情報オブジェクトとして返します。
    /// </summary>
    /// <param name="detailed">ライセンス情報詳細フラグ。true の場合にライセンス情報を含める。</param>
    public virtual ILicenseSessionState GetState(bool detailed = false)
    {
        // With detailed false, Usages is an empty sequence, so the per-session log states are
        // built only when asked for.
        return new LicenseSnapshot() { Key = this.Title, CheckedOutCount = this.TotalCount, MaxCount = this.AvailableCount, Kind = this.Mode, Usages = (detailed ? Users.Select(b => b.GetLogState()) : Enumerable.Empty<ILicenseUsage>()), Owner = this.Description, Version = this.Version, IsActive = this.IsActive, IsOveruse = this.IsTrial, CheckedOutAt = this.CreatedAt, ExpiresAt = this.ExpiresAt };
    }

    /// <summary>
    /// Does nothing in this class; a derived class can override it.
    /// </summary>
    public virtual void Reset()
    {
    }

    /// <summary>
    /// Does nothing in this class; a derived class can override it.
    /// </summary>
    public virtual void Release()
    {
    }

    /// <summary>
    /// 登録されているライセンスをすべてチェックインします。
    /// </summary>
    /// <param name="request">実行計画。</param>
    /// <param name="reason">返却理由。</param>
    internal virtual void ResetLocks(ProductRequest request, CheckInReason reason)
    {
        LogHelper.Trace(this.Owner.Host.Logger, (EventId)1020001080, this.GetState(), request, (object)reason);
        // The mode is saved before it is reset, so RemoveLicense receives the block's mode from
        // before the check-in and not Standard.
        var previousBlockId = Mode;
        // Every id is unregistered before the dictionary is cleared, keeping the registry in step
        // with the sessions.
        foreach (LicenseSession2 lock2 in locks.Values)
        {
            this.Host.Registry.Unregister(lock2.SessionId);
        }

        locks.Clear();
        // Standard mode makes IsAllowed return false and Maintain do nothing until a later Check
        // assigns a mode.
        Mode = LicenseMode.Standard;
        // Version goes back to 0, so a later Find must present 0 in its Features until Lookup or
        // Check set a new value.
        Version = 0u;
        serverContext.RemoveLicense(request, this, previousBlockId, reason);
    }

    /// <summary>
    /// 指定された各識別子に基づいて、ライセンス返却猶予期間を設定します。
    /// </summary>
    /// <param name="name">処理識別子。</param>
    /// <param name="value">動作識別子。</param>
    /// <param name="license">ライセンス情報。</param>
    /// <exception cref="ValidationLicenseException"></exception>
    protected virtual void SetProperty(string name, string value, AddressRule license)
    {
        // The name comparison is an exact, case-sensitive match.
        if (name != "Returnable")
        {
            throw new ValidationLicenseException("プロパティ設定処理要求 '" + name + "' に未対応です。");
        }

        ApplyBoolean(name, value, license);
    }

    /// <summary>
    /// ライセンス返却猶予期間モードを設定します。
    /// </summary>
    /// <param name="name">処理識別子。</param>
    /// <param name="value">動作識別子。</param>
    /// <param name="license">ライセンス情報。</param>
    /// <exception cref="ValidationLicenseException"></exception>
    protected virtual void ApplyBoolean(string name, string value, AddressRule license)
    {
        bool result;
        // bool.TryParse accepts "true" or "false" in any letter case with surrounding whitespace;
        // anything else, including null, throws.
        if (!bool.TryParse(value, out result))
        {
            throw new ValidationLicenseException($"指定された値 {value} は、プロパティ '{name}' の設定イベントインターフェースに対する引数として対応する引数ではありませんでした。");
        }

        // For User resources the flag can be changed only while the block is in Single mode; other
        // resource kinds skip this check.
        if (this.Owner.ResourceKind == LicenseResourceType.User && Mode != LicenseMode.Single)
        {
            LogHelper.Trace(this.Owner.Host.Logger, (EventId)1020002140, Title, AvailableCount, Mode);
            throw new ValidationLicenseException($"ロック単位 {Title} （集計キー{AvailableCount}）は、既に別のロックブロックにより追加済みです。この追加要求は処理できません。 ロックブロックID={Mode}");
        }

        // For non-User resources, setting IsActive is the only effect of this method.
        IsActive = result;
        if (this.Owner.ResourceKind == LicenseResourceType.User)
        {
            LogHelper.Trace(this.Owner.Host.Logger, (EventId)1020002070, Array.Empty<object>());
            if (IsActive)
            {
                // At most one Reserved session is added: if one already exists, setting true again
                // changes nothing more.
                if (this.locks.Values.Any((LicenseSession2 b) => b.Mode == LicenseStatus.Reserved))
                {
                    return;
                }

                // The reserved session copies the product and tailoring of the first session; with
                // no sessions, only a trace is written.
                AddressRule first = this.locks.Values.FirstOrDefault();
                ProductInfo product = first?.Product;
                if (product != null)
                {
                    LicenseSession2 session = new LicenseSession2(this, product, first.Tailoring, null, null, LicenseStatus.Reserved);
                    locks[session.SessionId] = session;
                    this.Host.Registry.Register(session.SessionId, this);
                    LogHelper.Trace(this.Owner.Host.Logger, (EventId)1020002080, session.SessionId);
                }
                else
                {
                    LogHelper.Trace(this.Owner.Host.Logger, (EventId)1020002090, Array.Empty<object>());
                }

                return;
            }

            // Setting false removes every Reserved session; the list is copied because entries are
            // removed in the loop. For example, one Floating plus one Reserved session goes back
            // to just the Floating one.
            foreach (LicenseSession2 item in this.locks.Values.Where((LicenseSession2 b) => b.Mode == LicenseStatus.Reserved).ToList())
            {
                item.Release();
                this.Host.Registry.Unregister(item.SessionId);
                this.locks.Remove(item.SessionId);
                LogHelper.Trace(this.Owner.Host.Logger, (EventId)1020002100, item.SessionId);
            }

            // If only reserved sessions were held, the block is now empty and is reset and handed
            // back like a normal check-in.
            if (this.locks.Count == 0)
            {
                LogHelper.Trace(this.Owner.Host.Logger, (EventId)1020001040, Array.Empty<object>());
                ResetLocks(null, CheckInReason.Normal);
            }
        }
    }

    /// <summary>
    /// ロック取得から指定時間が経過した浮動ライセンスの即時自動返却を行います。
    /// </summary>
    protected virtual void CleanupAbandoned()
    {
        DateTime now = this.Owner.Host.Clock.CurrentTime;
        // Whole-block case: with a 10-minute period, now 12:00 and newest LastChecked 11:45, 15
        // minutes exceeds 10, so the whole block is checked in as Abandoned.
        if (!this.IsActive && now - this.ExpiresAt > this.Host.Configuration.AbandonedLicenseCleanupPeriod)
        {
            LogHelper.Trace(this.Owner.Host.Logger, (EventId)1020001070, now, this.ExpiresAt);
            // The ids are joined before Register clears the dictionary, so the log still lists
            // them.
            string arg = string.Join(",", this.locks.Values.Select((LicenseSession2 a) => a.SessionId));
            Register(CheckInReason.Abandoned);
            LogHelper.Information(this.Host.Logger, (EventId)20000010, Resources.LogAbandonedLicenseCheckedIn, this.Owner.License.Owner, this.Owner.ResourceKind, Description, AvailableCount, arg);
            return;
        }

        // Per-session case: only Floating sessions whose own LastChecked is older than the period
        // are chosen; with sessions at 11:55 and 11:45, only the 11:45 one is released.
        LicenseSession2[] array = (from a in (from a in this.locks.Values
                                              where a.Mode == LicenseStatus.Floating
                                              select a)
                                   where now - a.LastChecked > Host.Configuration.AbandonedLicenseCleanupPeriod
                                   select a).ToArray();
        if (array.Length == 0)
        {
            return;
        }

        using (this.Host.Locks.WriteLock())
        {
            LicenseSession2[] array2 = array;
            foreach (LicenseSession2 session in array2)
            {
                // A single Release call is made here, then the session is removed whatever count
                // it returns.
                session.Release();
                this.Host.Registry.Unregister(session.SessionId);
                this.locks.Remove(session.SessionId);
                LogHelper.Information(this.Host.Logger, (EventId)20000070, Resources.LogAbandonedLockReleased, this.Owner.License.Owner, this.Owner.ResourceKind, Description, TotalCount, AvailableCount, session.SessionId);
            }
        }
    }

    /// <summary>
    /// 指定時間以上継続して不使用となっている浮動ライセンスの自動返却を行います。
    /// </summary>
    protected virtual void CleanupExpired()
    {
        DateTime now = this.Owner.Host.Clock.CurrentTime;
        // Same two-level rule as CleanupAbandoned, but measured against the context's
        // CheckInterval and logged with Expired events.
        if (!this.IsActive && now - this.ExpiresAt > this.serverContext.CheckInterval)
        {
            LogHelper.Trace(this.Owner.Host.Logger, (EventId)1020001990, now, this.ExpiresAt);
            // The ids are joined before Register(Expired) clears them, for the information log.
            string arg = string.Join(",", this.locks.Values.Select((LicenseSession2 a) => a.SessionId));
            Register(CheckInReason.Expired);
            LogHelper.Information(this.Host.Logger, (EventId)20000120, Resources.LogExpiredLicenseAutoCheckedIn, this.Owner.License.Owner, this.Owner.ResourceKind, Description, AvailableCount, arg, serverContext.CheckInterval);
            return;
        }

        // Only Floating sessions idle longer than CheckInterval are picked; Reserved sessions are
        // kept.
        LicenseSession2[] array = (from a in (from a in this.locks.Values
                                              where a.Mode == LicenseStatus.Floating
                                              select a)
                                   where now - a.LastChecked > serverContext.CheckInterval
                                   select a).ToArray();
        if (array.Length == 0)
        {
            return;
        }

        using (this.Host.Locks.WriteLock())
        {
            LicenseSession2[] array2 = array;
            foreach (LicenseSession2 session in array2)
            {
                // Each chosen session is released, unregistered and removed, and each removal gets
                // its own information log.
                session.Release();
                this.Host.Registry.Unregister(session.SessionId);
                this.locks.Remove(session.SessionId);
                LogHelper.Information(this.Host.Logger, (EventId)20000130, Resources.LogExpiredLockAutoReleased, this.Owner.License.Owner, this.Owner.ResourceKind, Description, TotalCount, AvailableCount, session.SessionId);
            }
        }
    }

    /// <summary>
    /// ユーザが非活動状態になった場合の即時返却を行います
    /// </summary>
    protected virtual void ReleaseInactiveUser()
    {
        // Nothing happens unless IsIdle holds, so a block with any Floating session whose LastSeen
        // was never set is not released.
        if (this.IsIdle())
        {
            DateTime now = this.Owner.Host.Clock.CurrentTime;
            TimeSpan inactiveUserThreshold = this.Owner.Host.Configuration.InactiveUserThreshold;
            // The configured threshold is first scaled by the product rules, and the license
            // tailoring then gives the final span from that value.
            TimeSpan inactiveUserThreshold2 = this.Tailoring.GetInactiveUserThreshold(this.ProductRules.ScaleSpanE(inactiveUserThreshold));
            // For example, with LastActivity 10:00 and a final threshold of 30 minutes, the block
            // is checked in only after 10:30.
            if (now > this.LastActivity + inactiveUserThreshold2)
            {
                LogHelper.Trace(this.Owner.Host.Logger, (EventId)1020002110, this.GetState());
                this.Register(CheckInReason.InactiveUser);
            }
        }
    }

    /// <summary>
    /// 独占ロックされておらず、
    /// かつ、すべての浮動ライセンスのロック単位に最終アクセス日時が記録されていることを確認します。
    /// </summary>
    /// <returns>確認結果。true の場合、すべてのロック単位が非活動状態の判定対象です。</returns>
    protected bool IsIdle()
    {
        // Blocks in any mode other than Single are never idle, which keeps Maintain from releasing
        // a block that was already reset.
        if (this.Mode != LicenseMode.Single)
        {
            return false;
        }

        if (this.IsActive)
        {
            return false;
        }

        // LastSeen equal to default(DateTime) means no access was recorded; with no Floating
        // sessions, All returns true.
        return this.locks.Values.Where((LicenseSession2 b) => b.Mode == LicenseStatus.Floating).All((LicenseSession2 b) => b.LastSeen > default(DateTime));
    }

    /// <summary>
    /// 各ロック単位を指定日時で現在のブロックへ再関連付けします。
    /// </summary>
    /// <param name="context">プロダクトインスタンス。</param>
    /// <param name="time">基準日時。</param>
    internal virtual void UpdateTimestamps(LicenseBase2 context, DateTime time)
    {
        // The cast holds because locks stores only LicenseSession2 values; each session is
        // attached to this block with the given time.
        foreach (AddressRule item in this.Users)
        {
            ((LicenseSession2)item).Reattach(this, time);
        }

        LogHelper.Trace(this.Owner.Host.Logger, (EventId)1020001210, Array.Empty<object>());
    }

    /// <summary>
    /// このオブジェクトを説明する文字列を返します。
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
        // The type name runs straight into the counts with no separator.
        string name = GetType().Name;
        string arg = string.Format("{0}:{1}, ", TotalCount, AvailableCount);
        // For example, TotalCount 5, AvailableCount 2, Mode Single and one session give
        // "ClientLockSession5:2, ロック:Single, ロック数:1".
        return name + string.Format("{0}ロック:{1}, ロック数:{2}", arg, Mode, locks.Count);
    }
}

/// <summary>
/// The client key of a check-out request: the host of the client, then its user (host\user)
/// </summary>
public class DelimitedText
{
    /// <summary>
    /// A single backslash separates host from user in a key such as "pc01\alice".
    /// </summary>
    public const char Delimiter = '\\';

    public DelimitedText(string text)
    {
        // Only the first backslash counts, so "pc01\alice\x" still gives the host "pc01".
        int index = text.IndexOf(Delimiter);
        // A key without a backslash is treated as host only, for example "pc01" stays "pc01"; a
        // null text throws before this line.
        Header = index < 0 ? text : text.Substring(0, index);
    }

    /// <summary>
    /// The host of the client.
    /// </summary>
    public string Header { get; }
}
