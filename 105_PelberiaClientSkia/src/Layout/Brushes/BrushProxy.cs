/*
 * Forwards every IBrush call to a brush fetched from a delegate at call time, so the brush behind
 * it can change between draws without replacing the proxy. FillColor, Text, Fill and FillRect use
 * the fill source, and Stroke uses the optional stroke source.
 */
using Pelberia.Client.Skia.Layout.Interfaces;
using SkiaSharp;
using System;

namespace Pelberia.Client.Skia.Layout.Brushes

{
    public class BrushProxy : IBrush
    {
        private readonly Func<IBrush> _fillBrushSource;
        private readonly Func<IBrush> _strokeBrushSource;

        public BrushProxy(Func<IBrush> fillBrushSource, Func<IBrush> strokeBrushSource = null)
        {
            _fillBrushSource = fillBrushSource;
            _strokeBrushSource = strokeBrushSource;
        }

        public SKColor FillColor => _fillBrushSource().FillColor;

        public void Text(SKCanvas canvas, string text, SKRect frame, SKTypeface typeface, float size, TextDecoration decorations)
        {
            _fillBrushSource().Text(canvas, text, frame, typeface, size, decorations);
        }

        public void Fill(SKCanvas canvas, SKPath path)
        {
            _fillBrushSource().Fill(canvas, path);
        }

        public void FillRect(SKCanvas canvas, SKRect rect)
        {
            _fillBrushSource().FillRect(canvas, rect);
        }

        public void Stroke(SKCanvas canvas, SKPath path, float size, StrokeStyle style, SKStrokeCap cap, SKStrokeJoin join, bool isAntialias = true)
        {
            // With no stroke source, or when it returns null, Stroke draws nothing and does not
            // throw; the fill calls have no such guard and need a non-null fill source.
            _strokeBrushSource?.Invoke()?.Stroke(canvas, path, size, style, cap, join, isAntialias);
        }
    }
}
