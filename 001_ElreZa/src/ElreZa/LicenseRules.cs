/*
 * Index must be 0–45; the threshold is hit at 90% used or one unit left, for example 9 of 10.
 */
using PellaRix;

public class LicenseRules
{
    public static bool IsValidIndex(int index)
    {
        return 0 <= index && index <= 45;
    }

    public static bool IsThresholdReached(LicenseResourceType resourceType, int used, int total)
    {
        return (double)(used * 100) / (double)total >= 90d || total - used == 1;
    }
}
