/// <summary>
/// Treats a license rule as having entries only when its GraceDays value is positive.
/// </summary>
public static class HasEntriesExtensions
{
    public static bool HasEntries(this LicenseRule details)
    {
        return details.GraceDays > 0;
    }
}
