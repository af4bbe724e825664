/*
 * Draws a rectangle, rounded when CornerRadius is above zero, inset from the absolute frame by
 * Margin, with an optional drop shadow, fill brush and border stroke. RenderSelf paints in order:
 * shadow, then fill, then border, so each layer covers the one before. Fill and border geometry
 * are built once and kept in RenderCache under "fillPath" and "bordersPath". Each setter that
 * changes that geometry or the fill clears the cache first, so the next render rebuilds the paths.
 */
using System.Drawing;
using System.Linq;
using Pelberia.Client.Skia.Extensions;
using Pelberia.Client.Skia.Layout.Brushes;
using Pelberia.Client.Skia.Layout.Interfaces;
using SkiaSharp;

namespace Pelberia.Client.Skia.Layout;

public class Box : View
{
    private float _cornerRadius;
    private Margin _margin = Margin.None;
    private IBrush _fill;
    private Stroke _border;
    private Shadow _shadow;
    /// <summary>
    /// Defaults to all sides, so the border strokes the whole fill outline unless sides are
    /// removed.
    /// </summary>
    private BorderSides _borderThickness = BorderSides.All;

    public float CornerRadius
    {
        get => _cornerRadius;
        set
        {
            // Clearing the cache makes the next render rebuild both paths with the new radius
            // instead of reusing the old cached ones.
            RenderCache.Clear();
            SetAndInvalidate(ref _cornerRadius, value);
        }
    }

    public virtual IBrush Fill
    {
        get => _fill;
        set
        {
            RenderCache.Clear();
            SetAndInvalidate(ref _fill, value);
        }
    }

    public Stroke Border
    {
        get => _border;
        set
        {
            RenderCache.Clear();
            SetAndInvalidate(ref _border, value);
        }
    }

    public Shadow Shadow
    {
        get => _shadow;
        // The shadow is built anew on every render and never cached, so this setter does not clear
        // RenderCache.
        set => SetAndInvalidate(ref _shadow, value);
    }

    public Margin Margin
    {
        get => _margin;
        set
        {
            RenderCache.Clear();
            SetAndInvalidate(ref _margin, value);
        }
    }

    public BorderSides BorderSides
    {
        get => _borderThickness;
        set
        {
            RenderCache.Clear();
            SetAndInvalidate(ref _borderThickness, value);
        }
    }

    protected override void RenderSelf(SKCanvas canvas, SKImageInfo info)
    {
        var fillPath = RenderCache.GetOrCreateItem("fillPath", ComposeFillPath);

        if (Shadow != null)
        {
            // Only the shadow is drawn here, not the shape itself; the fill painted next covers
            // the area inside it.
            using var shadowFilter =
                SKImageFilter.CreateDropShadowOnly(Shadow.Offset.X, Shadow.Offset.Y, Shadow.Blur.X, Shadow.Blur.Y, Shadow.Color);
            using var shadowPaint = new SKPaint();
            shadowPaint.ImageFilter = shadowFilter;
            canvas.DrawPath(fillPath, shadowPaint);
        }

        // Without rounding the path is a plain rectangle, so its bounds are exactly the inset
        // frame and FillRect can be used.
        if (CornerRadius == 0)
        {
            Fill?.FillRect(canvas, fillPath.Bounds);
        }
        else
        {
            Fill?.Fill(canvas, fillPath);
        }

        // The border is skipped when there is no stroke, no sides are selected, or the size is
        // zero or negative.
        if (Border != null && BorderSides != BorderSides.None && Border.Size > 0)
        {
            var bordersPath = fillPath;
            // With all sides, the closed fill path is stroked, including rounded corners. Partial
            // borders use a separate path of straight segments that ignores CornerRadius.
            if (BorderSides != BorderSides.All)
            {
                bordersPath = RenderCache.GetOrCreateItem("bordersPath", ComposeBordersPath);
            }
            var isAntialiasing = Border.IsAntialiasing == true;
            // A canvas scaled below 1, such as 0.5, always gets an antialiased border even when
            // the stroke asks for none.
            if (isAntialiasing == false && canvas.GetScale() < 1.0f)
            {
                isAntialiasing = true;
            }
            Border.Brush.Stroke(canvas, bordersPath, Border.Size, Border.Style, Border.Cap, Border.Join, isAntialiasing);
        }
    }

    private SKPath ComposeFillPath()
    {
        // Example: a frame of (0,0,100,50) with a margin of 10 on every side gives (10,10,90,40).
        var frame = new SKRect(
            AbsoluteFrame.Left + Margin.Left,
            AbsoluteFrame.Top + Margin.Top,
            AbsoluteFrame.Right - Margin.Right,
            AbsoluteFrame.Bottom - Margin.Bottom);

        var path = new SKPath();
        if (CornerRadius > 0)
        {
            path.AddRoundRect(frame, CornerRadius, CornerRadius);
        }
        else
        {
            path.AddRect(frame);
        }
        return path;
    }

    private SKPath ComposeBordersPath()
    {
        var frame = new SKRect(
            AbsoluteFrame.Left + Margin.Left,
            AbsoluteFrame.Top + Margin.Top,
            AbsoluteFrame.Right - Margin.Right,
            AbsoluteFrame.Bottom - Margin.Bottom);

        var path = new SKPath();
        // Walks clockwise from the bottom-left corner: left, top, right, then bottom. Only enabled
        // sides become drawn segments. For Top and Bottom only, it moves to top-left, draws to
        // top-right, moves to bottom-right and draws back to bottom-left.
        path.MoveTo(frame.Left, frame.Bottom);
        MoveToSide(BorderSides.Left, path, new SKPoint(frame.Left, frame.Top));
        MoveToSide(BorderSides.Top, path, new SKPoint(frame.Right, frame.Top));
        MoveToSide(BorderSides.Right, path, new SKPoint(frame.Right, frame.Bottom));
        MoveToSide(BorderSides.Bottom, path, new SKPoint(frame.Left, frame.Bottom));
        return path;
    }

    /// <summary>
    /// Draws a line to the next corner when the side's flag is set. Otherwise it only moves the pen
    /// there, which leaves a gap in the outline.
    /// </summary>
    private void MoveToSide(BorderSides side, SKPath path, SKPoint point)
    {
        if (BorderSides.HasFlag(side))
        {
            path.LineTo(point);
        }
        else
        {
            path.MoveTo(point);
        }
    }
}
