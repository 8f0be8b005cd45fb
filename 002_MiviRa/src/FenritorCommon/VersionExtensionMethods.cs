/// <summary>
/// Compatible means equal major and minor, and a patch at least the license's or equal to -32768,
/// -32767 or -32766.
/// </summary>
public static class ProductVersionExtensions
{
    public static bool IsCompatibleWith(this VersionInfo v, VersionInfo licenseVersion)
    {
        return v.Major == licenseVersion.Major &&
               v.Minor == licenseVersion.Minor &&
               (v.Patch >= licenseVersion.Patch ||
                v.Patch == -32768 || v.Patch == -32767 || v.Patch == -32766);
    }
}
