using SkiaSharp;
using System;

namespace Pelberia.Client.Skia.Utilities
{
    /// <summary>
    /// Extensions for SKCanvas to avoid std if statements in the business logic code.
    /// </summary>
    public static class SKCanvasTweenExtensions
    {
        /// <summary>
        /// Opacity within 0.001 of 0 or 1 is treated as exactly 0 or 1 and takes a fast path.
        /// </summary>
        const float OpacityTolerance = 0.001f;

        /// <summary>
        /// Executes user-defined canvas drawing actions
        /// in a scope with support of opacity. Actions
        /// that are nested can also change the alpha
        /// channel of their rendering operations.
        /// </summary>
        /// <param name="canvas"></param>
        /// <param name="bounds"></param>
        /// <param name="opacity"></param>
        /// <param name="draw"></param>
        public static void DrawWithOpacity(
            this SKCanvas canvas,
            SKRect bounds,
            float opacity,
            Action<SKCanvas> draw)
        {
            // manual fast path
            if (opacity.NearEqualTo(0f, OpacityTolerance))
                return; // fully transparent - don't draw

            // At full opacity no offscreen layer is made and the drawing goes straight to the
            // canvas.
            if (opacity.NearEqualTo(1f, OpacityTolerance))
            {
                draw(canvas); // fully opaque - draw directly
                return;
            }

            // The outer save and the inner layer each get their own Restore, and they unwind in
            // reverse order.
            using (canvas.SaveScope())
            {
                // The cast truncates, so an opacity of 0.5 gives an alpha of 127, not 128.
                var alpha = (byte)(opacity * 255);

                using var layerPaint = new SKPaint
                {
                    // color is ignored; only alpha matters
                    Color = SKColors.White.WithAlpha(alpha)
                };

                // On restore the whole layer is blended with this alpha, so everything drawn
                // inside fades together. Nested draws can still apply their own alpha on top.
                using (canvas.SaveLayerScope(bounds, layerPaint))
                {
                    draw(canvas);
                }
            }
        }
    }
}
