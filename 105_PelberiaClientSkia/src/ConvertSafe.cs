namespace Pelberia.Client.Skia;

public static class ConvertSafe
{
    // For a common interpolation formula like `value * target / source`
    // it is safe to convert int to uint to prevent negative values
    // but double side probably indicate an error in interpolator.

    public static uint ToUInt32(int value)
    {
        // Negative input is clamped to 0. For example, -5 gives 0.
        if (value < 0)
        {
            return 0;
        }

        return Convert.ToUInt32(value);
    }

    public static uint ToUInt32(double value)
    {
        // Clamped first because Convert throws beyond the uint range. NaN passes both checks and
        // makes Convert throw OverflowException.
        if (value > uint.MaxValue)
        {
            return uint.MaxValue;
        }

        if (value < 0)
        {
            return 0;
        }

        // Convert rounds to the nearest value with ties to even, so 2.5 gives 2.
        return Convert.ToUInt32(value);
    }

    /// <summary>
    /// Tells whether the milliseconds, once rounded, fit in TimeSpan ticks. The limit is
    /// long.MaxValue / 10000, which is 922,337,203,685,477 ms.
    /// </summary>
    public static bool IsDoubleMillisecondInRange(double millisecond)
    {
        // Rounding-away-from zero.
        var ms = millisecond + (millisecond >= 0 ? 0.5 : -0.5);

        if (ms > long.MaxValue / TimeSpan.TicksPerMillisecond)
        {
            return false;
        }

        if (ms < long.MinValue / TimeSpan.TicksPerMillisecond)
        {
            return false;
        }

        return true;
    }
}
