/*
 * Converts colors between the legacy graphic layer types and SkiaSharp SKColor by copying the red,
 * green, blue and alpha channels one to one.
 */
using SkiaSharp;
using Pelberia.Client.Controls.TextOverlay.Legacy.GraphicLayer;

namespace Pelberia.Client.Controls.TextOverlay.Serialization.Persistence;

public static class SKColorExt
{
    public static SKColor ToSKColor(this ElementColor clr)
    {
        // A null legacy color maps to SKColor.Empty rather than throwing.
        if (clr is null)
        {
            return SKColor.Empty;
        }

        return new SKColor(clr.Color.R, clr.Color.G, clr.Color.B, clr.Color.A);
    }

    public static SKColor ToSKColor(this Color clr)
    {
        return new SKColor(clr.R, clr.G, clr.B, clr.A);
    }

    public static ElementColor ToElementColor(this SKColor clr)
    {
        // Only the channels carry over; the other two arguments are fixed as an empty string and
        // false.
        return new ElementColor(
                                string.Empty,
                                new Color
                                {
                                    R = clr.Red,
                                    G = clr.Green,
                                    B = clr.Blue,
                                    A = clr.Alpha
                                },
                                false
                               );
    }
}
