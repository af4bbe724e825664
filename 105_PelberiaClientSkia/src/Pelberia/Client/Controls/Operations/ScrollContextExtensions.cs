/*
 * Captures a scroll context's current horizontal and vertical offsets as an immutable ScrollOffset
 * value.
 */
using Pelberia.Client.Controls.Operations;

namespace Pelberia.Client.Controls.Operations;

public static class ScrollContextExtensions
{
    public static ScrollOffset ToScrollOffset(this IScrollContext scrollContext)
    {
        return new ScrollOffset(scrollContext.HorizontalOffset, scrollContext.VerticalOffset);
    }
}
