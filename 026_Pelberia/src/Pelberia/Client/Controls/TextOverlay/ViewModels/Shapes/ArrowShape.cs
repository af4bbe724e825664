/*
 * Draws a filled and bordered arrow inside the shape's bounds, pointing right, left, up or down,
 * or with two heads along the horizontal or vertical axis, and hit-tests against that same
 * outline. DrawContent rebuilds the path on every call from the current bounds and the configured
 * direction, using ArrowBaseSize as the shaft thickness and ArrowHeadSize as the head length. The
 * path is kept in a field so that ContentHitTest can turn it into a region. Before the first draw
 * the path is null, so the region is empty and no point hits the content. A direction outside the
 * six handled cases throws NotImplementedException from both size properties and from the drawing
 * switch.
 */
using Pelberia.Client.Skia.Helpers;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes;
using Pelberia.Client.Skia.Shapes.Enums;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Client.Controls.TextOverlay.ViewModels.Extensions;
using SkiaSharp;

namespace Pelberia.Client.Controls.TextOverlay.ViewModels.Shapes;

/// <summary>
/// An arrow in one of four orthogonal directions or plane-spanning double arrow.
/// </summary>
public class ArrowShape : RotatableRectangleShape<IArrowShapeConfiguration>
{
    /// <summary>
    /// Outline from the most recent DrawContent call, or null before the first draw; each draw
    /// disposes the old path before replacing it.
    /// </summary>
    private SKPath _arrowPath;

    #region Properties

    /// <summary>
    /// Shaft thickness, taken as half the extent across the arrow's axis; for example, a Right
    /// arrow 200 wide and 80 high gets a shaft 40 thick.
    /// </summary>
    private float ArrowBaseSize
    {
        get
        {
            switch (Configuration.ArrowDirection)
            {
                case ArrowDirection.Right:
                case ArrowDirection.Left:
                case ArrowDirection.LeftRight:
                    return Bounds.Height / 2;
                case ArrowDirection.Up:
                case ArrowDirection.Down:
                case ArrowDirection.UpDown:
                    return Bounds.Width / 2;
                default:
                    throw new NotImplementedException("No base size for such arrow direction");
            }
        }
    }

    /// <summary>
    /// Length of each head along the arrow's axis: half the extent for single arrows, three eighths
    /// for double arrows, so two heads use three quarters and leave a quarter for the shaft; for
    /// example, LeftRight 200 wide gives heads of 75 and a shaft 50 long.
    /// </summary>
    private float ArrowHeadSize
    {
        get
        {
            switch (Configuration.ArrowDirection)
            {
                case ArrowDirection.Right:
                case ArrowDirection.Left:
                    return Bounds.Width / 2;
                case ArrowDirection.Up:
                case ArrowDirection.Down:
                    return Bounds.Height / 2;
                case ArrowDirection.LeftRight:
                    return Bounds.Width * 3 / 8;
                case ArrowDirection.UpDown:
                    return Bounds.Height * 3 / 8;
                default:
                    throw new NotImplementedException("No arrow head size for such arrow direction");
            }
        }
    }
    #endregion

    #region Constructors
    /// <summary>
    /// The base constructor receives no bounds, so the supplied bounds replace the base default
    /// only when they are not null.
    /// </summary>
    public ArrowShape(
        IArrowShapeConfiguration config, Guid id, SKRect? bounds = null) : base(config, id)
    {
        Bounds = bounds ?? Bounds;
    }

    #endregion

