/*
 * Box whose absolute position is shifted horizontally by a scroll offset, while its vertical
 * position and size follow LayoutFrame and the parent.
 */
using SkiaSharp;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Layout;

namespace Pelberia.Client.Skia.Layout;

public class ScrollableBox : Box, IHScrollable
{
    protected float _hScrollOffset;

    protected override SKRect GetAbsoluteFrame()
    {
        // With no parent the frame is placed relative to the origin.
        var absoluteParentFrame = Parent?.AbsoluteFrame ?? SKRect.Empty;
        return SKRect.Create(
            absoluteParentFrame.Location + new SKPoint(LayoutFrame.Location.X + _hScrollOffset, LayoutFrame.Location.Y),
            LayoutFrame.Size);
    }
    
    public void ScrollHorizontallyByOffset(double offset)
    {
        // The offset replaces the previous one rather than adding to it, so calling with 10 twice
        // still shifts by 10.
        _hScrollOffset = (float)offset;
        ResetAbsoluteFrame();
    }
}
