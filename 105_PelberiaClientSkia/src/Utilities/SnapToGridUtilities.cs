/*
 * Snapping math for shapes on a canvas: rounding rectangles and points to a grid, pulling a point
 * onto the nearest shape point, and finding the offset that lines a moved box or a resize handle
 * up with rulers and snapping points. Every snap uses the same 10-unit SnapThreshold: a candidate
 * farther than that is dropped. The move and resize methods return an offset which, added to the
 * box edge or handle, lands it on the chosen ruler (X from vertical rulers, Y from horizontal
 * ones), and report through out parameters the ruler coordinate hit on each axis, or null when
 * that axis did not snap.
 */
using Pelberia.Client.Skia.Extensions;
using Pelberia.Client.Skia.Interfaces;
using SkiaSharp;

namespace Pelberia.Client.Skia.Utilities;

public static class SnapToGridUtilities
{
    private const double SnapThreshold = 10.0;

    /// <summary>
    /// Each edge is rounded on its own, so the size can change: with grid 10, Left 14 and Right 27
    /// become 10 and 30. AwayFromZero sends 15 to 20 and -15 to -20.
    /// </summary>
    public static SKRect AlignBoundsToGridIfEnabled(bool isSnapToGridEnabled, SKRect bounds, int minorGridSize)
    {
        if (!isSnapToGridEnabled)
        {
            return bounds;
        }

        bounds.Left = (float)(Math.Round(bounds.Left / minorGridSize, MidpointRounding.AwayFromZero) * minorGridSize);
        bounds.Top = (float)(Math.Round(bounds.Top / minorGridSize, MidpointRounding.AwayFromZero) * minorGridSize);
        bounds.Right = (float)(Math.Round(bounds.Right / minorGridSize, MidpointRounding.AwayFromZero) * minorGridSize);
        bounds.Bottom = (float)(Math.Round(bounds.Bottom / minorGridSize, MidpointRounding.AwayFromZero) * minorGridSize);
        return bounds;
    }

    /// <summary>
    /// Same rounding as for bounds, applied to both coordinates of the point.
    /// </summary>
    public static SKPoint AlignLocationToGridIfEnabled(bool isSnapToGridEnabled, SKPoint location, int minorGridSize)
    {
        if (!isSnapToGridEnabled)
        {
            return location;
        }

        var x = (float)(Math.Round(location.X / minorGridSize, MidpointRounding.AwayFromZero) * minorGridSize);
        var y = (float)(Math.Round(location.Y / minorGridSize, MidpointRounding.AwayFromZero) * minorGridSize);
        return new SKPoint(x, y);
    }

    /// <summary>
    /// Picks the point with the smallest GetDistance, the first one on ties, and snaps only when
    /// that distance is at most 10, so exactly 10 still snaps.
    /// </summary>
    public static SKPoint AlignLocationToShapesIfEnabled(bool isSnapToShapesEnabled, SKPoint location, SKPoint[] snappingPoints)
    {
        if (!isSnapToShapesEnabled || snappingPoints == null || snappingPoints.Length == 0)
        {
            return location;
        }

        var (closestPoint, minDistance) = snappingPoints
            .Select(p => (point: p, distance: p.GetDistance(location)))
            .MinBy(t => t.distance);
        return minDistance <= SnapThreshold
            ? closestPoint
            : location;
    }

