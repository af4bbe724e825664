/*
 * Draws the matrix headers as parallelograms tilted by the view model's HeaderTiltAngleInDegrees
 * instead of upright strips, with each title laid along the tilt and up and down sort arrows near
 * the bottom of a column. Hit testing and column lookup reuse the base class. GetAbsoluteFrame
 * also rebuilds a slanted outline path that HitTest uses, and GetColumnXLocation slides the
 * pointer's X back by the slant at its height, so the base width walk sees the column's
 * bottom-edge position. The sort arrows sit on the left and right halves of the bottom edge,
 * matching the ascending and descending halves of the base icon band.
 */
#nullable enable

using System;
using System.Linq;

using SkiaSharp;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Controls.Timeline;
using Pelberia.Client.Controls.Timeline.Styles;
using Pelberia.Client.Controls.Timeline.ViewModels;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Services;
using Pelberia.Client.Skia.Shapes;
using Pelberia.Client.Skia.Shapes.Abstraction;
using Pelberia.Client.Skia.Utilities;

using MathHelpers = Pelberia.Client.Controls.Timeline.MathHelpers;
using static Pelberia.Client.Controls.Timeline.Styles.Style;

namespace Pelberia.Client.Controls.Matrix.Views;

internal class ReclinedMatrixColumnsView : MatrixColumnsView, IHScrollable
{
    /// <summary>
    /// Rebuilt, with the previous path disposed, each time the absolute frame is computed; while it
    /// is null, HitTest reports no hit.
    /// </summary>
    private SKPath? ReclinedFrame;

    public ReclinedMatrixColumnsView(INativeHost host, MatrixViewModel dataContext, SelectionManager selectionManager):
        base(host, dataContext, selectionManager)
    {
    }

    protected override SKRect GetAbsoluteFrame()
    {
        var frame = base.GetAbsoluteFrame();

        ReclinedFrame?.Dispose();
        ReclinedFrame = new SKPath();
        // Slant at the top edge, height / tan(angle); the top edge starts this far to the right of
        // the bottom-left corner.
        float projection = GetReclinedProjection(frame, frame.Location);
        SKPoint location = frame.Location + new SKPoint(projection, 0);

        ReclinedFrame.MoveTo(location);
        ReclinedFrame.RLineTo(new(frame.Width, 0));
        // After running right by the frame width along the top, the outline drops to the
        // bottom-right corner, giving a parallelogram that leans right.
        ReclinedFrame.LineTo(new(frame.Right, frame.Bottom));
        ReclinedFrame.RLineTo(new(-frame.Width, 0));
        ReclinedFrame.LineTo(location);

        return frame;
    }

    protected override SKPaint GetGridLinesPaint()
    {
        // A stroke of 1 + BorderThichness = 1.4 px, stored under the same cache key as the base
        // fill-style paint.
        return RenderCache.GetOrCreateItem("gridLinesPaint", () =>
        {
            return new SKPaint()
            {
                Color = TimelineStyles.GridLinesColor,
                IsAntialias = true,
                Style = SKPaintStyle.Stroke,
                StrokeWidth = 1f + BorderThichness
            };
        });
    }

