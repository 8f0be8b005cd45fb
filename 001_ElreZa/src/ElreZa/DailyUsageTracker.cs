/// <summary>
/// Remembers, for each key, the last calendar date taken from the injected clock, so a caller can
/// act once per day per key.
/// </summary>
public class DailyUsageTracker : ILicenseChecker
{
    private readonly IExpirable clock;
    private readonly Dictionary<string, DateTime> lastSeen = new Dictionary<string, DateTime>();

    public DailyUsageTracker(IExpirable clock)
    {
        this.clock = clock;
    }

    /// <summary>
    /// Returns true on a key's first call in each clock day and records today for it; later calls
    /// on the same day return false.
    /// </summary>
    public bool IsNewDay(string key, bool mark = true)
    {
        bool result = false;
        DateTime today = clock.CurrentTime.Date;

        if (!lastSeen.TryGetValue(key, out DateTime last) || last.Date < today)
        {
            SetDate(key, today);
            result = true;
        }

        return result;
    }

    /// <summary>
    /// Int keys go through ToString, so 5 and "5" share one entry.
    /// </summary>
    public bool IsNewDay(int key, bool mark = true)
    {
        return IsNewDay(key.ToString(), mark);
    }

    public void MarkToday(string key)
    {
        SetDate(key, clock.CurrentTime.Date);
    }

    public void MarkToday(int key)
    {
        MarkToday(key.ToString());
    }

    private void SetDate(string key, DateTime date)
    {
        lastSeen[key] = date;
    }
}
