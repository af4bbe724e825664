/*
 * Draws and edits a polyline whose Points list alternates nodes (even indices) and control points
 * (odd indices). A null control point gives a straight segment whose handle sits at the midpoint
 * of its neighbours; a set one bends that segment into a curve. Creation runs SetInitialPoint,
 * then SetLastPoint and AddPoint as the pointer moves, and finally FinalizeLastPoint. Every change
 * recomputes Bounds from the non-null points. Closed lines wrap the last control point back to
 * node 0 and are hit-tested by their filled area, while open lines are hit-tested by a widened
 * stroke.
 */
using System.Linq;
using Newtonsoft.Json;
using SkiaSharp;
using Pelberia.Client.Skia.Extensions;
using Pelberia.Client.Skia.Helpers;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Operations;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Client.Skia.Utilities;

namespace Pelberia.Client.Skia.Shapes.Abstraction.Line;

public class MultiLineShape<TConfiguration> : ShapeWithBounds<TConfiguration>, IMultiLineShape
    where TConfiguration : class, IMultilineLineBaseShapeConfiguration
{
    /// <summary>
    /// Layout example: [A, null, B, C1, D] has nodes A, B and D, a straight segment A to B and a
    /// curve from B to D shaped by C1.
    /// </summary>
    public virtual List<SKPoint?> Points { get; set; }

    public MultiLineShape(TConfiguration config, Guid id, SKRect? bounds = null) : base(config, id)
    {
        // If Points is still null here, UpdateBounds returns early and the passed or inherited
        // bounds stay.
        Bounds = bounds ?? Bounds;
        UpdateBounds();
    }

    public void SetInitialPoint(SKPoint point)
    {
        if (Points.Count != 0) return;
        Points.Add(point);
    }

    /// <summary>
    /// With only the first node, this adds a null control point and the moving end, giving three
    /// entries; after that it just replaces the trailing node.
    /// </summary>
    public void SetLastPoint(SKPoint point)
    {
        if (Points.Count == 1)
        {
            Points.Add(null);
            Points.Add(point);
        }
        else if (Points.Count >= 3)
        {
            Points[^1] = point;
        }
    }

    /// <summary>
    /// Appends a straight segment, a null control point followed by the new node, so the count
    /// stays odd.
    /// </summary>
    public void AddPoint(SKPoint point)
    {
        Points.Add(null);
        Points.Add(point);
    }

    /// <summary>
    /// Drops the trailing control point and node, which are the pointer's pending segment. A closed
    /// line then gets a null control point for its closing segment: [A, null, B, null, C] becomes
    /// [A, null, B], then [A, null, B, null].
    /// </summary>
    public void FinalizeLastPoint()
    {
        if (Points.Count <= 3)
            return;

        Points.RemoveAt(Points.Count - 1);
        Points.RemoveAt(Points.Count - 1);

        if (IsClosedLine)
        {
            Points.Add(null);
        }

        UpdateBounds();
    }

    private void UpdateBounds()
    {
        if (Points == null) return;

        var pts = Points.Where(p => p.HasValue).Select(p => p!.Value).ToArray();
        Bounds = SkiaUtils.CreateRectFromPoints(pts);
    }

    /// <summary>
    /// Valid means at least two segments, or one segment whose two ends differ; [A, null, A] is not
    /// valid.
    /// </summary>
    public virtual bool IsValidLine => Points.Count > 3 || (Points.Count == 3 && !Points[0].Equals(Points[2]));
    public virtual bool IsDribbleLine => false;
    public virtual bool IsClosedLine => true;

    public override IEnumerable<SKPoint> GetSelectablePoints()
    {
        return Selectors.Where(x =>
                (x.Item2 is ShapePartHit.ControlPoint or ShapePartHit.MultilinePoint))
            .Select(x => x.Item1);
    }

    /// <summary>
    /// One selector per entry, using the computed midpoint when a control point is null; odd
    /// indices are ControlPoint, even ones MultilinePoint.
    /// </summary>
    public override IEnumerable<Tuple<SKPoint, ShapePartHit>> Selectors
    {
        get
        {
            return Points.Select((_, i) =>
                new Tuple<SKPoint, ShapePartHit>(GetPoint(i), IsControlPoint(i) ? ShapePartHit.ControlPoint : ShapePartHit.MultilinePoint));
        }
    }

    /// <summary>
    /// Returns the first selector of the requested kind closer than the tolerance (strictly less),
    /// or null if there is none.
    /// </summary>
    public override SKPoint? FindSelectorPoint(ShapePartHit hitPart, SKPoint location, double distanceTolerance = 10.0)
    {
        return Selectors.FirstOrDefault(s => s.Item2 == hitPart && s.Item1.GetDistance(location) < distanceTolerance)?.Item1;
    }

    /// <summary>
    /// The dash effect applies only to the main path; it is cleared before the first- and
    /// last-segment hooks draw.
    /// </summary>
    public override void DrawContent(SKCanvas canvas, SKPaint paint, bool isEditing)
    {
        if (Points.Count < 3)
            return;

        using var path = BuildPath();
        OnDrawFill(canvas, paint, path);

        var borderPaint = BorderPaint;
        borderPaint.Color = GetFillColorByDragState(BorderPaint.Color);
        borderPaint.PathEffect = GetDashEffectForLineType();
        canvas.DrawPath(path, borderPaint);
        borderPaint.PathEffect = null;

        OnDrawFirstSegment(canvas, borderPaint);
        OnDrawLastSegment(canvas, borderPaint);
    }

    protected virtual void OnDrawFill(SKCanvas canvas, SKPaint paint, SKPath path)
    {
    }
    protected virtual SKPathEffect? GetDashEffectForLineType()
    {
        return null;
    }
    protected virtual void OnDrawLastSegment(SKCanvas canvas, SKPaint borderPaint)
    {
    }
    protected virtual void OnDrawFirstSegment(SKCanvas canvas, SKPaint borderPaint)
    {
    }

    protected override void DrawOutline(SKCanvas canvas, SKPaint borderPaint, SKRect bounds)
    {

    }

    /// <summary>
    /// Truncates the location to integers because SKRegion.Contains takes integer coordinates.
    /// </summary>
    protected override ShapePartHit ContentHitTest(SKPoint location)
    {
        using var shapeRegion = GetShapeRegion();
        return shapeRegion.Contains((int)location.X, (int)location.Y) ? ShapePartHit.Inside : ShapePartHit.None;
    }

    private SKRegion GetShapeRegion()
    {
        using var path = BuildPath();
        if (path == null)
            return new SKRegion();

        using var clipPath = new SKPath();
        using var borderPaint = BorderPaint;
        // A closed line is filled, so a hit means inside the shape; an open line is widened by 24
        // so clicks near the stroke count.
        if (IsClosedLine)
        {
            borderPaint.StrokeWidth = 1f;
            borderPaint.IsStroke = false;
        }
        else
        {
            borderPaint.StrokeWidth += 24;
        }

        borderPaint.GetFillPath(path, clipPath);

        var region = new SKRegion();
        region.SetPath(clipPath);
        return region;
    }

    /// <summary>
    /// Fewer than three entries means no full segment yet, so an empty path is returned.
    /// </summary>
    private SKPath BuildPath()
    {
        if (Points.Count < 3)
            return new SKPath();

        return IsClosedLine ? BuildClosedPath() : BuildOpenPath();
    }

    private SKPath BuildClosedPath()
    {
        var path = new SKPath();
        path.MoveTo(GetPoint(0));

        // Visits every odd index; with an even count the last control point wraps to node 0 and
        // closes the loop.
        for (var i = 1; i < Points.Count; i += 2)
            AppendClosedSegment(path, i);

        // While the shape is still being created and the last entry is a node, a line back to the
        // start shows where the shape will close.
        if (IsBeingCreated && Points.Count > 1 && Points[^1] != null)
            path.LineTo(GetPoint(0));

        return path;
    }

    private void AppendClosedSegment(SKPath path, int controlPointIndex)
    {
        var prevNodeIndex = controlPointIndex - 1;
        var currentNodeIndex = controlPointIndex;
        // The modulo sends the last control point of a finalized closed line to node 0: with four
        // entries, index 3 connects node 2 to node 0.
        var nextNodeIndex = (controlPointIndex + 1) % Points.Count;

        var prevNode = GetPoint(prevNodeIndex);
        var currentNode = GetPoint(currentNodeIndex);
        var nextNode = GetPoint(nextNodeIndex);

        if (Points[controlPointIndex] == null)
        {
            path.LineTo(nextNode);
            return;
        }

        // A set control point is passed through LineShapeHelper.ComputeControlPoint with its
        // neighbours, and the result shapes the quadratic curve.
        var actualControlPoint = LineShapeHelper.ComputeControlPoint(prevNode, currentNode, nextNode);
        path.QuadTo(actualControlPoint, nextNode);
    }

    private SKPath BuildOpenPath()
    {
        var path = new SKPath();

        // Each even index starts a segment of three entries (node, control, node); the first
        // segment's path becomes the result and later ones are appended.
        for (var i = 0; i < Points.Count - 2; i += 2)
        {
            var startPoint = GetPoint(i);
            var controlPoint = GetPoint(i + 1);
            var endPoint = GetPoint(i + 2);
            var controlPointIndex = i + 1;

            var segmentPath = BuildSegmentPath(startPoint, controlPoint, endPoint, controlPointIndex);

            if (i == 0)
                path = segmentPath;
            else
                path.AddPath(segmentPath);
        }

        return path;
    }

    /// <summary>
    /// A dribble line gets a flag when the control point is null. Otherwise a set control point
    /// gives a Bezier curve and a null one gives a straight line.
    /// </summary>
    private SKPath BuildSegmentPath(SKPoint startPoint, SKPoint controlPoint, SKPoint endPoint, int controlPointIndex)
    {
        if (this.IsDribbleLine)
        {
            var hasControlPoint = Points[controlPointIndex] != null;
            return LineShapeHelper.GetDribblingPath(startPoint, controlPoint, endPoint, !hasControlPoint);
        }
        else if (Points[controlPointIndex] != null)
        {
            return LineShapeHelper.GetBezierCurvePath(startPoint, controlPoint, endPoint);
        }

        var path = new SKPath();
        path.MoveTo(startPoint);
        path.LineTo(endPoint);
        return path;
    }

    public override void SetBounds(SKRect bounds)
    {
        var oldBounds = Bounds;
        var oldWidth = oldBounds.Width;
        var oldHeight = oldBounds.Height;
        var newWidth = bounds.Width;
        var newHeight = bounds.Height;
        // Only a pure move is applied: when width and height are unchanged, every set point shifts
        // by the offset of the top-left corner. Old bounds (0,0,10,10) and new (5,5,15,15) shift
        // points by (5,5). A change of size is ignored here.
        if (Math.Abs(oldWidth - newWidth) < float.Epsilon && Math.Abs(oldHeight - newHeight) < float.Epsilon)
        {
            var deltaX = bounds.Left - oldBounds.Left;
            var deltaY = bounds.Top - oldBounds.Top;
            if (Points != null && Points.Count > 2)
            {
                Points = Points.Select(p =>
                {
                    if (p == null) return p;
                    return new SKPoint(p.Value.X + deltaX, p.Value.Y + deltaY);
                }).ToList();
                UpdateBounds();
            }
        }
    }

    /// <summary>
    /// Null control points stay null, so their computed midpoints follow the moved nodes.
    /// </summary>
    public override void MoveLocationBy(SKPoint delta, bool isMovedByUser)
    {
        if (Points != null && Points.Count > 2)
        {
            Points = Points.Select(p =>
            {
                if (p == null) return p;
                return new SKPoint(p.Value.X + delta.X, p.Value.Y + delta.Y);
            }).ToList();
            UpdateBounds();
        }
    }

    public override IShapeOperation BeginResize(IResizableShape[] selectedShapes, SKPoint location, SKSize canvasSize, SnappingRulers snappingRulers, ICanvasVisualControl dragDropView, ShapePartHit partResized,
                                                Pelberia.Client.History.IMultiLevelHistory history, Action onFinish, Action undoOnFinish)
    {
        // Dragging a node or control handle moves the entry nearest the pointer; other parts fall
        // back to the base resize.
        if (partResized is ShapePartHit.ControlPoint or ShapePartHit.MultilinePoint)
        {
            var i = GetNearestIndex(location);
            return new MoveMultiLinePointOperation(this, i, location, snappingRulers, dragDropView, partResized, history, onFinish, undoOnFinish);
        }

        return base.BeginResize(selectedShapes, location, canvasSize, snappingRulers, dragDropView, partResized, history, onFinish, undoOnFinish);
    }


    /// <summary>
    /// Scans every entry, including computed midpoints of null control points. Returns -1 when the
    /// list is empty or the nearest point is farther than maxDistance.
    /// </summary>
    private int GetNearestIndex(SKPoint location, double maxDistance = double.MaxValue)
    {
        var nearestIndex = -1;
        var minDistance = double.MaxValue;

        for (var i = 0; i < Points.Count; i++)
        {
            var point = GetPoint(i);
            var distance = point.GetDistance(location);
            if (distance < minDistance)
            {
                minDistance = distance;
                nearestIndex = i;
            }
        }

        return minDistance > maxDistance ? -1 : nearestIndex;
    }


    public SKPoint GetPoint(int index)
    {
        ThrowIfInvalidIndex(index);
        // A null control point resolves to the midpoint between the node before it and the node
        // after it, wrapping to node 0 for the last index.
        if (IsControlPoint(index))
        {
            if (Points[index] == null)
            {
                var before = Points[index - 1]!.Value;
                var after = Points[(index + 1) % Points.Count]!.Value;
                return LineShapeHelper.ComputeMiddlePoint(before, after);
            }
            return Points[index]!.Value;
        }

        // A node must always be set; only control points may be null.
        if (Points[index] == null)
            throw new InvalidOperationException("Point at the specified index is null.");

        return Points[index]!.Value;
    }

    public void SetPoint(int index, SKPoint value)
    {
        ThrowIfInvalidIndex(index);
        Points[index] = value;
        UpdateBounds();
    }

    /// <summary>
    /// Only a control point that has been set can be reset to a straight segment.
    /// </summary>
    public bool CanReattachPoint(int index)
    {
        return IsControlPoint(index) && Points[index] != null;
    }

    /// <summary>
    /// Odd indices are control points; an index outside the list throws before the parity test.
    /// </summary>
    public bool IsControlPoint(int index)
    {
        ThrowIfInvalidIndex(index);
        return index % 2 == 1;
    }

    public void ReattachPoint(int index)
    {
        if (CanReattachPoint(index))
        {
            Points[index] = null;
            UpdateBounds();
        }
    }

    /// <summary>
    /// A double-click within 10 units of a set control point straightens that segment; anything
    /// else goes to the base handler.
    /// </summary>
    public override bool OnMousePressedDoubleClick(MouseEventData eventData)
    {
        var indexNearestNode = GetNearestIndex(eventData.Location, 10);
        if (indexNearestNode >= 0 && CanReattachPoint(indexNearestNode))
        {
            ReattachPoint(indexNearestNode);
            return true;
        }
        return base.OnMousePressedDoubleClick(eventData);
    }


    private void ThrowIfInvalidIndex(int index)
    {
        if (Points == null || index < 0 || index >= Points.Count)
        {
            throw new ArgumentOutOfRangeException(nameof(index), "Index is out of range of the points list.");
        }
    }

    /// <summary>
    /// An empty box means SnappingRulers adds no ruler lines for this shape; it snaps only through
    /// its node points.
    /// </summary>
    public override SKRect GetSnappingBox()
    {
        return SKRect.Empty;
    }

    public override IEnumerable<SKPoint> GetSnappingPoints()
    {
        return this.Selectors
                   .Where(s => s.Item2 == ShapePartHit.MultilinePoint)
                   .Select(s => s.Item1)
                   .ToArray();
    }
}
