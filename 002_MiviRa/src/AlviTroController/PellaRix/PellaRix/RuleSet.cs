/*
 * Answers per-product rule queries by reading a named setting from the matched template first,
 * then from the shared defaults, and finally falling back to the caller's current value. Time
 * spans are stored as whole seconds, and bounded integer reads pass minimum and maximum limits on
 * to ConfigNode.
 */
using System;

public class RuleSet : IProductRules
{
    // Settings of the matching template, and the shared defaults used as fallback.
    ConfigNode? _Settings;
    ConfigNode? _DefaultSettings;

    /// <summary>
    /// Either node may be null. A null settings node makes every getter return currentValue
    /// unchanged and skip the defaults, because the outer ?. short-circuits first.
    /// </summary>
    public RuleSet(ConfigNode? settings, ConfigNode? defaultSettings)
    {
        _Settings = settings;
        _DefaultSettings = defaultSettings;
    }

    public TimeSpan GetRuleSpanA(TimeSpan currentValue)
    {
        return GetTimeSpan(StringTable.egc(41367), currentValue, 0, 5184000);
    }

    public TimeSpan GetRuleSpanB(TimeSpan currentValue)
    {
        return GetTimeSpan(StringTable.egc(41394), currentValue, 60, 1296000);
    }

    public TimeSpan GetRuleSpanC(TimeSpan currentValue)
    {
        return GetTimeSpan(StringTable.egc(41326), currentValue, 0, 5184000);
    }

    public TimeSpan GetRuleSpanD(TimeSpan currentValue)
    {
        return GetTimeSpan(StringTable.egc(41254), currentValue, 60, 1296000);
    }

    public int GetRuleLimit(int currentValue)
    {
        var key = StringTable.egc(41163);
        // The 1 to 100000 bounds go to both lookups, and the default lookup's result becomes the
        // fallback for the template lookup.
        return _Settings?.GetInt32(key, 1, 100000, _DefaultSettings?.GetInt32(key, 1, 100000, currentValue) ?? currentValue) ?? currentValue;
    }

    public bool GetRuleFlag(bool currentValue)
    {
        var key = StringTable.egc(41200);
        return _Settings?.GetBoolean(key, _DefaultSettings?.GetBoolean(key, currentValue) ?? currentValue) ?? currentValue;
    }

    public TimeSpan GetRuleSpanE(TimeSpan currentValue)
    {
        return GetTimeSpan(StringTable.egc(41126), currentValue, 300, 86400);
    }

    public bool GetRuleFlagB(bool currentValue)
    {
        var key = StringTable.egc(41036);
        return _Settings?.GetBoolean(key, _DefaultSettings?.GetBoolean(key, currentValue) ?? currentValue) ?? currentValue;
    }

    public int GetRuleIndex(int currentValue)
    {
        var key = StringTable.egc(41081);
        // Unlike the other integer reads, this one passes no range.
        return _Settings?.GetInt32(key, _DefaultSettings?.GetInt32(key, currentValue) ?? currentValue) ?? currentValue;
    }

    TimeSpan GetTimeSpan(string key, TimeSpan currentValue, int minInSeconds, int maxInSeconds)
    {
        // The cast truncates fractional seconds, so 90.7 s becomes 90. With _Settings null,
        // GetRuleSpanB then returns exactly 90 s, without its 60 to 1296000 bounds.
        var currentValueInSeconds = (int)currentValue.TotalSeconds;
        var seconds = _Settings?.GetInt32(key, minInSeconds, maxInSeconds, _DefaultSettings?.GetInt32(key, minInSeconds, maxInSeconds, currentValueInSeconds) ?? currentValueInSeconds) ?? currentValueInSeconds;
        return TimeSpan.FromSeconds(seconds);
    }
}