    #region Methods
    public override void DrawContent(SKCanvas canvas, SKPaint paint, bool isEditing)
    {
        _arrowPath?.Dispose();
        _arrowPath = new SKPath();

        var baseSize = ArrowBaseSize;
        var headSize = ArrowHeadSize;

        // Each case traces the shaft rectangle and a head triangle whose base spans the full cross
        // extent; for example, Right with bounds (0,0,200,80), head 100 and base 40 visits
        // (100,60), (0,60), (0,20), (100,20), (100,0), (200,40), (100,80).
        switch (Configuration.ArrowDirection)
        {
            case ArrowDirection.Right:
                _arrowPath.MoveTo(new SKPoint(Bounds.Right - headSize, Bounds.MidY + (baseSize / 2f)));
                _arrowPath.LineTo(new SKPoint(Bounds.Left, Bounds.MidY + (baseSize / 2f)));
                _arrowPath.LineTo(new SKPoint(Bounds.Left, Bounds.MidY - (baseSize / 2f)));
                _arrowPath.LineTo(new SKPoint(Bounds.Right - headSize, Bounds.MidY - (baseSize / 2f)));
                _arrowPath.LineTo(new SKPoint(Bounds.Right - headSize, Bounds.Top));
                _arrowPath.LineTo(new SKPoint(Bounds.Right, Bounds.MidY));
                _arrowPath.LineTo(new SKPoint(Bounds.Right - headSize, Bounds.Bottom));
                break;
            case ArrowDirection.Left:
                _arrowPath.MoveTo(new SKPoint(Bounds.Left + headSize, Bounds.MidY + (baseSize / 2f)));
                _arrowPath.LineTo(new SKPoint(Bounds.Right, Bounds.MidY + (baseSize / 2f)));
                _arrowPath.LineTo(new SKPoint(Bounds.Right, Bounds.MidY - (baseSize / 2f)));
                _arrowPath.LineTo(new SKPoint(Bounds.Left + headSize, Bounds.MidY - (baseSize / 2f)));
                _arrowPath.LineTo(new SKPoint(Bounds.Left + headSize, Bounds.Top));
                _arrowPath.LineTo(new SKPoint(Bounds.Left, Bounds.MidY));
                _arrowPath.LineTo(new SKPoint(Bounds.Left + headSize, Bounds.Bottom));
                break;
            // Relative moves: down the shaft's left edge, across its thickness, back up, out to
            // Bounds.Right, to the apex at (MidX, Top), then back to Bounds.Left at the head's
            // base, where Close joins the start.
            case ArrowDirection.Up:
                _arrowPath.MoveTo(new SKPoint(Bounds.MidX - (baseSize / 2f), Bounds.Top + headSize));
                _arrowPath.RLineTo(new SKPoint(0f, Bounds.Height - headSize));
                _arrowPath.RLineTo(new SKPoint(baseSize, 0f));
                _arrowPath.RLineTo(new SKPoint(0, -(Bounds.Height - headSize)));
                _arrowPath.RLineTo(new SKPoint((Bounds.Width - baseSize) / 2f, 0));
                _arrowPath.RLineTo(new SKPoint(-Bounds.Width / 2f, -headSize));
                _arrowPath.RLineTo(new SKPoint(-Bounds.Width / 2f, headSize));
                break;
            case ArrowDirection.Down:
                _arrowPath.MoveTo(new SKPoint(Bounds.MidX - (baseSize / 2f), Bounds.Bottom - headSize));
                _arrowPath.LineTo(new SKPoint(Bounds.MidX - (baseSize / 2f), Bounds.Top));
                _arrowPath.LineTo(new SKPoint(Bounds.MidX + (baseSize / 2f), Bounds.Top));
                _arrowPath.LineTo(new SKPoint(Bounds.MidX + (baseSize / 2f), Bounds.Bottom - headSize));
                _arrowPath.LineTo(new SKPoint(Bounds.Right, Bounds.Bottom - headSize));
                _arrowPath.LineTo(new SKPoint(Bounds.MidX, Bounds.Bottom));
                _arrowPath.LineTo(new SKPoint(Bounds.Left, Bounds.Bottom - headSize));
                break;
            // The right head is traced first, then the shaft's top edge to the left head, and
            // Close supplies the shaft's bottom edge back to the start.
            case ArrowDirection.LeftRight:
                _arrowPath.MoveTo(new SKPoint(Bounds.Right - headSize, Bounds.MidY + (baseSize / 2f)));
                _arrowPath.LineTo(new SKPoint(Bounds.Right - headSize, Bounds.Bottom));
                _arrowPath.LineTo(new SKPoint(Bounds.Right, Bounds.MidY));
                _arrowPath.LineTo(new SKPoint(Bounds.Right - headSize, Bounds.Top));
                _arrowPath.LineTo(new SKPoint(Bounds.Right - headSize, Bounds.MidY - (baseSize / 2f)));
                _arrowPath.LineTo(new SKPoint(Bounds.Left + headSize, Bounds.MidY - (baseSize / 2f)));
                _arrowPath.LineTo(new SKPoint(Bounds.Left + headSize, Bounds.Top));
                _arrowPath.LineTo(new SKPoint(Bounds.Left, Bounds.MidY));
                _arrowPath.LineTo(new SKPoint(Bounds.Left + headSize, Bounds.Bottom));
                _arrowPath.LineTo(new SKPoint(Bounds.Left + headSize, Bounds.MidY + (baseSize / 2f)));
                break;
            case ArrowDirection.UpDown:
                _arrowPath.MoveTo(new SKPoint(Bounds.MidX - (baseSize / 2f), Bounds.Bottom - headSize));
                _arrowPath.LineTo(new SKPoint(Bounds.Left, Bounds.Bottom - headSize));
                _arrowPath.LineTo(new SKPoint(Bounds.MidX, Bounds.Bottom));
                _arrowPath.LineTo(new SKPoint(Bounds.Right, Bounds.Bottom - headSize));
                _arrowPath.LineTo(new SKPoint(Bounds.MidX + (baseSize / 2f), Bounds.Bottom - headSize));
                _arrowPath.LineTo(new SKPoint(Bounds.MidX + (baseSize / 2f), Bounds.Top + headSize));
                _arrowPath.LineTo(new SKPoint(Bounds.Right, Bounds.Top + headSize));
                _arrowPath.LineTo(new SKPoint(Bounds.MidX, Bounds.Top));
                _arrowPath.LineTo(new SKPoint(Bounds.Left, Bounds.Top + headSize));
                _arrowPath.LineTo(new SKPoint(Bounds.MidX - (baseSize / 2f), Bounds.Top + headSize));
                break;
            default:
                throw new NotImplementedException("Arrow type not recognized");
        }
        // The fill is drawn first and the border stroke after it, so the border stays visible on
        // top of the fill.
        _arrowPath.Close();
        canvas.DrawPath(_arrowPath, paint);

        var borderPath = BorderPaint;

        canvas.DrawPath(_arrowPath, borderPath);
    }

    /// <summary>
    /// Only the area of the last drawn outline counts as Inside; every other point reports None.
    /// </summary>
    protected override ShapePartHit ContentHitTest(SKPoint location)
    {
        using var region = GetArrowRegion();
        if (!region.ContainsPoint(location))
            return ShapePartHit.None;

        return ShapePartHit.Inside;
    }

    /// <summary>
    /// Returns a new region that the caller must dispose, as ContentHitTest does with its using
    /// declaration.
    /// </summary>
    private SKRegion GetArrowRegion()
    {
        if (_arrowPath is null)
            return new SKRegion();

        using var inflatedPath = new SKPath();

        var paint = BorderPaint;
        paint.StrokeWidth = 1;  // math is for 1.0f
        paint.IsStroke = false;
        // With stroking turned off, GetFillPath writes the area the arrow outline fills into
        // inflatedPath, which SetPath then turns into a region for point tests.
        paint.GetFillPath(_arrowPath, inflatedPath);

        SKRegion region = new SKRegion();
        region.SetPath(inflatedPath);
        return region;
    }
    #endregion
}
