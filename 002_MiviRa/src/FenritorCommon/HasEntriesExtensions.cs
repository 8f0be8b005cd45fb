public static class HasEntriesExtensions
{
    public static bool HasEntries(this LicenseDetails details)
    {
        return details.GraceDays > 0;
    }
}
