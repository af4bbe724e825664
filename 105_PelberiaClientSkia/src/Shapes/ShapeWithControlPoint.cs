/*
 * Builds rotatable shapes whose outline comes from a subclass path and that carry a control point
 * the user can drag. The point is stored in the configuration. While it is null, the point follows
 * the centre of Bounds and counts as attached, and setting a value detaches it. Dragging its
 * handle starts a MoveControlPointOperation, and double-clicking a detached point clears it again.
 * Content drawing and inside hit tests both use GetShapePath, and the hit test goes through an
 * integer region built from the filled path.
 */
using System;
using System.Linq;
using SkiaSharp;
using Pelberia.Client.History;
using Pelberia.Client.Skia.Extensions;
using Pelberia.Client.Skia.Helpers;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Operations;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Skia.Shapes
{
    public abstract class ShapeWithControlPoint<TConfiguration>
        : RotatableRectangleShape<TConfiguration>, IShapeWithControlPoint
        where TConfiguration : class, IRotatableRectangleBaseConfiguration, IShapeConfigurationWithControlPoint
    {
        protected abstract SKPath GetShapePath();

        protected ShapeWithControlPoint(TConfiguration configuration, Guid id) : base(configuration, id)
        {
        }

        public override System.Collections.Generic.IEnumerable<Tuple<SKPoint, ShapePartHit>> Selectors
        {
            get
            {
                return base.Selectors.Append(new Tuple<SKPoint, ShapePartHit>(ControlPoint, ShapePartHit.ControlPoint));
            }
        }

        public bool ControlPointIsDetached => Configuration.ControlPoint.HasValue;

        public void ReattachControlPoint()
        {
            Configuration.ControlPoint = null;
        }

        protected override bool SelectorHitTest(SKPoint selectorCenter, ShapePartHit selectorPart, SKPoint locationToCheck)
        {
            if (selectorPart == ShapePartHit.ControlPoint)
            {
                // Rotating by the positive angle reverses the inverse rotation that HitTest
                // applies, so the check compares against ControlPoint in canvas coordinates.
                var rotatedLocationToCheck = locationToCheck.Rotate(Convert.ToSingle(ElementRotationAngle), Bounds.Middle());

                return base.SelectorHitTest(selectorCenter, selectorPart, rotatedLocationToCheck);
            }

            return base.SelectorHitTest(selectorCenter, selectorPart, locationToCheck);
        }

        protected override void DrawSelector(SKCanvas canvas, SKPoint location, ShapePartHit partHit)
        {
            if (partHit == ShapePartHit.ControlPoint)
            {
                // Under the canvas rotation that Draw applies, pre-rotating by the negative angle
                // puts the handle on screen at ControlPoint itself.
                var rotatedLocation = location.Rotate(-Convert.ToSingle(ElementRotationAngle), Bounds.Middle());
                
                base.DrawSelector(canvas, rotatedLocation, partHit);

                return;
            }

            base.DrawSelector(canvas, location, partHit);
        }

        public override void DrawContent(SKCanvas canvas, SKPaint paint, bool isEditing)
        {
            using var path = GetShapePath();
            
            canvas.DrawPath(path, paint);
            
            using var borderPaint = BorderPaint;
            
            // Skipped so that a zero width does not draw as a Skia hairline.
            if (borderPaint.StrokeWidth > 0)
            {
                canvas.DrawPath(path, borderPaint);    
            }
        }

        public virtual SKPoint ControlPoint
        {
            // The default is the centre of Bounds, recomputed on each read. Bounds at (10, 20)
            // sized 100 by 60 gives (60, 50), and this default moves with the shape until a value
            // is set.
            get => Configuration.ControlPoint ?? Bounds.Location + new SKPoint(Bounds.Width / 2f, Bounds.Height / 2f);
            set
            {
                Configuration.ControlPoint = value;
                this.RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Gives the control point in the unrotated frame of Bounds.
        /// </summary>
        public SKPoint InverseRotatedControlPoint => ControlPoint.Rotate(-Convert.ToSingle(ElementRotationAngle), Bounds.Middle());

        public override IShapeOperation BeginResize(IResizableShape[] selectedShapes, SKPoint location, SKSize canvasSize, SnappingRulers snappingRulers,
            ICanvasVisualControl dragDropView, ShapePartHit partResized, IMultiLevelHistory history, Action onFinish, Action undoOnFinish)
        {
            if (partResized == ShapePartHit.ControlPoint)
            {
                return new MoveControlPointOperation(this, location, dragDropView, history, onFinish, undoOnFinish);
            }
            
            return base.BeginResize(selectedShapes, location, canvasSize, snappingRulers, dragDropView, partResized, history, onFinish, undoOnFinish);
        }

        public override bool OnMousePressedDoubleClick(MouseEventData eventData)
        {
            // Returns true to report the double-click as handled. An attached point, or a click
            // out of range, goes to the base handler.
            if (ControlPointIsDetached && eventData.Location.IsWithinClickRange(ControlPoint))
            {
                ReattachControlPoint();
                return true;
            }
            
            return base.OnMousePressedDoubleClick(eventData);
        }

        protected override ShapePartHit ContentHitTest(SKPoint location)
        {
            using var region = GetShapeRegion();

            // The casts truncate toward zero, so 12.9 tests pixel 12 and -0.5 tests pixel 0.
            if (region.Contains((int)location.X, (int)location.Y))
            {
                return ShapePartHit.Inside;
            }

            return ShapePartHit.None;
        }
        
        private SKRegion GetShapeRegion()
        {
            using var path = GetShapePath();
    
            // Without a path the region is empty and no point counts as inside.
            if (path == null)
                return new SKRegion();
            
            using var fillPathStrock = new SKPath();

            using var borderPaint = BorderPaint;
            
            // With stroke turned off, GetFillPath yields the filled area of the path. SetPath then
            // turns it into a pixel region that the caller owns and disposes.
            borderPaint.StrokeWidth = 1;
            borderPaint.IsStroke = false; 
            borderPaint.GetFillPath(path, fillPathStrock);

            var region = new SKRegion();
            region.SetPath(fillPathStrock);

            return region;
        }
    }
}
