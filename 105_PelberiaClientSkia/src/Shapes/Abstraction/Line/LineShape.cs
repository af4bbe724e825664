/*
 * Draws and hit-tests a line whose start and end are Bounds.Location and Location plus Width and
 * Height, with an optional detached control point kept in the configuration's CurvePoint.
 * BuildPath turns the configuration into a straight segment, a two-segment polyline, a quadratic
 * curve or a dribbling zigzag. DrawContent and ContentHitTest both use BuildPath, so drawing and
 * clicking follow the same geometry. Dragging the control selector moves the control point, and
 * double-clicking a detached one clears it again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SkiaSharp;
using Pelberia.Client.Skia.Extensions;
using Pelberia.Client.Skia.Helpers;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Operations;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Skia.Shapes.Abstraction.Line
{
    public class LineShape<TConfiguration> : ShapeWithBounds<TConfiguration>, ILineShape
        where TConfiguration : class, ILineBaseShapeConfiguration
    {
        public LineShape(TConfiguration config, Guid id, SKRect? bounds = null)
            : base(config, id)
        {
            Bounds = bounds ?? Bounds;
        }

        public override SKSize MinSize => SKSize.Empty;

        public override IEnumerable<SKPoint> GetSelectablePoints() => Selectors.Select(x => x.Item1);

        public override IEnumerable<Tuple<SKPoint, ShapePartHit>> Selectors
        {
            get
            {
                yield return Tuple.Create(Bounds.Location, ShapePartHit.TopLeftCorner);
                yield return Tuple.Create(ControlPoint, ShapePartHit.ControlPoint);
                yield return Tuple.Create(Bounds.Location + new SKPoint(Bounds.Width, Bounds.Height), ShapePartHit.BottomRightCorner);
            }
        }

        public override IShapeOperation? BeginResize(
            IResizableShape[] selectedShapes,
            SKPoint location,
            SKSize canvasSize,
            SnappingRulers snappingRulers,
            ICanvasVisualControl dragDropView,
            ShapePartHit partResized,
            History.IMultiLevelHistory history,
            Action onFinish,
            Action undoOnFinish)
        {
            // Dragging the middle selector moves the control point instead of resizing; every
            // other handle goes through the base resize logic.
            if (partResized == ShapePartHit.ControlPoint)
            {
                return new MoveControlPointOperation(this, location, dragDropView, history, onFinish, undoOnFinish);
            }

            return base.BeginResize(
                selectedShapes,
                location,
                canvasSize,
                snappingRulers,
                dragDropView,
                partResized,
                history,
                onFinish,
                undoOnFinish);
        }

        /// <summary>
        /// While attached, the control point is the midpoint of start and end, e.g. start (0,0) and
        /// end (100,40) give (50,20); assigning a value stores it in CurvePoint, which detaches it.
        /// </summary>
        public virtual SKPoint ControlPoint
        {
            get
            {
                if (!ControlPointIsDetached)
                {
                    return Bounds.Location + new SKPoint(Bounds.Width / 2, Bounds.Height / 2);
                }

                return Configuration.CurvePoint!.Value;
            }
            set { Configuration.CurvePoint = value; }
        }

        public bool ControlPointIsDetached => Configuration.CurvePoint != null;

        /// <summary>
        /// Clearing CurvePoint puts the control point back at the midpoint, and IsStraight is reset
        /// so a later detached point builds a curve until IsStraight is set again.
        /// </summary>
        public void ReattachControlPoint()
        {
            Configuration.CurvePoint = null;
            if (Configuration.IsStraight)
            {
                Configuration.IsStraight = false;
            }
        }

        public override bool ShouldNormalize => false;

        public override bool OnMousePressedDoubleClick(MouseEventData eventData)
        {
            // A double-click within 10 units of a detached control point reattaches it and reports
            // the event as handled; otherwise the base handler runs.
            if (ControlPointIsDetached
                && eventData.Location.IsWithinClickRange(ControlPoint, 10))
            {
                ReattachControlPoint();
                return true;
            }

            return base.OnMousePressedDoubleClick(eventData);
        }

        private SKPoint StartPoint => Bounds.Location;

        private SKPoint EndPoint => Bounds.Location + new SKPoint(Bounds.Width, Bounds.Height);

        public override void DrawContent(SKCanvas canvas, SKPaint paint, bool isEditing)
        {
            SKPaint borderPaint = BorderPaint;
            borderPaint.Color = GetFillColorByDragState(BorderPaint.Color, null);
            using SKPath mainPath = BuildPath();

            // Passing lines are dashed and shooting lines dotted, with dash size scaled by border
            // thickness; other types keep a solid stroke.
            switch (Configuration.LineElementType)
            {
                case LineElementTypes.PassingLine:
                    borderPaint.PathEffect = DashGenerator.GetDash(StrokeTypes.Lines, Configuration.BorderThickness);
                    break;
                case LineElementTypes.ShootingLine:
                    borderPaint.PathEffect = DashGenerator.GetDash(StrokeTypes.Dotted, Configuration.BorderThickness);
                    break;
                default:
                    break;
            }
            canvas.DrawPath(mainPath, borderPaint);
            // The dash effect is cleared before the endings are drawn, so arrowheads and bars are
            // not dashed.
            borderPaint.PathEffect = null;

            {
                // GetEndingPath switches the paint to fill mode whenever it returns a shape, and
                // that mode stays on the paint for the end ending below.
                LineShapeHelper.PositionAndTangent point = LineShapeHelper.GetStartPointAndTangent(StartPoint, ControlPoint, EndPoint, Configuration.IsStraight);
                using SKPath? endingPath = LineShapeHelper.GetEndingPath(Configuration.BeginArrowShape, point, borderPaint);
                if (endingPath != null)
                {
                    canvas.DrawPath(endingPath, borderPaint);
                }
            }

            {
                // The end tangent comes back reversed, so the ending is oriented outward past the
                // end point, mirroring the start.
                LineShapeHelper.PositionAndTangent point = LineShapeHelper.GetEndPointAndTangent(StartPoint, ControlPoint, EndPoint, Configuration.IsStraight);
                using SKPath? endingPath = LineShapeHelper.GetEndingPath(Configuration.EndArrowShape, point, borderPaint);
                if (endingPath != null)
                {
                    canvas.DrawPath(endingPath, borderPaint);
                }
            }
        }

        protected override void DrawOutline(SKCanvas canvas, SKPaint borderPaint, SKRect bounds)
        {
        }

        /// <summary>
        /// The stroke is widened by 24 units (12 on each side), converted to a filled outline and
        /// tested against the click, so clicks near a thin line still hit.
        /// </summary>
        protected override ShapePartHit ContentHitTest(SKPoint location)
        {
            using SKPath mainPath = BuildPath();
            using SKPath path = new SKPath();
            using SKPaint paint = BorderPaint;
            paint.StrokeWidth += 24;
            paint.GetFillPath(mainPath, path);

            return IsLocationInsidePath(location, path) ? ShapePartHit.Inside : ShapePartHit.None;
        }

        private static bool IsLocationInsidePath(SKPoint location, SKPath shapeDisplayPath)
        {
            using SKRegion region = new SKRegion();
            region.SetPath(shapeDisplayPath);
            // Region tests work on integer pixels; Convert.ToInt32 rounds the click to the nearest
            // integer, with halves going to even.
            return region.Contains(Convert.ToInt32(location.X), Convert.ToInt32(location.Y));
        }

        private SKPath BuildPath()
        {
            SKPath mainPath;
            // Dribbling lines use the control point even when attached; an attached midpoint
            // yields a straight base path because ComputeControlPoint maps the midpoint onto
            // itself.
            if (Configuration.LineElementType == LineElementTypes.DribblingLines)
            {
                mainPath = LineShapeHelper.GetDribblingPath(StartPoint, ControlPoint, EndPoint, Configuration.IsStraight);
            }
            else if (ControlPointIsDetached)
            {
                mainPath = Configuration.IsStraight
                    ? LineShapeHelper.GetStraightTwoSegmentsPath(StartPoint, ControlPoint, EndPoint)
                    : LineShapeHelper.GetBezierCurvePath(StartPoint, ControlPoint, EndPoint);
            }
            else
            {
                // With no detached control point, IsStraight is ignored and a single segment joins
                // start and end.
                mainPath = new SKPath();
                mainPath.MoveTo(StartPoint);
                mainPath.LineTo(EndPoint);
            }

            return mainPath;
        }

        /// <summary>
        /// Spans the three selector points, e.g. start (0,0), end (100,0) and control (50,-40) give
        /// left 0, top -40, right 100, bottom 0; the curve between them is not sampled.
        /// </summary>
        public override SKRect GetBoundingBox()
        {
            List<SKPoint> points = Selectors.Select(x => x.Item1).ToList();
            float minX = points.Min(x => x.X);
            float maxX = points.Max(x => x.X);
            float minY = points.Min(x => x.Y);
            float maxY = points.Max(x => x.Y);
            return new SKRect(minX, minY, maxX, maxY);
        }

        /// <summary>
        /// An empty snapping box leaves the two endpoints from GetSnappingPoints for snapping.
        /// </summary>
        public override SKRect GetSnappingBox() => SKRect.Empty;

        public override IEnumerable<SKPoint> GetSnappingPoints()
        {
            yield return StartPoint;
            yield return EndPoint;
        }
    }
}
