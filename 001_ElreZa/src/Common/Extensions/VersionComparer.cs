public static class VersionComparer
{
    public static bool IsCompatibleWith(this LicenseInfo4 source, LicenseInfo4 other)
    {
        if (source.Major != other.Major || source.Minor != other.Minor)
        {
            return false;
        }
        return source.Build >= other.Build
            || source.Build == -32768
            || source.Build == -32767
            || source.Build == -32766;
    }
}
