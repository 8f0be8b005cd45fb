/*
 * Lets each key through once per calendar day, where the day comes from expiry.ExpiryDate rather
 * than the system clock. The dictionary maps each key to the last day recorded for it, and the int
 * overloads share entries with the key's string form.
 */
using System;
using System.Collections.Generic;

public class DailyCheckTracker : ILicenseFlagStore
{
    private ILicenseExpiry expiry;

    private Dictionary<string, DateTime> rateLimiter = new Dictionary<string, DateTime>();

    public DailyCheckTracker(ILicenseExpiry expiry)
    {
        this.expiry = expiry;
    }

    public bool SetFlag(string s, bool reset = true)
    {
        DateTime today = expiry.ExpiryDate.Date;
        // A stored day equal to or later than today blocks the key. On day D the first call
        // returns true and stores D, and later calls return false until ExpiryDate reaches D+1.
        // ClearFlag likewise stores today.
        if (rateLimiter.TryGetValue(s, out var dateTime) && dateTime.Date >= today)
        {
            return false;
        }

        SetRateLimiter(s, today);
        return true;
    }

    public bool SetFlag(int licenseResourceType, bool reset = true)
    {
        return SetFlag(licenseResourceType.ToString(), reset);
    }

    public void ClearFlag(string s)
    {
        DateTime currentDateTime = expiry.ExpiryDate;
        SetRateLimiter(s, currentDateTime.Date);
    }

    public void ClearFlag(int i0)
    {
        ClearFlag(i0.ToString());
    }

    private void SetRateLimiter(string name, DateTime dateTime)
    {
        rateLimiter[name] = dateTime;
    }
}
