/*
 * Moves a parent rectangle's top edge down when a shell shape's label would stick out above the
 * shape. The label is laid out in a rectangle of the shape's default size, and any other shape, or
 * null, returns the bounds unchanged.
 */
using SkiaSharp;
using Pelberia.Client.Skia;
using Pelberia.Client.Skia.Shapes;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Controls.Tagging.ViewModels.Utils;

public static class ShapeParentBoundsResolver
{
    public static SKRect AdjustParentBoundsByShape(SKRect bounds, IShape? targetShape, SKSize shapeDefaultSize)
    {
        if (targetShape is ShellShape s)
        {
            // The paint is disposed when the if block ends.
            using var paint =
                SKFontGenerator.CreateSKPaintForText(s.Configuration);

            // The layout rectangle is placed at the origin, so a negative label Top means the
            // label extends above the shape.
            var rect = new SKRect(0, 0, shapeDefaultSize.Width, shapeDefaultSize.Height); 
            var doesAddButtonFit = ShellShape.ShouldAddButtonBeVisible(rect);
        
            var (labelBounds, _) = ShellShape.GetLabelAndAddButtonBounds(paint,
                doesAddButtonFit,
                s.Configuration.AutoShrinkText,
                s.Configuration.Text,
                s.TextWrap,
                rect,
                s.Padding,
                s.Configuration.HorizontalAlignment,
                s.Configuration.VerticalAlignment,
                out _);
            
            // Example: a label with Top -12 and Height 20 moves bounds.Top down by 20, the full
            // label height rather than the 12 of overhang.
            if (labelBounds.Top < 0)
                bounds = new SKRect(bounds.Left, bounds.Top + labelBounds.Height, bounds.Right, bounds.Bottom);
        }

        return bounds;
    }
}