    /// <summary>
    /// Every non-empty box tries its left and right edges against each vertical ruler and its top
    /// and bottom against each horizontal ruler; the smallest absolute difference wins, and the
    /// strict comparison keeps the earlier candidate on ties. With a ruler at 100 and a box
    /// spanning 95 to 195, the differences are 5 and -95, so X snaps by 5 onto 100. With no
    /// candidates, float.MaxValue exceeds the threshold and the axis ends at 0 with a null ruler.
    /// </summary>
    public static SKPoint GetSnapOffsetForMove(SnappingRulers snappingRulers, SKRect[] snappingBoxes, out float? snappedVerticalRuler, out float? snappedHorizontalRuler)
    {
        var minVerticalOffset = float.MaxValue;
        var minHorizontalOffset = float.MaxValue;

        float? bestVerticalRuler = null;
        float? bestHorizontalRuler = null;

        foreach (var snappingBox in snappingBoxes)
        {
            // Empty boxes contribute no edges.
            if (snappingBox.IsEmpty)
            {
                continue;
            }

            // Vertical rulers (X snapping)
            foreach (var ruler in snappingRulers.VerticalRulers)
            {
                var diff = ruler - snappingBox.Left;
                if (Math.Abs(diff) < Math.Abs(minVerticalOffset))
                {
                    minVerticalOffset = diff;
                    bestVerticalRuler = ruler;
                }

                diff = ruler - snappingBox.Right;
                if (Math.Abs(diff) < Math.Abs(minVerticalOffset))
                {
                    minVerticalOffset = diff;
                    bestVerticalRuler = ruler;
                }
            }

            // Horizontal rulers (Y snapping)
            foreach (var ruler in snappingRulers.HorizontalRulers)
            {
                var diff = ruler - snappingBox.Top;
                if (Math.Abs(diff) < Math.Abs(minHorizontalOffset))
                {
                    minHorizontalOffset = diff;
                    bestHorizontalRuler = ruler;
                }

                diff = ruler - snappingBox.Bottom;
                if (Math.Abs(diff) < Math.Abs(minHorizontalOffset))
                {
                    minHorizontalOffset = diff;
                    bestHorizontalRuler = ruler;
                }
            }
        }

        // Snapping points (X and Y)
        if (snappingRulers.SnappingPoints is not null && snappingRulers.SnappingPoints.Length > 0)
        {
            foreach (var snappingBox in snappingBoxes)
            {
                if (snappingBox.IsEmpty)
                {
                    continue;
                }

                foreach (var snappingPoint in snappingRulers.SnappingPoints)
                {
                    // A snapping point acts as a vertical line at its X and a horizontal line at
                    // its Y, each judged separately, so a box can align to a point's X while far
                    // from it vertically; these candidates compete with the rulers on the same
                    // running minimum.
                    var diff = snappingPoint.X - snappingBox.Left;
                    if (Math.Abs(diff) < Math.Abs(minVerticalOffset))
                    {
                        minVerticalOffset = diff;
                        bestVerticalRuler = snappingPoint.X;
                    }

                    diff = snappingPoint.X - snappingBox.Right;
                    if (Math.Abs(diff) < Math.Abs(minVerticalOffset))
                    {
                        minVerticalOffset = diff;
                        bestVerticalRuler = snappingPoint.X;
                    }

                    diff = snappingPoint.Y - snappingBox.Top;
                    if (Math.Abs(diff) < Math.Abs(minHorizontalOffset))
                    {
                        minHorizontalOffset = diff;
                        bestHorizontalRuler = snappingPoint.Y;
                    }

                    diff = snappingPoint.Y - snappingBox.Bottom;
                    if (Math.Abs(diff) < Math.Abs(minHorizontalOffset))
                    {
                        minHorizontalOffset = diff;
                        bestHorizontalRuler = snappingPoint.Y;
                    }
                }
            }
        }

        // Snap threshold
        if (Math.Abs(minVerticalOffset) > SnapThreshold)
        {
            // Each axis is reset independently, so one can snap while the other does not; an
            // offset of exactly 10 is kept.
            minVerticalOffset = 0;
            bestVerticalRuler = null;
        }

        if (Math.Abs(minHorizontalOffset) > SnapThreshold)
        {
            minHorizontalOffset = 0;
            bestHorizontalRuler = null;
        }

        snappedVerticalRuler = bestVerticalRuler;
        snappedHorizontalRuler = bestHorizontalRuler;

        return new SKPoint(minVerticalOffset, minHorizontalOffset);
    }

    public static SKPoint GetSnapOffsetForResize(SnappingRulers snappingRulers, SKPoint resizePoint, out float? snappedVerticalRuler, out float? snappedHorizontalRuler)
    {
        // Out values start as null so the early return for null rulers reports no snap and a zero
        // offset.
        snappedVerticalRuler = null;
        snappedHorizontalRuler = null;

        if (snappingRulers == null)
        {
            return SKPoint.Empty;
        }

        var minVerticalOffset = float.MaxValue;
        var minHorizontalOffset = float.MaxValue;

        float? bestVerticalRuler = null;
        float? bestHorizontalRuler = null;

        // Only the handle's own X and Y are compared, one ruler line at a time.
        foreach (var ruler in snappingRulers.VerticalRulers)
        {
            var diff = ruler - resizePoint.X;
            if (Math.Abs(diff) < Math.Abs(minVerticalOffset))
            {
                minVerticalOffset = diff;
                bestVerticalRuler = ruler;
            }
        }

        foreach (var ruler in snappingRulers.HorizontalRulers)
        {
            var diff = ruler - resizePoint.Y;
            if (Math.Abs(diff) < Math.Abs(minHorizontalOffset))
            {
                minHorizontalOffset = diff;
                bestHorizontalRuler = ruler;
            }
        }

        // Snapping points
        if (snappingRulers.SnappingPoints is not null && snappingRulers.SnappingPoints.Length > 0)
        {
            foreach (var snappingPoint in snappingRulers.SnappingPoints)
            {
                // Unlike moving, a snapping point counts only when its distance to the handle is
                // at most 10, so it must be near on both axes at once before its X and Y compete
                // with the rulers.
                if (snappingPoint.GetDistance(resizePoint) <= SnapThreshold)
                {
                    var diffX = snappingPoint.X - resizePoint.X;
                    if (Math.Abs(diffX) < Math.Abs(minVerticalOffset))
                    {
                        minVerticalOffset = diffX;
                        bestVerticalRuler = snappingPoint.X;
                    }

                    var diffY = snappingPoint.Y - resizePoint.Y;
                    if (Math.Abs(diffY) < Math.Abs(minHorizontalOffset))
                    {
                        minHorizontalOffset = diffY;
                        bestHorizontalRuler = snappingPoint.Y;
                    }
                }
            }
        }

        // Snap threshold
        if (Math.Abs(minVerticalOffset) > SnapThreshold)
        {
            // Same per-axis reset as for moving: offsets beyond 10 become 0 and their ruler null.
            minVerticalOffset = 0;
            bestVerticalRuler = null;
        }

        if (Math.Abs(minHorizontalOffset) > SnapThreshold)
        {
            minHorizontalOffset = 0;
            bestHorizontalRuler = null;
        }

        snappedVerticalRuler = bestVerticalRuler;
        snappedHorizontalRuler = bestHorizontalRuler;

        return new SKPoint(minVerticalOffset, minHorizontalOffset);
    }
}
