/*
 * P/Invoke declarations for the Windows registry functions in advapi32. It also holds handles for
 * two predefined root keys, access masks for opening keys, and the registry value-type codes. Each
 * function returns a Win32 error code, where zero means success.
 */
using System.Runtime.InteropServices;

public static class RegistryNative
{
    internal static readonly nuint HkeyLocalMachine = new System.UIntPtr(0x80000002u);
    internal static readonly nuint HkeyCurrentUser = new System.UIntPtr(0x80000001u);

    public static readonly RegistryKeyHandle LocalMachine = new RegistryKeyHandle(HkeyLocalMachine, true, false);
    public static readonly RegistryKeyHandle CurrentUser = new RegistryKeyHandle(HkeyCurrentUser, true, false);
    internal static int KeyEnumerateSubKeys = 8;
    /// <summary>
    /// These masks are passed as desiredAccess to RegOpenKeyEx.
    /// </summary>
    internal static int KeyRead = 131097;
    internal static int KeyWrite = 131078;

    /// <summary>
    /// Some names share a value (DWord with DWordLittleEndian, and QWord with QWordLittleEndian),
    /// so turning such a value into text may give either name.
    /// </summary>
    internal enum RegistryValueType : int
    {
        None = 0x00000000,
        String = 0x00000001,
        ExpandString = 0x00000002,
        MultiString = 0x00000007,
        Binary = 0x00000003,
        DWord = 0x00000004,
        QWord = 0x0000000b,
        QWordLittleEndian = 0x0000000b,
        DWordLittleEndian = 0x00000004,
        DWordBigEndian = 0x00000005,
        Link = 0x00000006,
        ResourceList = 0x00000008,
        ResourceDescriptor = 0x00000009,
        ResourceRequirementsList = 0x0000000a
    }

    [DllImport("advapi32.dll", EntryPoint = "RegOpenKeyEx", CharSet = CharSet.Auto)]
    internal static extern int RegOpenKeyEx(nuint key, string subKey, int options, int desiredAccess, out nuint result);

    [DllImport("advapi32.dll", EntryPoint = "RegCloseKey", SetLastError = true)]
    internal static extern int RegCloseKey(nuint key);

    [DllImport("advapi32.dll", EntryPoint = "RegQueryValueEx", SetLastError = true)]
    internal static extern int RegQueryValueEx(nuint key, string valueName, nint reserved, ref RegistryValueType type, nint data, ref uint dataSize);

    [DllImport("advapi32.dll", EntryPoint = "RegSetValueEx", SetLastError = true)]
    internal static extern int RegSetValueEx(nuint key, string valueName, int reserved, RegistryValueType type, nint data, int dataSize);

    [DllImport("advapi32.dll", EntryPoint = "RegFlushKey", SetLastError = true)]
    internal static extern int RegFlushKey(nuint key);
}
