using System;
using System.Runtime.InteropServices;
using JaldeVik;

internal class NetworkLicenseInfo
{
    public const System.String ProductName = "Network License Manager";
    public const System.String AssemblyVersion = "2025.0.0.0";
    public const System.String FileVersion = "2025.0.0.0";
    public const System.String ReleaseTag = "2025.00.00";
    public const System.String CompanyName = "Dravenex International";
    public const System.String InfoVersion = "2025.00.00.00";
    public const System.Int32 BuildNumber = 2500;
    public const System.String Copyright = "© 2025 DRAVENEX Corporation SAS";

    public NetworkLicenseInfo() {}
}

internal class ProductVersionInfo
{
    public const System.String AssemblyVersion = "25.0.0.0";
    public const System.String FileVersion = "25.0.0.0";
    public const System.String CompanyName = "Dravenex International";
    public const System.String ReleaseTag = "2025.00.00";
    public const System.Int32 BuildNumber = 2500;
    public const System.String Copyright = "© 2025 DRAVENEX Corporation SAS";

    public ProductVersionInfo() {}
}

public static class LicenseChecker
{
    public static System.Boolean
    IsLicenseValid
    {
        get
        {
            var edition = MonitorLicenseState.Instance.CurrentStatus;
            return edition == ProductEdition.Professional
                || edition == ProductEdition.Enterprise
                || edition == ProductEdition.Unlimited;
        }
    }
    public static System.Version
    ExecutingVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
    public static System.Version
    MinimumVersion = new System.Version(StringTable.egc(43265));
    public static System.Boolean
    IsVersionSupported(System.String version)
    {
        return IsLicenseValid && ParseVersion(version) >= MinimumVersion;
    }
    private static System.Version
    ParseVersion(System.String version)
    {
        var candidates = new System.String[] { version, ExecutingVersion.ToString() };
        for (var index = 0; index < candidates.Length; index++)
        {
            var text = candidates[index];
            try
            {
                if (System.String.IsNullOrWhiteSpace(text))
                    return new System.Version(StringTable.egc(39457));
                if (text.IndexOf('.') < 0)
                    text += StringTable.egc(43333);
                var parsed = new System.Version(text);
                if (parsed.Major < 2000)
                    parsed = new System.Version(2000 + parsed.Major, Math.Max(parsed.Minor, 0), Math.Max(parsed.Build, 0), Math.Max(parsed.Revision, 0));
                return parsed;
            }
            catch
            {
            }
        }
        return ExecutingVersion;
    }
}

public class LicenseInterop
{
    [DllImport("JaldeVik.dll", EntryPoint = "_ent_b1@0", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    public static extern System.Int32
    NativeGetStatus();

    [DllImport("JaldeVik.dll", EntryPoint = "__ent_b2@0", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    public static extern System.Int32
    NativeGetKeyState();

    [DllImport("JaldeVik.dll", EntryPoint = "__ent_b3@0", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private static extern System.IntPtr
    NativeGetString();

    [DllImport("JaldeVik.dll", EntryPoint = "__ent_b4@0", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    public static extern System.Int32
    NativeGetFlags();

    public
    LicenseInterop()
    {
    }

    public static System.DateTime
    FromUnixSeconds(System.Int32 seconds)
    {
        var epoch = new System.DateTime(1970, 1, 1);
        return epoch.AddSeconds(seconds);
    }

    public static System.Int32
    ToUnixSeconds(System.DateTime time)
    {
        var epoch = new System.DateTime(1970, 1, 1);
        var elapsed = time - epoch;
        return (System.Int32)Math.Round(elapsed.TotalSeconds);
    }

    public static System.String
    ReadNativeString()
    {
        var pointer = NativeGetString();
        return Marshal.PtrToStringUni(pointer);
    }
}

public static class KeyStatusExtensions
{
    public static System.String
    GetDisplayName(this KeyStatus status)
    {
        switch (status)
        {
            case KeyStatus.Unknown: return StringTable.egc(40388);
            case KeyStatus.Failed: return StringTable.egc(40421);
            case KeyStatus.Trial: return StringTable.egc(40435);
            case KeyStatus.Active: return StringTable.egc(40246);
            case KeyStatus.Expired: return StringTable.egc(40142);
            case KeyStatus.Abort: return StringTable.egc(40150);
            case KeyStatus.ExpiredTrial: return StringTable.egc(40172);
            default: return System.String.Format(StringTable.egc(40184), (System.Int32)status);
        }
    }
}

public static class KeyTypeExtensions
{
    public static System.String
    GetDisplayName(this KeyType keyType)
    {
        switch (keyType)
        {
            case KeyType.KeyUnknown: return StringTable.egc(40430);
            case KeyType.KeyLess: return StringTable.egc(43200);
            case KeyType.KeyFile: return StringTable.egc(43222);
            case KeyType.KeyHasp: return StringTable.egc(43228);
            case KeyType.KeyNet: return StringTable.egc(43234);
            case KeyType.KeySWKey: return StringTable.egc(43241);
            case KeyType.KeyUMSS: return StringTable.egc(43248);
            case KeyType.KeyTCSrv: return StringTable.egc(45166);
            case KeyType.KeyInternal: return StringTable.egc(45173);
            case KeyType.KeySDX: return StringTable.egc(45177);
            case KeyType.KeySD: return StringTable.egc(45058);
            case KeyType.KeyWeb: return StringTable.egc(45068);
            default: return System.String.Format(StringTable.egc(45077), (System.Int32)keyType);
        }
    }

    public static System.Boolean
    IsHardwareKey(this KeyType keyType)
    {
        switch (keyType)
        {
            case KeyType.KeyHasp:
            case KeyType.KeySDX:
            case KeyType.KeySD:
                return true;
            default:
                return false;
        }
    }
}
