/*
 * Color helpers that return new SKColor values. GetColorGradient blends each channel linearly by
 * phase, where 0 gives the first color and 1 the second; WithAlphaMul scales only the alpha
 * channel.
 */
using SkiaSharp;

namespace Pelberia.Client.Skia.Extensions
{
    public static class SKColorExtensions
    {
        public static SKColor GetColorGradient(this SKColor color1, SKColor color2, double phase)
        {
            // For example, red 100 to 200 at phase 0.25 gives 125; the byte cast truncates any
            // fraction.
            var r = (byte)(color1.Red + (color2.Red - color1.Red) * phase);
            var g = (byte)(color1.Green + (color2.Green - color1.Green) * phase);
            var b = (byte)(color1.Blue + (color2.Blue - color1.Blue) * phase);
            var a = (byte)(color1.Alpha + (color2.Alpha - color1.Alpha) * phase);

            return new SKColor(r,g,b,a);
        }

        public static SKColor WithAlphaMul(this SKColor color, double multiplicator)
        {
            return new SKColor(color.Red, color.Green, color.Blue, (byte)(color.Alpha * multiplicator));
        }
    }
}
