using SkiaSharp;
using Pelberia.Client.Skia.Shapes;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Skia.Utilities
{
    /// <summary>
    /// Provides functionality to adjust parent bounds 
    /// based on the specific bounds of a target shape.
    /// </summary>
    /// <remarks>The <see cref="ShapeParentBoundsResolver"/> class is designed to modify  
    /// the dimensions of a parent bounding rectangle to  account for the shape-specific bounds of a target shape. 
    /// This is particularly useful when rendering shapes with additional  elements, such as buttons, 
    /// that extend beyond the shape's primary bounds.</remarks>
    public static class ShapeParentBoundsResolver
    {
        /// <summary>
        /// Adjusts the dimensions of the specified bounds based on the shape-specific bounds of the target shape.
        /// </summary>
        /// <remarks>This method is primarily used to modify the bounds of a shape container when the
        /// target shape has additional elements, such as a button, that extend beyond its primary bounds. The adjusted
        /// bounds can then be used for rendering or layout purposes.</remarks>
        /// <param name="bounds">The original <see cref="SKRect"/> representing the parent bounds to be adjusted.</param>
        /// <param name="targetShape">The <see cref="IShape"/> whose shape-specific bounds are used to adjust the parent bounds. Must be a supported
        /// shape type.</param>
        /// <param name="shapeDefaultSize">The default size of the shape, represented as an <see cref="SKSize"/>, used for calculating its bounds.</param>
        /// <returns>An adjusted <see cref="SKRect"/>  that accounts for the bounding box of the shape-specific bounds.</returns>
        public static SKRect AdjustParentBoundsByShape(SKRect bounds, IShape targetShape, SKSize shapeDefaultSize)
        {
            // Only a ShellShape can change the bounds. Any other shape gets the bounds back
            // unchanged.
            if (targetShape is ShellShape shell)
            {
                // The paint is disposed when this block ends, after the label has been measured.
                using var labelPaint = SKFontGenerator.CreateSKPaintForText(shell.Configuration);
                // The label is laid out against a box at the origin with the default size, not
                // against the real bounds. A negative label Top therefore means the label sits
                // above the shape's top edge.
                var containerBounds = new SKRect(0, 0, shapeDefaultSize.Width, shapeDefaultSize.Height);
                // Whether the add button shows depends on this default-size box, so it also
                // affects where the label lands.
                var shouldAddButtonBeVisible = ShellShape.ShouldAddButtonBeVisible(containerBounds);
                var (labelBounds, _) = ShellShape.GetLabelAndAddButtonBounds(
                    labelPaint,
                    shouldAddButtonBeVisible,
                    shell.Configuration.AutoShrinkText,
                    shell.Configuration.Text,
                    shell.TextWrap,
                    containerBounds,
                    shell.Padding,
                    shell.Configuration.HorizontalAlignment,
                    shell.Configuration.VerticalAlignment,
                    shell.Configuration.IsUnderline,
                    shell.Configuration.IsBold,
                    shell.Configuration.IsItalic);
                // Shell shape has 'add' button above it's bounds
                if (labelBounds.Top < 0)
                {
                    // Only Top changes: it moves down by the label height. Top 100 with a 20-high
                    // label becomes 120. Left, Right and Bottom stay as they were.
                    bounds = new SKRect(
                        bounds.Left, bounds.Top + labelBounds.Height,
                        bounds.Right, bounds.Bottom);
                }
            }

            return bounds;
        }
    }
}
