/*
 * Wraps a native licensing library, loaded from JaldeVik.dll, behind the abstract
 * LicenseClientBase. The constructor asks the library for an instance handle, and each instance
 * method passes that handle to its matching export and returns the answer. String results come
 * back as native pointers copied with Marshal.PtrToStringUni, and integer codes become enums
 * through a fallback converter. The LicenseClientBase overrides forward to these wrapper methods,
 * so callers holding the base type reach the same native calls. Static members need no handle:
 * they report whether the runtime is ready, activate or deactivate by name and key, give the
 * library version and map the last error code to a resource key.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using JaldeVik;

/// <summary>
/// The handle is obtained once in the constructor and passed unchanged to every instance call until
/// Dispose gives it back to the library, so one object stands for one native instance.
/// </summary>
public class LicenseInteropClient : LicenseClientBase, IDisposable
{
    /// <summary>
    /// Public numeric status values; this class compares nothing against them itself, so their
    /// meaning comes from the native library and from callers.
    /// </summary>
    public const int StatusCode4 = 4, StatusCode1 = 1, StatusCode16 = 16;
    /// <summary>
    /// 15 is binary 1111, so a value ANDed with it keeps only its low four bits; for example 0x2D
    /// &amp; 15 gives 13.
    /// </summary>
    public const uint StatusMask = 15;
    public const int StatusCode91 = 91;
    public const int StatusCode92 = 92;
    public const int StatusCode101 = 101;
    public const int StatusCode102 = 102;
    public const int StatusCode103 = 103;
    public const int StatusCode104 = 104;
    public const int StatusCode105 = 105;
    public const int StatusCode106 = 106;
    public const int StatusCode107 = 107;
    public const int StatusCode108 = 108;
    public const int StatusCode109 = 109;
    public const int StatusCode110 = 110;
    public const int StatusCode111 = 111;
    public const int StatusCode112 = 112;
    public const int StatusCode113 = 113;
    public const int StatusCode114 = 114;
    public const int StatusCode115 = 115;
    public const int StatusCode116 = 116;
    /// <summary>
    /// 0x3FF is 1023, the value with the low ten bits set.
    /// </summary>
    public const int StatusMaxValue = 0x3FF;
    /// <summary>
    /// Opaque pointer returned by NativeCreate; readonly, so it can't be swapped for another native
    /// instance after construction.
    /// </summary>
    private readonly IntPtr handle;
    #region Native methods

    /// <summary>
    /// Every import uses StdCall and an exact EntryPoint text; if the text doesn't match an export
    /// of the loaded DLL, the first call to that method throws EntryPointNotFoundException rather
    /// than failing at load.
    /// </summary>
    [DllImportAttribute("JaldeVik.dll", EntryPoint = "__ent_a1@0", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeCreate();

    [DllImportAttribute("JaldeVik.dll", EntryPoint = "__ent_a2@4", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern void NativeDestroy(IntPtr handle);

    /// <summary>
    /// Takes no handle, so it can be asked before any instance exists.
    /// </summary>
    [DllImportAttribute("JaldeVik.dll", EntryPoint = "__ent_a3@0", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern bool NativeIsInitialized();

    /// <summary>
    /// CharSet.Unicode sends the three strings as UTF-16 pointers, each bool goes as a 4-byte Win32
    /// BOOL by default, and context is handed over as a raw pointer that the marshaller does not
    /// inspect.
    /// </summary>
    [DllImportAttribute("JaldeVik.dll", EntryPoint = "__ent_a4@56", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern void NativeConfigure(IntPtr handle, string path, string name, string prefix, bool enabled, int level, short option1, short option2, short option3, short option4, int size, int count, bool append, IntPtr context);

    /// <summary>
    /// A bool return is read as a 4-byte BOOL, so any nonzero native result becomes true.
    /// </summary>
    [DllImportAttribute("JaldeVik.dll", EntryPoint = "__ent_a5@8", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern bool NativeApplyFlag(IntPtr handle, bool enabled);

    [DllImportAttribute("JaldeVik.dll", EntryPoint = "__ent_a6@4", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern bool NativeCheckActivated(IntPtr handle);

    /// <summary>
    /// Returns a raw integer; GetKeyStatus turns it into a KeyStatus value.
    /// </summary>
    [DllImportAttribute("JaldeVik.dll", EntryPoint = "__ent_a7@4", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern int NativeGetKeyStatus(IntPtr handle);

    /// <summary>
    /// Returns a pointer to a native UTF-16 string; the wrapper copies it and frees nothing, so the
    /// memory stays with the native library.
    /// </summary>
    [DllImportAttribute("JaldeVik.dll", EntryPoint = "__ent_a8@4", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeGetLicenseName(IntPtr handle);

    [DllImportAttribute("JaldeVik.dll", EntryPoint = "__ent_a9@4", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeGetLicenseOwner(IntPtr handle);

    [DllImportAttribute("JaldeVik.dll", EntryPoint = "__ent_a10@4", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern int NativeGetMaxUsers(IntPtr handle);

    [DllImportAttribute("JaldeVik.dll", EntryPoint = "__ent_a11@4", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern int NativeGetUsedCount(IntPtr handle);

    [DllImportAttribute("JaldeVik.dll", EntryPoint = "__ent_a12@4", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern int NativeGetFreeCount(IntPtr handle);

    [DllImportAttribute("JaldeVik.dll", EntryPoint = "__ent_a13@4", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern int NativeGetExpiryDays(IntPtr handle);

    [DllImportAttribute("JaldeVik.dll", EntryPoint = "__ent_a14@8", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern int NativeGetOption(IntPtr handle, int index);

    [DllImportAttribute("JaldeVik.dll", EntryPoint = "__ent_a15@4", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern int NativeGetStatusFlags(IntPtr handle);

    [DllImportAttribute("JaldeVik.dll", EntryPoint = "__ent_a16@4", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeGetProductName(IntPtr handle);

    [DllImportAttribute("JaldeVik.dll", EntryPoint = "__ent_a17@4", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeGetProductVersion(IntPtr handle);

    [DllImportAttribute("JaldeVik.dll", EntryPoint = "__ent_a18@4", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern int NativeGetKeyType(IntPtr handle);

    [DllImportAttribute("JaldeVik.dll", EntryPoint = "__ent_a19@4", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeGetKeyDescription(IntPtr handle);

    [DllImportAttribute("JaldeVik.dll", EntryPoint = "__ent_a20@4", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern bool NativeIsTrial(IntPtr handle);

    [DllImportAttribute("JaldeVik.dll", EntryPoint = "__ent_a21@4", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern bool NativeIsValid(IntPtr handle);

    [DllImportAttribute("JaldeVik.dll", EntryPoint = "__ent_a22@4", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern bool NativeIsConnected(IntPtr handle);

    [DllImportAttribute("JaldeVik.dll", EntryPoint = "__ent_a23@4", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern int NativeGetRemainingTime(IntPtr handle);

    [DllImportAttribute("JaldeVik.dll", EntryPoint = "__ent_a24@4", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern int NativeGetTimeoutSeconds(IntPtr handle);

    [DllImportAttribute("JaldeVik.dll", EntryPoint = "__ent_a25@4", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern bool NativeIsLockedState(IntPtr handle);

    [DllImportAttribute("JaldeVik.dll", EntryPoint = "__ent_a26@4", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern int NativeGetLimitCount(IntPtr handle);

    [DllImportAttribute("JaldeVik.dll", EntryPoint = "__ent_a27@4", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern int NativeGetCounter(IntPtr handle);

    [DllImportAttribute("JaldeVik.dll", EntryPoint = "__ent_a28@4", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern int NativeGetLevel(IntPtr handle);

    [DllImportAttribute("JaldeVik.dll", EntryPoint = "__ent_a29@4", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeGetServerAddress(IntPtr handle);

    /// <summary>
    /// The uint, ushort and bool go in the order shown, and that order must match the native
    /// signature because P/Invoke maps arguments by position.
    /// </summary>
    [DllImportAttribute("JaldeVik.dll", EntryPoint = "__ent_a30@16", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern bool NativeSetOptions(IntPtr handle, uint value, ushort flags, bool enabled);

    [DllImportAttribute("JaldeVik.dll", EntryPoint = "__ent_a31@8", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern void NativeApplyEnabledState(IntPtr handle, bool enabled);

    [DllImportAttribute("JaldeVik.dll", EntryPoint = "__ent_a32@4", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern short NativeGetShortCode(IntPtr handle);

    [DllImportAttribute("JaldeVik.dll", EntryPoint = "__ent_a33@4", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern void NativeResetLicense(IntPtr handle);

    [DllImportAttribute("JaldeVik.dll", EntryPoint = "__ent_a34@4", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern int NativeGetRevision(IntPtr handle);

    /// <summary>
    /// Static and handle-free: activation works on a name, key and code, not on an instance.
    /// </summary>
    [DllImportAttribute("JaldeVik.dll", EntryPoint = "__ent_a35@12", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern bool NativeTryActivate(string name, string key, int code);

    [DllImportAttribute("JaldeVik.dll", EntryPoint = "__ent_a36@12", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern bool NativeTryDeactivate(string name, string key, int code);

    /// <summary>
    /// The four environment imports take no arguments and no handle.
    /// </summary>
    [DllImportAttribute("JaldeVik.dll", EntryPoint = "__ent_f1@0", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern int NativeGetLastErrorCode();

    [DllImportAttribute("JaldeVik.dll", EntryPoint = "__ent_f2@0", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern int NativeGetMajorVersion();

    [DllImportAttribute("JaldeVik.dll", EntryPoint = "__ent_f3@0", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern int NativeGetMinorVersion();

    [DllImportAttribute("JaldeVik.dll", EntryPoint = "__ent_f4@0", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern int NativeGetBuildNumber();

    #endregion Native methods

    #region public methods

    /// <summary>
    /// Every instance call depends on this handle, and the constructor does not check it, so a
    /// failed native create is only seen on later calls.
    /// </summary>
    public LicenseInteropClient() => this.handle = LicenseInteropClient.NativeCreate();

    /// <summary>
    /// Hands the handle back to the library; the field keeps its value, so instance calls made
    /// afterwards still pass the same pointer.
    /// </summary>
    public override void Dispose() => LicenseInteropClient.NativeDestroy(this.handle);

    /// <summary>
    /// If JaldeVik.dll can't be loaded, reading this throws DllNotFoundException instead of
    /// returning false.
    /// </summary>
    public static bool RuntimeAvailable => LicenseInteropClient.NativeIsInitialized();

    /// <summary>
    /// Passes all thirteen values through unchanged with the handle in front; Initialize reaches
    /// the library only through here.
    /// </summary>
    public void Configure(string path, string name, string prefix, bool enabled, int level, short option1, short option2, short option3, short option4, int size, int count, bool append, IntPtr context)
    {
        LicenseInteropClient.NativeConfigure(this.handle, path, name, prefix, enabled, level, option1, option2, option3, option4, size, count, append, context);
    }

    public bool ApplyFlag(bool enabled) => LicenseInteropClient.NativeApplyFlag(this.handle, enabled);

    public bool CheckActivated() => LicenseInteropClient.NativeCheckActivated(this.handle);

    /// <summary>
    /// A native code that KeyStatus does not define, for example 57 when no member has that value,
    /// yields KeyStatus.Unknown instead of an undefined enum value.
    /// </summary>
    public override KeyStatus GetKeyStatus() => this.ToEnumOrDefault(LicenseInteropClient.NativeGetKeyStatus(this.handle), KeyStatus.Unknown);

    /// <summary>
    /// PtrToStringUni reads up to the first null character and returns null when the native pointer
    /// is zero, so each string getter can return null.
    /// </summary>
    public string GetLicenseName() => Marshal.PtrToStringUni(LicenseInteropClient.NativeGetLicenseName(this.handle));

    public string GetLicenseOwner() => Marshal.PtrToStringUni(LicenseInteropClient.NativeGetLicenseOwner(this.handle));

    public int GetMaxUsers() => LicenseInteropClient.NativeGetMaxUsers(this.handle);

    public int GetUsedCount() => LicenseInteropClient.NativeGetUsedCount(this.handle);

    public int GetFreeCount() => LicenseInteropClient.NativeGetFreeCount(this.handle);

    public int GetExpiryDays() => LicenseInteropClient.NativeGetExpiryDays(this.handle);

    public int GetOption(int index) => LicenseInteropClient.NativeGetOption(this.handle, index);

    public int GetStatusFlags() => LicenseInteropClient.NativeGetStatusFlags(this.handle);

    public override string GetProductName() => Marshal.PtrToStringUni(LicenseInteropClient.NativeGetProductName(this.handle));

    public string GetProductVersion() => Marshal.PtrToStringUni(LicenseInteropClient.NativeGetProductVersion(this.handle));

    /// <summary>
    /// Same fallback rule as GetKeyStatus: undefined codes become KeyType.KeyUnknown.
    /// </summary>
    public override KeyType GetKeyType() => this.ToEnumOrDefault(LicenseInteropClient.NativeGetKeyType(this.handle), KeyType.KeyUnknown);

    public string GetKeyDescription() => Marshal.PtrToStringUni(LicenseInteropClient.NativeGetKeyDescription(this.handle));

    public override bool IsTrial() => LicenseInteropClient.NativeIsTrial(this.handle);

    public bool IsValid() => LicenseInteropClient.NativeIsValid(this.handle);

    public bool IsConnected() => LicenseInteropClient.NativeIsConnected(this.handle);

    public int GetRemainingTime() => LicenseInteropClient.NativeGetRemainingTime(this.handle);

    public int GetTimeoutSeconds() => LicenseInteropClient.NativeGetTimeoutSeconds(this.handle);

    public bool IsLockedState() => LicenseInteropClient.NativeIsLockedState(this.handle);

    public int GetLimitCount() => LicenseInteropClient.NativeGetLimitCount(this.handle);

    public int GetCounter() => LicenseInteropClient.NativeGetCounter(this.handle);

    public override int GetLevel() => LicenseInteropClient.NativeGetLevel(this.handle);

    public string GetServerAddress() => Marshal.PtrToStringUni(LicenseInteropClient.NativeGetServerAddress(this.handle));

    /// <summary>
    /// The bool result is the native answer passed straight through; nothing is retried or checked
    /// here.
    /// </summary>
    public bool SetOptions(uint value, ushort flags, bool enabled) => LicenseInteropClient.NativeSetOptions(this.handle, value, flags, enabled);

    public void ApplyEnabledState(bool enabled) => LicenseInteropClient.NativeApplyEnabledState(this.handle, enabled);

    public void ResetLicense() => LicenseInteropClient.NativeResetLicense(this.handle);

    public override int GetRevision() => LicenseInteropClient.NativeGetRevision(this.handle);

    public short GetShortCode() => LicenseInteropClient.NativeGetShortCode(this.handle);

    /// <summary>
    /// Both activation calls are static and independent of any handle, so they can run before or
    /// without constructing a client.
    /// </summary>
    public static bool TryActivate(string name, string key, int code) => LicenseInteropClient.NativeTryActivate(name, key, code);

    public static bool TryDeactivate(string name, string key, int code) => LicenseInteropClient.NativeTryDeactivate(name, key, code);

    #endregion public methods

    #region LicenseClientBase

    /// <summary>
    /// The base-class initialization path; it forwards every argument to Configure in the same
    /// order.
    /// </summary>
    public override void Initialize(string path, string name, string prefix, bool enabled, int level, short option1, short option2, short option3, short option4, int size, int count, bool append, IntPtr context) => this.Configure(path, name, prefix, enabled, level, option1, option2, option3, option4, size, count, append, context);

    /// <summary>
    /// The force flag is handed to ApplyFlag as its enabled argument.
    /// </summary>
    public override bool CheckLicense(bool force) => this.ApplyFlag(force);

    public override bool IsActivated() => this.CheckActivated();

    /// <summary>
    /// The base license key is taken from the native license name string.
    /// </summary>
    public override string GetLicenseKey() => this.GetLicenseName();

    public override string GetOwner() => this.GetLicenseOwner();

    /// <summary>
    /// Each override from here down returns one wrapper method's result unchanged; these lines
    /// alone fix which native value backs each base member, so renaming either side must keep the
    /// pairing.
    /// </summary>
    public override int GetQuota() => this.GetMaxUsers();

    public override int GetErrorCode() => this.GetUsedCount();

    public override int GetEdition() => this.GetFreeCount();

    public override int GetSelectedResource() => this.GetExpiryDays();

    public override int GetResource(int index) => this.GetOption(index);

    public override int GetFlags() => this.GetStatusFlags();

    public override string GetContactEmail() => this.GetProductVersion();

    public override string GetStatusMessage() => this.GetKeyDescription();

    public override bool IsOffline() => this.IsConnected();

    public override int GetTier() => this.GetRemainingTime();

    public override int GetPriority() => this.GetTimeoutSeconds();

    public override bool IsLocked() => this.IsLockedState();

    public override int GetLimit() => this.GetLimitCount();

    public override int GetSequence() => this.GetCounter();

    public override string GetCustomer() => this.GetServerAddress();

    /// <summary>
    /// The prohibit value is passed as the enabled argument with no inversion.
    /// </summary>
    public override void SetProhibit(bool prohibit) => this.ApplyEnabledState(prohibit);

    /// <summary>
    /// The native short widens implicitly to int, so negative codes keep their sign.
    /// </summary>
    public override int GetCode() => this.GetShortCode();

    /// <summary>
    /// The base refresh operation calls the native license reset for this handle.
    /// </summary>
    public override void RefreshDevice() => this.ResetLicense();

    #endregion LicenseClientBase

    #region Environment functions

    /// <summary>
    /// Read from the library on every access, never cached; ErrorMessage reads it again through
    /// this property.
    /// </summary>
    public static int LastErrorCode => LicenseInteropClient.NativeGetLastErrorCode();

    public static int MajorVersion => LicenseInteropClient.NativeGetMajorVersion();

    public static int MinorVersion => LicenseInteropClient.NativeGetMinorVersion();

    public static int BuildNumber => LicenseInteropClient.NativeGetBuildNumber();

    /// <summary>
    /// Returns a resource key, not display text, chosen from the current native error code.
    /// </summary>
    public static string ErrorMessage
    {
        get
        {
            // Known codes map to fixed keys; for example a last error of 2 returns the
            // native-module-load key.
            switch (LicenseInteropClient.LastErrorCode)
            {
                case 1: return "licensemanager.NonGuiProcess.0";
                case 2: return "licensemanager.NativeModuleLoadFailture";
                case 3: return "licensemanager.NativeModuleFunctionAddressGetFailure";
                case 5: return "licensemanager.OSVersionMismatch";
                case 12: return "licensemanager.LicenseManagerComponentsAreMissing";
                case 15: return "licensemanager.UnableToSetTheStaticProperty";
                case 31: return "licensemanager.31057";
                // Any code not listed above, including 0, falls back to the unknown-error key.
                default: return string.Format("licensemanager.UnknownErrorWithCode", LicenseInteropClient.LastErrorCode);
            }
        }
    }


    #endregion Environment functions

    /// <summary>
    /// Enum.IsDefined throws if T isn't an enum or if the int doesn't match the enum's underlying
    /// type, so only int-based enums such as KeyStatus and KeyType fit; defined values convert
    /// through Enum.ToObject.
    /// </summary>
    private T ToEnumOrDefault<T>(int value, T fallback) => Enum.IsDefined(typeof(T), value) ? (T)Enum.ToObject(typeof(T), value) : fallback;

    /// <summary>
    /// Private delegate with the same shape as NativeCreate: no arguments, returns a pointer.
    /// </summary>
    private delegate IntPtr HandleFactory();
}

/// <summary>
/// The dongle client as LicenseManager uses it; LicenseInteropClient implements it over JaldeVik.dll.
/// </summary>
public abstract class LicenseClientBase : IDisposable
{
    public abstract void Initialize(string path, string name, string prefix, bool enabled, int level, short option1, short option2, short option3, short option4, int size, int count, bool append, IntPtr context);

    public abstract bool CheckLicense(bool force);

    public abstract bool IsActivated();

    public abstract KeyStatus GetKeyStatus();

    public abstract string GetLicenseKey();

    public abstract string GetOwner();

    public abstract int GetQuota();

    public abstract int GetErrorCode();

    public abstract int GetEdition();

    public abstract int GetSelectedResource();

    public abstract int GetResource(int index);

    public abstract int GetFlags();

    public abstract string GetProductName();

    public abstract string GetContactEmail();

    public abstract KeyType GetKeyType();

    public abstract string GetStatusMessage();

    public abstract bool IsTrial();

    public abstract bool IsOffline();

    public abstract int GetTier();

    public abstract int GetPriority();

    public abstract bool IsLocked();

    public abstract int GetLimit();

    public abstract int GetSequence();

    public abstract int GetLevel();

    public abstract string GetCustomer();

    public abstract void SetProhibit(bool prohibit);

    public abstract int GetCode();

    public abstract void RefreshDevice();

    public abstract int GetRevision();

    public abstract void Dispose();
}