    protected override void RenderHeaders(SKCanvas canvas)
    {
        var gridLinesPaint = GetGridLinesPaint();
        var offset = AbsoluteFrame.Location;
        float height = AbsoluteFrame.Height;
        float headerTiltAngleInDegrees = _dataContext.HeaderTiltAngleInDegrees;
        float headerTiltAngleInRadians = MathHelpers.DegreesToRadians(headerTiltAngleInDegrees);
        float headerColumnLength = _dataContext.HeaderColumnLength;

        // Length of the slanted edge: at 45° with a height of 100 it is about 141.4 px. Titles are
        // fitted to this length minus both paddings.
        double hypotenuse = height / Math.Sin(headerTiltAngleInRadians);
        float sin = (float)Math.Sin(headerTiltAngleInRadians);
        float cos = (float)Math.Cos(headerTiltAngleInRadians);

        // Draws the left slanted edge from the bottom-left corner to the top, then a top line
        // across all columns starting headerColumnLength to the right.
        canvas.DrawLine(offset + new SKPoint(0, AbsoluteFrame.Height), offset + new SKPoint(headerColumnLength, 0), gridLinesPaint);
        int columnsWidth = _dataContext.Columns.Select(x => x.Width).Sum();
        canvas.DrawLine(offset + new SKPoint(headerColumnLength, 0), offset + new SKPoint(headerColumnLength + columnsWidth, 0), gridLinesPaint);

        float topPadding = Sizing.Content.ColumnTitleBottomPadding;
        float bottomPadding = Sizing.Content.ColumnTitleTopPadding;
        foreach (var column in _dataContext.Columns)
        {
            using var foregroundPaint = GetForegroundPaint(column);
            using var backgroundPaint = GetBackgroundPaint(column);
            using var path = new SKPath();

            // Background parallelogram inset by BorderMargin on each side; the contour is left
            // open, and the fill closes it.
            path.MoveTo(offset + new SKPoint(headerColumnLength + BorderMargin, BorderMargin));
            path.RLineTo(new SKPoint(column.Width - (BorderMargin * 2), 0));
            path.RLineTo(new SKPoint(-headerColumnLength, height - (BorderMargin * 2)));
            path.RLineTo(new SKPoint(-column.Width + (BorderMargin * 2), 0));

            canvas.DrawPath(path, backgroundPaint);

            // The fit box is the tilt length by sin × width, the perpendicular distance between
            // two slanted dividers; width 40 at 45° gives about 28.3 px.
            string fittingText = RenderCache.GetOrCreateItem(
                $"fittingText-{column.Title}-{column.Width}-{height}-{headerTiltAngleInDegrees}-{column.IsTitleBold}",
                () => SkiaTextUtils.FitTextToBounds(column.Title, foregroundPaint,
                          SKRect.Create(0, 0, (float)hypotenuse - topPadding - bottomPadding, sin * column.Width), new Thickness(0)));
            if (string.IsNullOrEmpty(fittingText) == false)
            {
                SkiaTextUtils.FallbackTypefaceForSpecialChars(fittingText, foregroundPaint);
                SKRect textBounds = new();
                SkiaTextUtils.MeasureTextSafe(foregroundPaint, column.Title, ref textBounds);
                var adjustedLength = sin * column.Width;
                // adjustedLength - -Top is the strip thickness minus the ascent, so this places
                // the baseline with the glyph box centred across the strip. Dividing by sin turns
                // that perpendicular distance into a horizontal one along the bottom edge. cos ×
                // bottomPadding, with the sin term below, moves the start up the tilt. At 90° with
                // width 40 and Top −10, x is offset.X + 25, so the glyphs span 15 to 25.
                float x = offset.X + (adjustedLength - (adjustedLength - -textBounds.Top) / 2) / sin + (cos * bottomPadding);
                float y = offset.Y + height - (sin * bottomPadding);
                var location = new SKPoint(x, y);
                // Save and Restore undo the rotation for the next column.
                canvas.Save();
                canvas.RotateDegrees(-headerTiltAngleInDegrees, location.X, location.Y);
                canvas.DrawText(fittingText, location, foregroundPaint);
                canvas.Restore();
            }

            // Add sorting icons
            if (column.IsMouseOver || column.OrderByValuesDescriptor != null)
            {
                // The arrow heads are equilateral triangles with 9 px sides; together they span 16
                // + 4.5 = 20.5 px, centred on the column's bottom edge 4 px above the bottom.
                float tiltedArrowHeadSinus = (float)Math.Sin(MathHelpers.DegreesToRadians(60));
                float tiltedArrowHeadCosinus = (float)Math.Cos(MathHelpers.DegreesToRadians(60));
                float arrowWidthAlongTilt = 16 + tiltedArrowHeadCosinus * 9;
                SKPoint iconBase = offset + new SKPoint((column.Width / 2f) - (arrowWidthAlongTilt / 2) + cos * 4, height - 4);
                var (firstPaint, secondPaint) = GetSortingIconPaints(column);

                if (firstPaint != null)
                {
                    // Upward triangle on the left for ascending: (0,0), (9,0), (4.5,−7.8).
                    using var path1 = new SKPath();
                    path1.MoveTo(iconBase);
                    path1.RLineTo(new SKPoint(9, 0));
                    path1.RLineTo(new(-tiltedArrowHeadCosinus * 9, -tiltedArrowHeadSinus * 9));
                    canvas.DrawPath(path1, firstPaint);
                    // Paints from GetSortingIconPaints are new, so each is disposed after use.
                    firstPaint.Dispose();
                }

                if (secondPaint != null)
                {
                    using var path2 = new SKPath();
                    // Downward triangle for descending, with its apex at (16,0) and its top edge
                    // from 11.5 to 20.5.
                    path2.MoveTo(iconBase + new SKPoint(16, 0));
                    path2.RLineTo(new(-tiltedArrowHeadCosinus * 9, -tiltedArrowHeadSinus * 9));
                    path2.RLineTo(new SKPoint(9, 0));
                    canvas.DrawPath(path2, secondPaint);
                    secondPaint.Dispose();
                }
            }

            offset += new SKPoint(column.Width, 0);
            // Right divider of this column, slanted like the left edge.
            canvas.DrawLine(offset + new SKPoint(headerColumnLength, 0), offset + new SKPoint(0, height), gridLinesPaint);
        }
    }

    public override bool HitTest(SKPoint location, out ShapePartHit partHit)
    {
        // Bounds is the outline's bounding rectangle, so the corner triangles beside the slanted
        // edges also count as inside.
        if (ReclinedFrame != null && ReclinedFrame.Bounds.Contains(location))
        {
            partHit = ShapePartHit.Inside;
            return true;
        }
        partHit = ShapePartHit.None;
        return false;
    }

    protected override SelectionState GetHitViewSelectionState(MouseEventData eventData)
    {
        var matrixColumnViewModel = GetMouseOverColumn(eventData.Location).Item1;

        return new SelectionState(this, matrixColumnViewModel, eventData);
    }

    protected override float GetColumnXLocation(SKPoint location)
    {
        // Removes the slant at the pointer's height, so a point on a tilted column maps to that
        // column's bottom-edge X.
        return location.X - GetReclinedProjection(AbsoluteFrame, location);
    }

    /// <summary>
    /// Measured from frame.Bottom, so the bottom edge has no shift and the top edge has the
    /// largest.
    /// </summary>
    private float GetReclinedProjection(SKRect frame, SKPoint point)
    {
        // Horizontal shift at height y is (Bottom − y)/tan(angle). At 45° and 30px above the
        // bottom, the shift is 30.
        return (frame.Bottom - point.Y) / (float)Math.Tan(MathHelpers.DegreesToRadians(_dataContext.HeaderTiltAngleInDegrees));
    }

    /// <summary>
    /// Added to the 1 px grid stroke.
    /// </summary>
    private static readonly float BorderThichness = 0.4f;
    /// <summary>
    /// Inset of each background parallelogram from its dividers.
    /// </summary>
    private static readonly float BorderMargin = 0.3f;
}
