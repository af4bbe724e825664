/*
 * Draws a one-pixel gray vertical line across the view's full height at the pointer's X position
 * while hovering. MouseMove stores the location and toggles hover, and RenderSelf reads both when
 * it redraws.
 */
using SkiaSharp;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Layout;

namespace Pelberia.Client.Controls.Timeline.Views.Special;

public class MousePositionView : View, IMouseInteractive
{
    private SKPoint _lastMousePosInside;

    internal bool IsMouseOver { get; private set; }
    
    public override RenderLayerType RenderLayerType => RenderLayerType.Foreground;
    
    protected override SKRect GetAbsoluteFrame()
    {
        // The absolute frame is the layout frame's own position and size, with no parent offset
        // added.
        return SKRect.Create(new SKPoint(LayoutFrame.Left, LayoutFrame.Top), LayoutFrame.Size);
    }

    protected override void RenderSelf(SKCanvas canvas, SKImageInfo info)
    {
        if (canvas.QuickReject(AbsoluteFrame))
            return;
        
        if (IsMouseOver)
        {
            // With X=120, top=10 and height=200, this covers (120,10) to (121,210).
            var rect = SKRect.Create(new SKPoint(_lastMousePosInside.X, AbsoluteFrame.Top), new SKSize(1, AbsoluteFrame.Height));
            using var paint = new SKPaint {Color = SKColors.Gray};
            canvas.DrawRect(rect, paint);    
        }
    }

    public override void MouseMove(MouseEventData eventData)
    {
        _lastMousePosInside = eventData.Location;

        // The hover state flips only when the hit result changes, but the view is still redrawn on
        // every move while hovering so the line follows the cursor.
        if (IsMouseOver != IsHittingBounds(eventData.Location))
        {
            IsMouseOver = !IsMouseOver;
            Invalidate();
        } else if (IsMouseOver)
        {
            Invalidate();
        }
    }

    public override void MouseLeave(MouseEventData eventData)
    {
        _lastMousePosInside = SKPoint.Empty;
        IsMouseOver = false;
        Invalidate();
    }

    private bool IsHittingBounds(SKPoint location)
    {
        // Only X is tested, so any vertical position within the left-right span counts as a hit.
        if (location.X >= AbsoluteFrame.Left && location.X <= AbsoluteFrame.Right)
            return true;

        return false;
    }
}
