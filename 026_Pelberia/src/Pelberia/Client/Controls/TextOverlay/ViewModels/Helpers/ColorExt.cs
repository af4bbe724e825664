/*
 * Copies a color channel by channel between the overlay's Color type and SKColor, in both
 * directions. Each side's default value maps to the other side's default instead of being copied
 * channel by channel.
 */
using SkiaSharp;

using Pelberia.Client.Controls.TextOverlay.Legacy.GraphicLayer;

namespace Pelberia.Client.Controls.TextOverlay.ViewModels.Helpers
{
    public static class ColorExt
    {
        public static SKColor ToSKColor(this Color clr)
        {
            // A default Color short-circuits to default(SKColor) without reading any channel.
            if (clr.Equals(default(Color)))
            {
                return default(SKColor);
            }

            // The constructor takes red, green and blue first and alpha last, while the Color
            // initializer below assigns alpha first.
            return new SKColor( clr.R, clr.G, clr.B, clr.A);
        }

        public static Color ToColor(this SKColor clr)
        {
            if (clr.Equals(default(SKColor)))
            {
                return default(Color);
            }

            return new Color
            {
                A = clr.Alpha,
                R = clr.Red,
                G = clr.Green,
                B = clr.Blue
            };
        }
    }
}
