/*
 * Attribute carrying one boolean flag, fixed at construction because its setter is private.
 */
using System;

public class FeatureFlagAttribute : Attribute
{
    #region Конструкторы

    public FeatureFlagAttribute(bool enabled)
    {
        Enabled = enabled;
    }
    #endregion


    #region Свойства

    public bool Enabled { get; private set; }

    #endregion
}
