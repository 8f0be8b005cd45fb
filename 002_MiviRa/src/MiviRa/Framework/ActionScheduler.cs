using System;
using System.Threading.Tasks;

/// <summary>
/// Runs an action once after a delay, on a pool thread.
/// </summary>
public static class ActionScheduler
{
    public static Task RunDelayed(TimeSpan delay, Action action)
    {
        return Task.Delay(delay).ContinueWith(_ => action());
    }
}
