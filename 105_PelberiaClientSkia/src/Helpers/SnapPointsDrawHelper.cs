using SkiaSharp;

namespace Pelberia.Client.Skia.Helpers;

/// <summary>
/// Contains helper functions to draw snapping guides.
/// </summary>
public static class SnapPointsDrawHelper
{
    /// <summary>
    /// The semi-transparent blue <see cref="SKPaint"/> used for guide lines.
    /// </summary>
    private static readonly SKPaint GuidePaint = new()
        { Color = new SKColor(0x00, 0xB4, 0xFF, 0xA0), StrokeWidth = 1, IsStroke = true, IsAntialias = true };

    /// <summary>
    /// Draws the supplied snap guides.
    /// </summary>
    /// <param name="canvas">Canvas.</param>
    /// <param name="snappedVerticalRuler">Whether to draw a vertical snapping guide with the supplied coordinates.</param>
    /// <param name="snappedHorizontalRuler">Whether to draw a horizontal snapping guide with the supplied coordinates.</param>
    public static void DrawSnapGuides(this SKCanvas canvas, float? snappedVerticalRuler, float? snappedHorizontalRuler)
    {
        //do nothing if no snapping guides are requested
        if (!snappedVerticalRuler.HasValue && !snappedHorizontalRuler.HasValue)
        {
            return;
        }

        if (snappedVerticalRuler is {} x)
        {
            // The line runs from y 0 to the clip height, not from the clip top, so with a
            // translated or clipped canvas it may not cover the visible area; the height is read
            // on every call, so it follows the current clip.
            canvas.DrawLine(x, 0, x, canvas.LocalClipBounds.Height, GuidePaint);
        }

        // Both guides may be drawn in one call when an element snaps on both axes.
        if (snappedHorizontalRuler is {} y)
        {
            canvas.DrawLine(0, y, canvas.LocalClipBounds.Width, y, GuidePaint);
        }
    }
}
