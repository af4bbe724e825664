/*
 * Measures text, optionally truncated, and resizes the shape within a canvas limit.
 */
using SkiaSharp;

namespace Pelberia.Client.Skia.Shapes.Interfaces
{
    public interface IAutoSizingTextShape
    {
        SKSize MeasureText(string text, SKSize availableSize, bool canTruncate);

        void AutoSize(SKSize canvasMaxPoint);
    }
}
