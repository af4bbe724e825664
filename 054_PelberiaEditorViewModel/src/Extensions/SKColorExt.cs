/*
 * Converts between System.Drawing and SkiaSharp colors, keeping all four channels unchanged; only
 * the argument order differs.
 */
using System.Drawing;
using SkiaSharp;

namespace Pelberia.Editor.ViewModel.Extensions
{
    public static class SKColorExt
    {
        public static SKColor ToSKColor(this Color clr)
        {
            return new SKColor(clr.R,clr.G,clr.B,clr.A);
        }

        public static Color ToColor(this SKColor clr)
        {
            return Color.FromArgb(clr.Alpha, clr.Red, clr.Green, clr.Blue);
        }
    }
}
