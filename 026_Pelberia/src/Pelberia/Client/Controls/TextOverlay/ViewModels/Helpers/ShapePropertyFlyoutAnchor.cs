/*
 * Places a property flyout next to a shape on a canvas. It tries below the shape first, then
 * above, then inside the shape above its bottom edge. It then clamps the frame into the canvas and
 * centers it horizontally on the shape.
 */
using SkiaSharp;

namespace Pelberia.Client.Controls.TextOverlay.ViewModels.Helpers;

public readonly record struct ShapePropertyFlyoutLayout(SKRect Frame, ShapePropertyFlyoutPlacement Placement);

public static class ShapePropertyFlyoutAnchor
{
    public static ShapePropertyFlyoutLayout ComputeLayout(SKRect shapeBounds,
                                                          SKSize flyoutVisualSize,
                                                          SKSize canvasSize)
    {
        // An unmeasured flyout gets an empty frame with the default Below placement.
        if (flyoutVisualSize.Width <= 0 || flyoutVisualSize.Height <= 0)
        {
            return new ShapePropertyFlyoutLayout(SKRect.Empty, ShapePropertyFlyoutPlacement.Below);
        }

        var width = flyoutVisualSize.Width;
        var height = flyoutVisualSize.Height;
        const float gap = 12f;

        float top;
        ShapePropertyFlyoutPlacement placement;

        var belowTop = shapeBounds.Bottom + gap;

        if (belowTop + height <= canvasSize.Height)
        {
            top = belowTop;
            placement = ShapePropertyFlyoutPlacement.Below;
        }
        else
        {
            var aboveTop = shapeBounds.Top - gap - height;

            if (aboveTop >= 0)
            {
                top = aboveTop;
                placement = ShapePropertyFlyoutPlacement.Above;
            }
            else
            {
                // When neither side fits, the flyout sits a gap above the shape's bottom, but no
                // higher than a gap below the shape's top.
                placement = ShapePropertyFlyoutPlacement.InsideBottom;
                top = shapeBounds.Bottom - gap - height;
                top = Math.Max(shapeBounds.Top + gap, top);
            }
        }

        // Max(0, ...) keeps the clamp range valid when the flyout is taller than the canvas, since
        // Math.Clamp throws if min exceeds max.
        top = Math.Clamp(top, 0, Math.Max(0, canvasSize.Height - height));

        // For example, with a canvas 800 wide, a flyout 200 wide and a shape MidX of 750, the left
        // edge of 650 is clamped to 600.
        var frame = SKRect.Create(Math.Clamp(shapeBounds.MidX - width / 2f,
                                             0,
                                             Math.Max(0, canvasSize.Width - width)),
                                  top,
                                  width,
                                  height);

        return new ShapePropertyFlyoutLayout(frame, placement);
    }
}
