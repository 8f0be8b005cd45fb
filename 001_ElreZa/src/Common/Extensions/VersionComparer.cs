/// <summary>
/// Licenses are compatible only when Usage and Version both match and the source EOutput is at
/// least the other's, or is -32768, -32767 or -32766, which pass whatever the other value is. For
/// example, 5 against 3 passes and 3 against 5 fails.
/// </summary>
public static class VersionComparer
{
    public static bool IsCompatibleWith(this LicenseInfo4 source, LicenseInfo4 other)
    {
        if (source.Usage != other.Usage || source.Version != other.Version)
        {
            return false;
        }
        return source.EOutput >= other.EOutput
            || source.EOutput == -32768
            || source.EOutput == -32767
            || source.EOutput == -32766;
    }
}
