using System;
using System.Text;
using System.Runtime.InteropServices;
using JaldeVik;

public class NativeLicenseSession:
    ILicenseDocument,
    IDisposable
{
    public void
    SetCustomerName(System.String value) => NativeSetCustomerName(session, value);
    public System.Boolean
    HasExpiry() => NativeHasExpiry(session);
    public System.String
    GetProductName()
    {
        var buffer = new System.Text.StringBuilder(64);
        NativeGetProductName(session, buffer, buffer.Capacity);
        return buffer.ToString();
    }
    public void
    SetProductName(System.String value) => NativeSetProductName(session, value);
    public System.String
    GetLicenseKey()
    {
        var buffer = new System.Text.StringBuilder(32);
        NativeGetLicenseKey(session, buffer, buffer.Capacity);
        return buffer.ToString();
    }
    public void
    SetLicenseKey(System.String value) => NativeSetLicenseKey(session, value);
    public void
    SetSeatCount(System.Int32 value) => NativeSetSeatCount(session, value);
    public KeyType
    GetKeyType() => NativeGetKeyType(session);
    public void
    SetKeyType(KeyType value) => NativeSetKeyType(session, value);
    public System.String
    GetVendorName()
    {
        var buffer = new System.Text.StringBuilder(200);
        NativeGetVendorName(session, buffer, buffer.Capacity);
        return buffer.ToString();
    }
    public void
    SetVendorName(System.String value) => NativeSetVendorName(session, value);
    public System.String
    GetIssuer()
    {
        var buffer = new System.Text.StringBuilder(32);
        NativeGetIssuer(session, buffer, buffer.Capacity);
        return buffer.ToString();
    }
    public void
    SetIssuer(System.String value) => NativeSetIssuer(session, value);
    public System.Int32
    GetSeatLimit() => NativeGetSeatLimit(session);
    public void
    SetSeatLimit(System.Int32 value) => NativeSetSeatLimit(session, value);
    public System.Int32
    GetVersion() => NativeGetVersion(session);
    public void
    SetVersion(System.Int32 value) => NativeSetVersion(session, value);
    public System.Boolean
    IsTrial() => NativeIsTrial(session);
    public void
    SetTrial(System.Boolean value) => NativeSetTrial(session, value);
    public System.Int64
    GetExpiryTicks() => NativeGetExpiryTicks(session);
    public void
    SetExpiryTicks(System.Int64 value) => NativeSetExpiryTicks(session, value);
    public System.Boolean
    HasFeature(LicenseFeature feature) => NativeHasFeature(session, feature);
    public void
    TryGetFeatureInfo(
        LicenseFeature feature,
        out System.String info,
        out System.String details,
        System.String key = null)
    {
        var infoBuffer = new System.Text.StringBuilder(1024);
        var detailsBuffer = new System.Text.StringBuilder(8192);
        NativeGetFeatureInfo(
            session,
            feature,
            infoBuffer,
            infoBuffer.Capacity,
            detailsBuffer,
            detailsBuffer.Capacity,
            key);
        info = infoBuffer.ToString();
        details = detailsBuffer.ToString();
    }
    public System.String
    GetFeatureName(
        LicenseFeature feature,
        System.String key = null)
    {
        var buffer = new System.Text.StringBuilder(1024);
        NativeGetFeatureText(session, feature, buffer, buffer.Capacity, key);
        return buffer.ToString();
    }

    public FeatureState
    GetFeatureState(LicenseFeature feature) => NativeGetFeatureState(session, feature);

    public System.String
    GetFeatureLimit(
        LicenseFeature feature,
        FeatureLimitType limitType,
        System.String key = null)
    {
        var buffer = new System.Text.StringBuilder(2048);
        NativeGetFeatureLimit(session, feature, limitType, buffer, buffer.Capacity, key);
        return buffer.ToString();
    }

    public System.Boolean
    CheckFeatureKey(
        LicenseFeature feature,
        System.IntPtr data,
        System.String key = null) => NativeCheckFeatureKey(session, feature, data, key);
    public System.Boolean
    IsFeatureEnabled(
        LicenseFeature feature,
        System.String key = null) => NativeIsFeatureEnabled(session, feature, key);
    public
    NativeLicenseSession()
    {
        session = NativeCreate();
    }

    public void
    Dispose()
    {
        NativeDestroy(session);
    }

    [DllImport("JaldeVik.dll", EntryPoint = "__ent_e1@0", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern System.IntPtr
    NativeCreate();

    [DllImport("JaldeVik.dll", EntryPoint = "__ent_e2@4", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern void
    NativeDestroy(System.IntPtr handle);

    [DllImport("JaldeVik.dll", EntryPoint = "__ent_e3@8", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern void
    NativeSetCustomerName(
        System.IntPtr handle,
        System.String value);

    [DllImport("JaldeVik.dll", EntryPoint = "__ent_e4@4", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern System.Boolean
    NativeHasExpiry(System.IntPtr handle);

    [DllImport("JaldeVik.dll", EntryPoint = "__ent_e5@12", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern void
    NativeGetProductName(
        System.IntPtr handle,
        System.Text.StringBuilder buffer,
        System.Int32 capacity);

    [DllImport("JaldeVik.dll", EntryPoint = "__ent_e6@8", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern void
    NativeSetProductName(
        System.IntPtr handle,
        System.String value);

    [DllImport("JaldeVik.dll", EntryPoint = "__ent_e7@12", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern void
    NativeGetLicenseKey(
        System.IntPtr handle,
        System.Text.StringBuilder buffer,
        System.Int32 capacity);

    [DllImport("JaldeVik.dll", EntryPoint = "__ent_e8@8", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern void
    NativeSetLicenseKey(
        System.IntPtr handle,
        System.String value);

    [DllImport("JaldeVik.dll", EntryPoint = "__ent_e9@8", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern void
    NativeSetSeatCount(
        System.IntPtr handle,
        System.Int32 value);

    [DllImport("JaldeVik.dll", EntryPoint = "__ent_e10@4", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern KeyType
    NativeGetKeyType(System.IntPtr handle);

    [DllImport("JaldeVik.dll", EntryPoint = "__ent_e11@8", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern void
    NativeSetKeyType(
        System.IntPtr handle,
        KeyType value);

    [DllImport("JaldeVik.dll", EntryPoint = "__ent_e12@12", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern void
    NativeGetVendorName(
        System.IntPtr handle,
        System.Text.StringBuilder buffer,
        System.Int32 capacity);

    [DllImport("JaldeVik.dll", EntryPoint = "__ent_e13@8", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern void
    NativeSetVendorName(
        System.IntPtr handle,
        System.String value);

    [DllImport("JaldeVik.dll", EntryPoint = "__ent_e14@12", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern void
    NativeGetIssuer(
        System.IntPtr handle,
        System.Text.StringBuilder buffer,
        System.Int32 capacity);

    [DllImport("JaldeVik.dll", EntryPoint = "__ent_e15@8", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern void
    NativeSetIssuer(
        System.IntPtr handle,
        System.String value);

    [DllImport("JaldeVik.dll", EntryPoint = "__ent_e16@4", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern System.Int32
    NativeGetSeatLimit(System.IntPtr handle);

    [DllImport("JaldeVik.dll", EntryPoint = "__ent_e17@8", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern void
    NativeSetSeatLimit(
        System.IntPtr handle,
        System.Int32 value);

    [DllImport("JaldeVik.dll", EntryPoint = "__ent_e29@4", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern System.Int32
    NativeGetVersion(System.IntPtr handle);

    [DllImport("JaldeVik.dll", EntryPoint = "__ent_e30@8", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern void
    NativeSetVersion(
        System.IntPtr handle,
        System.Int32 value);

    [DllImport("JaldeVik.dll", EntryPoint = "__ent_e18@4", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern System.Boolean
    NativeIsTrial(System.IntPtr handle);

    [DllImport("JaldeVik.dll", EntryPoint = "__ent_e19@8", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern void
    NativeSetTrial(
        System.IntPtr handle,
        System.Boolean value);

    [DllImport("JaldeVik.dll", EntryPoint = "__ent_e20@4", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern System.Int64
    NativeGetExpiryTicks(System.IntPtr handle);

    [DllImport("JaldeVik.dll", EntryPoint = "__ent_e21@12", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern void
    NativeSetExpiryTicks(
        System.IntPtr handle,
        System.Int64 value);

    [DllImport("JaldeVik.dll", EntryPoint = "__ent_e22@8", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern System.Boolean
    NativeHasFeature(
        System.IntPtr handle,
        LicenseFeature feature);

    [DllImport("JaldeVik.dll", EntryPoint = "__ent_e23@28", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern void
    NativeGetFeatureInfo(
        System.IntPtr handle,
        LicenseFeature feature,
        StringBuilder infoBuffer,
        System.Int32 infoCapacity,
        StringBuilder detailsBuffer,
        System.Int32 detailsCapacity,
        System.String key = null);

    [DllImport("JaldeVik.dll", EntryPoint = "__ent_e24@20", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern void
    NativeGetFeatureText(
        System.IntPtr handle,
        LicenseFeature feature,
        StringBuilder buffer,
        System.Int32 capacity,
        System.String key = null);

    [DllImport("JaldeVik.dll", EntryPoint = "__ent_e25@8", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern FeatureState
    NativeGetFeatureState(
        System.IntPtr handle,
        LicenseFeature feature);

    [DllImport("JaldeVik.dll", EntryPoint = "__ent_e26@24", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern void
    NativeGetFeatureLimit(
        System.IntPtr handle,
        LicenseFeature feature,
        FeatureLimitType limitType,
        System.Text.StringBuilder buffer,
        System.Int32 capacity,
        System.String key = null);

    [DllImport("JaldeVik.dll", EntryPoint = "__ent_e27@16", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern System.Boolean
    NativeCheckFeatureKey(
        System.IntPtr handle,
        LicenseFeature feature,
        System.IntPtr data,
        System.String key = null);

    [DllImport("JaldeVik.dll", EntryPoint = "__ent_e28@12", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern System.Boolean
    NativeIsFeatureEnabled(
        System.IntPtr handle,
        LicenseFeature feature,
        System.String key = null);

    private readonly System.IntPtr session;
}

public class MonitorLicenseState
{
    public static MonitorLicenseState
    Instance
    {
        get
        {
            lock (syncRoot)
            {
                if (instance == null)
                    instance = new MonitorLicenseState();
            }
            return instance;
        }
    }
    private static MonitorLicenseState instance = null;
    private static readonly System.Object syncRoot = new System.Object();

    private
    MonitorLicenseState()
    {
        licenseId = LicenseInteropClient.BuildNumber;
        currentStatus = (ProductEdition)LicenseInteropClient.LastErrorCode;
        trialDays = LicenseInteropClient.MajorVersion;
        gracePeriod = LicenseInteropClient.MinorVersion;
    }

    public System.Int32
    LicenseId => licenseId;
    public ProductEdition
    CurrentStatus => currentStatus;
    public System.Int32
    TrialDays => trialDays;
    public System.Int32
    GracePeriod => gracePeriod;

    private readonly System.Int32 licenseId;
    private readonly ProductEdition currentStatus;
    private readonly System.Int32 trialDays;
    private readonly System.Int32 gracePeriod;
}

public class LicenseRegistrar
{
    [DllImport("JaldeVik.dll", EntryPoint = "__ent_c1@16", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    public static extern void
    RegisterLicense(
        System.String xmlFeatures,
        System.String xmlFilePath,
        System.String exclusiveAccessFilePath,
        System.Int32 multipleLicenseForOneAddress);

    public
    LicenseRegistrar()
    {
    }
}

public class LicenseCounter:
    IDisposable
{
    public System.Int32
    LookupCode(System.String code) => NativeLookupCode(counter, code);
    public void
    ConfigureRange(
        System.Int32 first,
        System.Int32 second,
        System.Int32 third,
        System.Int32 fourth,
        System.Int32 fifth) => NativeConfigureRange(counter, first, second, third, fourth, fifth);
    public System.Int32
    GetUsedCount() => NativeGetUsedCount(counter);
    public System.Int32
    GetRemainingCount() => NativeGetRemainingCount(counter);
    public void
    ResetCounters() => NativeResetCounters(counter);
    public
    LicenseCounter()
    {
        counter = NativeCreate();
    }

    public void
    Dispose()
    {
        NativeDestroy(counter);
    }

    [DllImport("JaldeVik.dll", EntryPoint = "__ent_d1@0", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern System.IntPtr
    NativeCreate();

    [DllImport("JaldeVik.dll", EntryPoint = "__ent_d2@4", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern void
    NativeDestroy(System.IntPtr handle);

    [DllImport("JaldeVik.dll", EntryPoint = "__ent_d3@8", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern System.Int32
    NativeLookupCode(
        System.IntPtr handle,
        System.String code);

    [DllImport("JaldeVik.dll", EntryPoint = "__ent_d4@24", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern void
    NativeConfigureRange(
        System.IntPtr handle,
        System.Int32 first,
        System.Int32 second,
        System.Int32 third,
        System.Int32 fourth,
        System.Int32 fifth);

    [DllImport("JaldeVik.dll", EntryPoint = "__ent_d5@4", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern System.Int32
    NativeGetUsedCount(System.IntPtr handle);

    [DllImport("JaldeVik.dll", EntryPoint = "__ent_d6@4", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern System.Int32
    NativeGetRemainingCount(System.IntPtr handle);

    [DllImport("JaldeVik.dll", EntryPoint = "__ent_d7@4", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern void
    NativeResetCounters(System.IntPtr handle);

    private System.IntPtr counter;
}
