namespace System;

/// <summary>
/// Provides additional math utilities for C#.
/// </summary>
public static class MathExtensions
{
    /// <summary>
    /// Subtracts <paramref name="subtrahend"/> from <paramref name="minuend"/>. If <paramref name="subtrahend"/> is greater than <paramref name="minuend"/>, returns 0.
    /// </summary>
    /// <param name="minuend">The value from which the subtrahend is subtracted</param>
    /// <param name="subtrahend">The value subtracted from the minuend</param>
    public static ulong SubtractBounded(this ulong minuend, ulong subtrahend) =>
        subtrahend <= minuend
            ? minuend - subtrahend
            : 0;
}
