/*
 * ProductRules answers each setting with a two-level lookup: the product-specific JsonWrapper
 * first, then the shared public one, then the caller's default. In every getter, the public lookup
 * is evaluated as the default argument of the product lookup. Null-conditional operators let
 * either wrapper be null. Time spans are looked up as whole seconds and converted back with
 * TimeSpan.FromSeconds.
 */
using System;

public class ProductRules : IProductRules
{
    #region Private members

    private JsonWrapper _ProductRules;
    private JsonWrapper _PublicProductRules;

    #endregion

    #region Constructors

    /// <summary>
    /// Either argument may be null. ProductRulesProvider passes (null, null) for its initial
    /// fallback, and an empty object plus the #ALL# settings after loading.
    /// </summary>
    public ProductRules(JsonWrapper productRules, JsonWrapper publicProductRules)
    {
        this._ProductRules = productRules;
        this._PublicProductRules = publicProductRules;
    }

    #endregion

    #region Public methods

    public TimeSpan ScaleSpanA(TimeSpan defaultValue)
    {
        // The cast truncates, so 90.7 seconds becomes 90. A span longer than int.MaxValue seconds
        // gives an unspecified result in unchecked code.
        int secondsDefaultValue = (int)defaultValue.TotalSeconds;
        // If _ProductRules is null, the whole call short-circuits, including the inner public
        // lookup, and the default is returned. The bounds passed are 0 and 5,184,000 seconds,
        // which is 60 days.
        return TimeSpan.FromSeconds(
            this._ProductRules?.GetClampedInt(ResourceStrings.GetString(10033), 0, 86400 * 60,
                this._PublicProductRules?.GetClampedInt(ResourceStrings.GetString(10033), 0, 86400 * 60, secondsDefaultValue) ?? secondsDefaultValue
            ) ?? secondsDefaultValue);
    }

    public TimeSpan ScaleSpanB(TimeSpan defaultValue)
    {
        int secondsDefaultValue = (int)defaultValue.TotalSeconds;
        // Here the bounds are 60 and 1,296,000 seconds, from one minute to 15 days.
        return TimeSpan.FromSeconds(
            this._ProductRules?.GetClampedInt(ResourceStrings.GetString(10237), 60, 86400 * 15,
                this._PublicProductRules?.GetClampedInt(ResourceStrings.GetString(10237), 60, 86400 * 15, secondsDefaultValue) ?? secondsDefaultValue
            ) ?? secondsDefaultValue);
    }

    public TimeSpan ScaleSpanC(TimeSpan defaultValue)
    {
        int secondsDefaultValue = (int)defaultValue.TotalSeconds;
        return TimeSpan.FromSeconds(
            this._ProductRules?.GetClampedInt(ResourceStrings.GetString(10176), 0, 86400 * 60,
                this._PublicProductRules?.GetClampedInt(ResourceStrings.GetString(10176), 0, 86400 * 60, secondsDefaultValue) ?? secondsDefaultValue
            ) ?? secondsDefaultValue);
    }

    public TimeSpan ScaleSpanD(TimeSpan defaultValue)
    {
        int secondsDefaultValue = (int)defaultValue.TotalSeconds;
        return TimeSpan.FromSeconds(
            this._ProductRules?.GetClampedInt(ResourceStrings.GetString(20697), 60, 86400 * 15,
                this._PublicProductRules?.GetClampedInt(ResourceStrings.GetString(20697), 60, 86400 * 15, secondsDefaultValue) ?? secondsDefaultValue
            ) ?? secondsDefaultValue);
    }

    public int ScaleIntA(int defaultValue)
    {
        // The bounds 1 and 100000 go to both the product and the public lookup.
        return this._ProductRules?.GetClampedInt(ResourceStrings.GetString(24438), 1, 100000,
            this._PublicProductRules?.GetClampedInt(ResourceStrings.GetString(24438), 1, 100000, defaultValue) ?? defaultValue
        ) ?? defaultValue;
    }

    public bool ScaleFlag(bool defaultValue)
    {
        return this._ProductRules?.GetBool(ResourceStrings.GetString(24374),
            this._PublicProductRules?.GetBool(ResourceStrings.GetString(24374), defaultValue) ?? defaultValue
        ) ?? defaultValue;
    }

    public TimeSpan ScaleSpanE(TimeSpan defaultValue)
    {
        int secondsDefaultValue = (int)defaultValue.TotalSeconds;
        // The bounds here are 300 and 86400 seconds, from five minutes to one day.
        return TimeSpan.FromSeconds(
            this._ProductRules?.GetClampedInt(ResourceStrings.GetString(24502), 300, 86400,
                this._PublicProductRules?.GetClampedInt(ResourceStrings.GetString(24502), 300, 86400, secondsDefaultValue) ?? secondsDefaultValue
            ) ?? secondsDefaultValue);
    }

    public bool ScaleFlagB(bool defaultValue)
    {
        return this._ProductRules?.GetBool(ResourceStrings.GetString(24478),
            this._PublicProductRules?.GetBool(ResourceStrings.GetString(24478), defaultValue) ?? defaultValue
        ) ?? defaultValue;
    }

    public int ScaleIntB(int defaultValue)
    {
        // Unlike ScaleIntA, this uses GetInt and passes no bounds.
        return this._ProductRules?.GetInt(ResourceStrings.GetString(24175),
            this._PublicProductRules?.GetInt(ResourceStrings.GetString(24175), defaultValue) ?? defaultValue
        ) ?? defaultValue;
    }

    #endregion
}
