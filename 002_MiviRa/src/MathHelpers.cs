/*
 * Picks the smaller or larger TimeSpan, and rounds a raw step size to 1, 2, 5 or 10 times a power
 * of ten.
 */
using System;

public static class MathHelpers
{
    public static TimeSpan Min(TimeSpan a, TimeSpan b) => a <= b ? a : b;
    public static TimeSpan Max(TimeSpan a, TimeSpan b) => a >= b ? a : b;

    public static int NiceStep(double tick)
    {
        if (tick < 1d)
        {
            return 1;
        }

        // For tick 37, magnitude is 10, fraction is 3.7 and nice is 5, so the result is 50. Tick
        // 150 gives fraction 1.5, which yields 200.
        double magnitude = Math.Pow(10.0, Math.Floor(Math.Log10(tick)));
        double fraction = tick / magnitude;
        double nice;
        if (fraction < 1.5)
        {
            nice = 1d;
        }
        else if (fraction < 3.0)
        {
            nice = 2d;
        }
        else if (fraction < 7.0)
        {
            nice = 5d;
        }
        else
        {
            nice = 10d;
        }

        return (int)(nice * magnitude);
    }
}
