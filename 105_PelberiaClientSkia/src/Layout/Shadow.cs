/*
 * Describes a drop shadow by its offset, its per-axis blur and its color, and turns it into a
 * SkiaSharp image filter.
 */
using SkiaSharp;

namespace Pelberia.Client.Skia.Layout
{
    public class Shadow
    {
        public Shadow(SKPoint offset, SKPoint blur, SKColor color)
        {
            Offset = offset;
            Blur = blur;
            Color = color;
        }

        public SKPoint Offset { get; }
        public SKPoint Blur { get; }
        public SKColor Color { get; }

        /// <summary>
        /// Each call returns a new filter, which the caller must dispose.
        /// </summary>
        public SKImageFilter CreateShadowFilter() => SKImageFilter.CreateDropShadow(Offset.X, Offset.Y, Blur.X, Blur.Y, Color);
    }
}
