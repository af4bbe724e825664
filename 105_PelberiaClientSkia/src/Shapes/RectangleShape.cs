/*
 * Draws a rectangular shape inside its bounds with SkiaSharp and exposes the handles used to
 * select and resize it. DrawContent fills a rounded-rectangle path built from Bounds, lets
 * subclasses change that path and paint a second layer through two empty virtual hooks, then
 * strokes the outline when the configuration gives a positive border thickness. Eight handles sit
 * on the corners and edge midpoints, and GetSelectablePoints returns their positions through a
 * shared filter.
 */
using SkiaSharp;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Client.Skia.Shapes.Abstraction;

namespace Pelberia.Client.Skia.Shapes;

public abstract class RectangleShape<TConfiguration> : ShapeWithBounds<TConfiguration> where TConfiguration : class, IRectangleBaseConfiguration
{
    #region Constructors

    protected RectangleShape(TConfiguration config, Guid id) : base(config, id)
    {
    }

    #endregion

    #region Content

    public virtual Thickness Padding => new(7);
    public virtual float BorderRounding => 0f;

    /* Marker positions (clockwise):
     * TL - Top Left
     * T  - Top
     * TR - Top Right
     * R  - Right
     * BR - Bottom Right
     * B  - Bottom
     * BL - Bottom Left
     * L  - Left
     */
    public override IEnumerable<Tuple<SKPoint, ShapePartHit>> Selectors
    {
        get
        {
            yield return new Tuple<SKPoint, ShapePartHit>(new SKPoint(Bounds.Left, Bounds.Top), ShapePartHit.TopLeftCorner);
            yield return new Tuple<SKPoint, ShapePartHit>(new SKPoint(Bounds.MidX, Bounds.Top), ShapePartHit.Top);
            yield return new Tuple<SKPoint, ShapePartHit>(new SKPoint(Bounds.Right, Bounds.Top), ShapePartHit.TopRightCorner);
            yield return new Tuple<SKPoint, ShapePartHit>(new SKPoint(Bounds.Right, Bounds.MidY), ShapePartHit.Right);
            yield return new Tuple<SKPoint, ShapePartHit>(new SKPoint(Bounds.Right, Bounds.Bottom), ShapePartHit.BottomRightCorner);
            yield return new Tuple<SKPoint, ShapePartHit>(new SKPoint(Bounds.MidX, Bounds.Bottom), ShapePartHit.Bottom);
            yield return new Tuple<SKPoint, ShapePartHit>(new SKPoint(Bounds.Left, Bounds.Bottom), ShapePartHit.BottomLeftCorner);
            yield return new Tuple<SKPoint, ShapePartHit>(new SKPoint(Bounds.Left, Bounds.MidY), ShapePartHit.Left);
        }
    }

    public override void DrawContent(SKCanvas canvas, SKPaint paint, bool isEditing)
    {
        var borderThickness = 0;

        // Configurations without a border thickness keep it at 0, so no outline is drawn and the
        // corner radius is not widened.
        if (Configuration is IShapeConfigurationWithBorderThickness shape)
            borderThickness = shape.BorderThickness;

        var rounding = BorderRounding;

        // The radius grows by half the border only when it is already positive, so a square shape
        // stays square; BorderRounding 4 with border 3 gives a background radius of 5.5.
        if (rounding > 0)
            rounding += borderThickness / 2f;


        using var backgroundPath = new SKPath();

        // draw background
        backgroundPath.AddRoundRect(new SKRoundRect(Bounds, rounding, rounding));
        // The hook runs before the fill, so any change a subclass makes to the path is painted
        // with the same paint.
        OnDrawingBackground(backgroundPath);
        canvas.DrawPath(backgroundPath, paint);

        DrawFillSecondLayer(canvas);

        // draw outline
        if (borderThickness > 0)
        {
            // The paint returned by BorderPaint is disposed when this block ends.
            using var borderPaint = BorderPaint;
            DrawOutline(canvas, borderPaint, Bounds);
        }
    }

    protected virtual void OnDrawingBackground(SKPath backgroundPath)
    {
    }

    protected virtual void DrawFillSecondLayer(SKCanvas canvas)
    {
    }

    /// <inheritdoc />
    protected override void DrawOutline(SKCanvas canvas, SKPaint borderPaint, SKRect bounds)
    {
        var rect = bounds;
        // Negative inflation shrinks the rectangle so the centred stroke stays inside the bounds;
        // bounds 0 to 100 with stroke width 4 are stroked from 2 to 98.
        rect.Inflate(-borderPaint.StrokeWidth / 2, -borderPaint.StrokeWidth / 2);

        // Unlike the background, this uses the unwidened BorderRounding.
        canvas.DrawRoundRect(rect, BorderRounding, BorderRounding, borderPaint);
    }

    public override IEnumerable<SKPoint> GetSelectablePoints()
    {
        return Selectors.Where(IsSelectableSelector).Select(x => x.Item1);
    }

    protected static bool IsSelectableSelector(Tuple<SKPoint, ShapePartHit> selector)
    {
        // Each of the eight handles above maps to true, ControlPoint also passes, and any other
        // part is dropped.
        return selector.Item2 switch
        {
            ShapePartHit.Top => true,
            ShapePartHit.Bottom => true,
            ShapePartHit.Left => true,
            ShapePartHit.Right => true,

            ShapePartHit.TopLeftCorner => true,
            ShapePartHit.TopRightCorner => true,
            ShapePartHit.BottomLeftCorner => true,
            ShapePartHit.BottomRightCorner => true,

            ShapePartHit.ControlPoint => true,
            _ => false
        };
    }

    #endregion
}
