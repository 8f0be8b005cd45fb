/*
 * Treats every key status except Recovery and Active as not active.
 */
using JaldeVik;

public static class KeyStatusExtensions2
{
    public static bool IsNotActive(this KeyStatus status)
    {
        return status switch
        {
            KeyStatus.Recovery => false,
            KeyStatus.Active => false,
            _ => true
        };
    }
}
