/*
 * Reports a key status as usable only when it is Active or Trial.
 */
using JaldeVik;

public static class KeyStatusExtensions2
{
    public static bool IsUsable(this KeyStatus keystatus)
    {
        return keystatus == KeyStatus.Active || keystatus == KeyStatus.Trial;
    }
}
