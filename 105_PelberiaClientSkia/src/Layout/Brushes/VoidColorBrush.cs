/*
 * Brush that draws nothing: every drawing method is an empty override, and the Opacity getter
 * always returns 0, so FillColor always reports a fully transparent colour.
 */
using SkiaSharp;

namespace Pelberia.Client.Skia.Layout.Brushes
{
    public class VoidColorBrush : ColorBrush
    {
        public VoidColorBrush() : base(SKColors.Transparent)
        {

        }

        public override byte Opacity => 0;

        public override void Fill(SKCanvas canvas, SKPath path)
        {

        }

        public override void FillRect(SKCanvas canvas, SKRect rect)
        {

        }

        public override void Stroke(SKCanvas canvas, SKPath path, float size, StrokeStyle style, SKStrokeCap cap, SKStrokeJoin join, bool isAntialias = true)
        {

        }

        public override void Text(SKCanvas canvas, string text, SKRect frame, SKTypeface typeface, float size, TextDecoration decorations)
        {

        }
    }
}
