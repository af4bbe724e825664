/*
 * Colour helpers for a SkiaSharp UI. A weighted brightness measure drives two things:
 * MakeContrastedTo, which shifts a colour darker or lighter through ChangeBrightness when it sits
 * too close to another colour, and ChooseBestContrastColor, which picks whichever of two options
 * differs more in brightness. The remaining methods convert between SKColor and
 * System.Drawing.Color, so Lighten and Darken can delegate to System.ColorExtensions.
 */
using System;
using System.Drawing;
using SkiaSharp;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Layout.Interfaces;

namespace Pelberia.Client.Skia.Utilities;

public static class ColorExtensions
{
    private const int BrightColorThreshold = 130;
    /// <summary>
    /// Returns the colour unchanged unless its brightness is within brightnessDeltaThreshold of
    /// otherColor's brightness; the closer the two are, the stronger the shift, up to 40 percent.
    /// Example: gray 128 against gray 140 gives a diff of 12, so it darkens by (1 - 12/255) * 0.4 ≈
    /// 0.38 and becomes about 79.
    /// </summary>
    public static SKColor MakeContrastedTo(this SKColor color, SKColor otherColor, float brightnessDeltaThreshold = 40)
    {
        var nativeColorBrightness = GetBrightness(color);
        var otherColorBrightness = GetBrightness(otherColor);

        // Near-black and near-white colours (below 40 or above 210) take their direction only from
        // whether the other colour is brighter than 130. Any other colour moves away from the
        // other colour's brightness.
        var shouldMakeContrastDarker = nativeColorBrightness < 40 || nativeColorBrightness > 210
            ? otherColorBrightness > BrightColorThreshold
            : otherColorBrightness > nativeColorBrightness;

        var diff = Math.Abs(nativeColorBrightness - otherColorBrightness);
        var diffSize = diff / 255f;

        if (diff < brightnessDeltaThreshold)
        {
            var direction = shouldMakeContrastDarker ? -1 : 1;
            color = ChangeBrightness(color, direction*(1 - diffSize) * 0.4f);
        }

        return color;
    }

    public static int GetBrightness(this SKColor color)
    {
        // The weights sum to 1, so a gray's brightness equals its channel value and every result
        // stays in 0..255.
        return (int)Math.Sqrt(color.Red * color.Red * .241 + color.Green * color.Green * .691 + color.Blue * color.Blue * .068);
    }

    /// <summary>
    /// Changes the brightness. Anything below zero is dimming the color, anything above zero is brightening the color.
    /// </summary>
    public static SKColor ChangeBrightness(this SKColor color, float correctionFactor)
    {
        var red = (float)color.Red;
        var green = (float)color.Green;
        var blue = (float)color.Blue;

        // A negative factor scales each channel toward 0, so −0.25 keeps 75 percent. A positive
        // factor moves each channel that fraction of the way to 255, so 100 with 0.5 becomes 177
        // once the byte cast truncates. Alpha is kept.
        if (correctionFactor < 0)
        {
            correctionFactor = 1 + correctionFactor;
            red *= correctionFactor;
            green *= correctionFactor;
            blue *= correctionFactor;
        }
        else
        {
            red = (255 - red) * correctionFactor + red;
            green = (255 - green) * correctionFactor + green;
            blue = (255 - blue) * correctionFactor + blue;
        }

        return new SKColor((byte)red, (byte)green, (byte)blue, color.Alpha);
    }

    public static SKColor ChooseBestContrastColor(this SKColor color, SKColor colorOption1, SKColor colorOption2)
    {
        var nativeColorBrightness = GetBrightness(color);
        var colorOption1Brightness = GetBrightness(colorOption1);
        var colorOption2Brightness = GetBrightness(colorOption2);

        var diff1 = Math.Abs(colorOption1Brightness - nativeColorBrightness);
        var diff2 = Math.Abs(colorOption2Brightness - nativeColorBrightness);

        // When both differences are equal, colorOption1 is returned.
        return diff1 < diff2 ? colorOption2 : colorOption1;
    }

    public static IBrush ChooseBestContrastColor(this IBrush brush, IBrush colorOption1, IBrush colorOption2)
    {
        // The SKColor result is matched back to a brush by fill colour, so when both options share
        // a fill colour the first brush is returned.
        return brush.FillColor.ChooseBestContrastColor(colorOption1.FillColor, colorOption2.FillColor) == colorOption1.FillColor
            ? colorOption1
            : colorOption2;
    }

    public static SKColor Lighten(this SKColor color, byte offset = 40)
    {
        // Round-trips through System.Drawing.Color so the System.ColorExtensions helper can be
        // reused; alpha is carried through both conversions.
        return System.ColorExtensions.Lighten(color.ToColor(), offset).ToSKColor();
    }

    public static SKColor Darken(this SKColor color, byte offset = 40)
    {
        return System.ColorExtensions.Darken(color.ToColor(), offset).ToSKColor();
    }

    public static Color ToColor(this SKColor color)
    {
        return Color.FromArgb(color.Alpha, color.Red, color.Green, color.Blue);
    }

    public static SKColor ToSKColor(this Color clr)
    {
        return new SKColor(clr.R, clr.G, clr.B, clr.A);
    }
}
