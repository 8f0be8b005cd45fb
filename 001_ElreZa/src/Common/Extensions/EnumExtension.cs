/*
 * Reports whether a key status counts as usable: only Active and Trial return true.
 */
using JaldeVik;

public static class KeyStatusExtensions3
{
    public static bool IsActiveOrTrial(this KeyStatus source)
    {
        return source == KeyStatus.Active || source == KeyStatus.Trial;
    }
}
