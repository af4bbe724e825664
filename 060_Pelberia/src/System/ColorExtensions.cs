/*
 * Shifts a color's red, green and blue channels by the same offset while keeping alpha, clamping
 * each channel to the 0 to 255 range.
 */
using System.Drawing;

namespace System;

public static class ColorExtensions
{
    public static Color Lighten(this Color color, byte offset = 40) =>
        Color.FromArgb(
            color.A,
            Lighten(color.R, offset),
            Lighten(color.G, offset),
            Lighten(color.B, offset));

    public static Color Darken(this Color color, byte offset = 40) =>
        Color.FromArgb(
            color.A,
            Darken(color.R, offset),
            Darken(color.G, offset),
            Darken(color.B, offset));

    /// <summary>
    /// The subtraction is done in int, so 20 - 40 gives -20, which Math.Max lifts to 0 before the
    /// cast back to byte.
    /// </summary>
    private static byte Darken(byte colorPart, byte offset) =>
        (byte)Math.Max(0, colorPart - offset);

    private static byte Lighten(byte colorPart, byte offset) =>
        (byte)Math.Min(byte.MaxValue, colorPart + offset);
}
