using SkiaSharp;
using Pelberia.Client.Controls.Operations;
using Pelberia.Client.Skia.Extensions;

namespace Pelberia.Client.Controls.Timeline;

public static class SelectionDataExtensions
{
    /// <summary>
    /// Gets the rectangle area of this instance from the origin.
    /// </summary>
    /// <param name="selection">The selection.</param>
    /// <param name="scrollOffset">The scroll context of the drawing.</param>
    public static SKRect GetSelectionArea(this SelectionData selection, ScrollOffset scrollOffset)
    {
        // Standardized orders the edges, so an up or left drag still has a positive size. Adding
        // the offset turns content coordinates back into view coordinates.
        return selection.Rectangle.Standardized.OffsetBy(scrollOffset.Horizontal, scrollOffset.Vertical);
    }
}
