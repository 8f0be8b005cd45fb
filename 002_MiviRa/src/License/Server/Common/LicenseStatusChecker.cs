/*
 * Derives license states: a band for a count against a limit, whether a key status falls in a
 * trial or failure set, whether a key counts as expired, and a near-full test on a rule's feature
 * count.
 */
using System;
using System.Linq;
using JaldeVik;

public class LicenseStatusChecker
{
    public static ActivationState GetLicenseCountLevel(int count, int limit)
    {
        // Margin is a tenth of the limit, at least 1, and 0 for limits of 1 or less; limit 20
        // gives margin 2.
        int margin = limit > 1 ? Math.Max(limit / 10, 1) : 0;

        // With limit 20, counts 0 to 17 are Healthy, 18 to 20 reach Dead, and 21 or more fall
        // through to Warning; a negative count at or below the limit is Dead.
        if ((count >= 0) && (count < limit - margin)) return ActivationState.Healthy;
        if (count <= limit) return ActivationState.Dead;
        return ActivationState.Warning;
    }

    public static bool IsTrialOrFailure(ILicenseDetails current)
    {
        var run_malfunction_test_cases = new[]
        {
            KeyStatus.Trial,
            KeyStatus.Failed,
            KeyStatus.Unknown,
            KeyStatus.Abort
        };
        return run_malfunction_test_cases.Contains(current.DetailStatus);
    }

    public static bool IsExpiredKey(ILicenseDetails current)
    {
        // Trial, Failed, Unknown and Abort are never treated as expired, so that check runs before
        // the switch.
        if (IsTrialOrFailure(current)) return false;
        switch (current.DetailStatus)
        {
            case KeyStatus.Expired:
                return true;
            case KeyStatus.ExpiredTrial:
                return true;
            default:
                return LicenseLimits.IsInRange(current.DetailCode9);
        }
    }

    public static bool HasAvailableLicense(LicenseRule info)
    {
        var details = info.Resource;
        int count = info.Features.Count();
        int instance_limit = LicenseStatusExtensions.GetResourcePorts(info)[0];
        if (LicenseLimits.IsNearlyFull(info.ResourceType, count, instance_limit) && details.IsFlagC)
        {
            return !details.IsDetailEnabled;
        }
        return false;
    }


    /// <summary>
    /// Runs the same test as HasAvailableLicense.
    /// </summary>
    public static bool HasActiveLicense(LicenseRule info)
    {
        var details = info.Resource;
        int count = info.Features.Count();
        int instance_limit = LicenseStatusExtensions.GetResourcePorts(info)[0];
        if (LicenseLimits.IsNearlyFull(info.ResourceType, count, instance_limit) && details.IsFlagC)
        {
            return !details.IsDetailEnabled;
        }
        return false;
    }
}
