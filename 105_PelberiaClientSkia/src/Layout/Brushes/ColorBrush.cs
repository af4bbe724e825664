/*
 * Paints fills, strokes and text in one solid colour whose alpha is replaced by a separate opacity
 * byte. The fill paint and the stroke paint are created on first use and kept for reuse. The fill
 * paint's colour is copied again only after the colour or opacity changes, which a dirty flag
 * tracks. Stroke builds its dash effect again on every call and uses DrawLine when the path is a
 * single straight segment. Text makes a new paint on each call, scaled by the global density.
 */
using Pelberia.Client.Skia.Layout.Interfaces;
using SkiaSharp;

namespace Pelberia.Client.Skia.Layout.Brushes
{
    public class ColorBrush : IBrush
    {
        private byte _opacity = 255;
        /// <summary>
        /// Set to false by the Opacity and FillColor setters, so Fill and FillRect copy the colour
        /// into the cached fill paint only then; Stroke sets its colour on every call and does not
        /// read this flag.
        /// </summary>
        private bool _opacityApplied;
        private SKColor _fillColor;
        private SKPaint _fillPaint;
        private SKPaint _strokePaint;

        public virtual byte Opacity
        {
            get => _opacity;
            set
            {
                _opacity = value;
                _opacityApplied = false;
            }
        }

        public SKColor FillColor
        {
            // The stored colour's own alpha is discarded: a colour with alpha 128 and an Opacity
            // of 255 reports alpha 255.
            get => _fillColor.WithAlpha(Opacity);
            set
            {
                _fillColor = value;
                _opacityApplied = false;
            }
        }

        public ColorBrush(SKColor color)
        {
            FillColor = color;
        }

        public virtual void Fill(SKCanvas canvas, SKPath path)
        {
            _fillPaint ??= new SKPaint() { IsAntialias = true,Style = SKPaintStyle.Fill};

            if(!_opacityApplied)
            {
                _fillPaint.Color = FillColor;
                _opacityApplied = true;
            }

            canvas.DrawPath(path, _fillPaint);
        }

        public virtual void FillRect(SKCanvas canvas, SKRect rect)
        {
            _fillPaint ??= new SKPaint() { IsAntialias = true, Style = SKPaintStyle.Fill };

            if (!_opacityApplied)
            {
                _fillPaint.Color = FillColor;
                _opacityApplied = true;
            }

            canvas.DrawRect(rect, _fillPaint);
        }

        internal SKPathEffect StrokePathEffectForTests => _strokePaint?.PathEffect;

        public virtual void Stroke(SKCanvas canvas, SKPath path, float size, StrokeStyle style, SKStrokeCap cap, SKStrokeJoin join, bool isAntialias = true)
        {
            _strokePaint ??= new SKPaint() { IsAntialias = isAntialias, Style = SKPaintStyle.Stroke};
            _strokePaint.IsAntialias = isAntialias;
            _strokePaint.StrokeWidth = size;
            _strokePaint.Color = FillColor;
            _strokePaint.StrokeCap = cap;
            _strokePaint.StrokeJoin = join;
            // The old effect is disposed only after the new one is assigned, so the paint never
            // holds a disposed effect.
            var previousEffect = _strokePaint.PathEffect;

            if (style == StrokeStyle.Dotted)
            {
                // Dashes of zero length with gaps of twice the width: for size 3 the marks are 6
                // units apart, and they become visible as dots only with a round or square cap.
                _strokePaint.PathEffect = SKPathEffect.CreateDash(
                    new float[] { 0, size * 2, 0, size * 2 },
                    0
                );
            }
            else if (style == StrokeStyle.Dashed)
            {
                // Dashes six widths long with gaps two widths long: size 2 gives 12-unit dashes
                // and 4-unit gaps.
                _strokePaint.PathEffect = SKPathEffect.CreateDash(
                    new float[] { size * 6, size * 2 },
                    0
                );
            }
            else
            {
                _strokePaint.PathEffect = null;
            }
            previousEffect?.Dispose();

            // Only paths made of line segments alone are tested, and TryGetSingleLine must still
            // find exactly one segment before the DrawLine path is taken.
            if (path.SegmentMasks == SKPathSegmentMask.Line &&
                TryGetSingleLine(path, out var p1, out var p2))
            {
                canvas.DrawLine(p1, p2, _strokePaint);
                return;
            }

            canvas.DrawPath(path, _strokePaint);
        }

        /// <summary>
        /// Walks the path's verbs and succeeds only with exactly one Line verb, with Move and Close
        /// allowed around it; a curve or a second line fails at once. The point buffer has room for
        /// four points, the most a single verb returns.
        /// </summary>
        private static bool TryGetSingleLine(SKPath path, out SKPoint start, out SKPoint end)
        {
            start = default;
            end = default;

            var lineCount = 0;
            using var it = path.CreateIterator(false);
            var points = new SKPoint[4];

            for (var verb = it.Next(points); verb != SKPathVerb.Done; verb = it.Next(points))
            {
                if (verb == SKPathVerb.Line)
                {
                    lineCount++;
                    if (lineCount > 1)
                        return false;

                    start = points[0];
                    end = points[1];
                    continue;
                }

                if (verb != SKPathVerb.Move && verb != SKPathVerb.Close)
                    return false;
            }

            return lineCount == 1;
        }

        public virtual void Text(SKCanvas canvas, string text, SKRect frame, SKTypeface typeface, float size, TextDecoration decorations)
        {
            // TextSize is multiplied by Density.Global, so size is given in unscaled units; Bold
            // is drawn with FakeBoldText, not a bold typeface.
            using var paint = new SKPaint
            {
                IsAntialias = true,
                Color = FillColor,
                Style = SKPaintStyle.Fill,
                TextAlign = SKTextAlign.Left,
                Typeface = typeface,
                FakeBoldText = decorations.HasFlag(TextDecoration.Bold),
                TextSize = size * Density.Global,
            };

            if (decorations.HasFlag(TextDecoration.Italic))
            {
                paint.TextSkewX = 0.5f;
            }

            // frame.Bottom is used as the baseline, so descenders extend below the frame.
            canvas.DrawText(text, frame.Left, frame.Bottom, paint);
        }
    }
}
