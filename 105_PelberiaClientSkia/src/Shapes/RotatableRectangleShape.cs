/*
 * Adds rotation to rectangle shapes, storing the angle in degrees in the configuration and turning
 * about the centre of Bounds, which itself stays unrotated. Drawing applies the rotation to the
 * canvas, hit tests turn the pointer back by the same angle, and the bounding box and selectable
 * points are mapped forward into canvas coordinates. A rotator handle sits above the top edge, and
 * grabbing it starts a RotateOperation instead of a resize. While the angle is not near zero the
 * snapping box is empty.
 */
using System;
using System.Linq;
using SkiaSharp;
using Pelberia.Client.History;
using Pelberia.Client.Skia.Extensions;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Operations;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Skia.Shapes
{
    public abstract class RotatableRectangleShape<TConfiguration> : RectangleShape<TConfiguration>, IRotatableShape
        where TConfiguration : class, IRotatableRectangleBaseConfiguration
    {
        private const float RotatorControlSize = 20;
        private const float RotatorControlVerticalOffset = 30;
        
        private readonly Layout.Shadow _shadow = new Layout.Shadow(new SKPoint(0, 0), new SKPoint(3, 3), new SKColor(0, 0, 0, 200));
        
        protected RotatableRectangleShape(TConfiguration config, Guid id) : base(config, id)
        {
        }
        
        public override Layout.Shadow BorderShadow => _shadow;
        
        public override SKRect GetSnappingBox()
        {
            if (!ElementRotationAngle.NearEqualTo(0))
                return SKRect.Empty;
            
            return base.GetSnappingBox();
        }

        public override System.Collections.Generic.IEnumerable<Tuple<SKPoint, ShapePartHit>> Selectors
        {
            get
            {
                // The handle sits 40 units above the top edge (10 plus the 30 offset), centred
                // horizontally. With Top at 100 it lands at y 60, before any rotation is applied.
                var controlPoint = new SKPoint(Bounds.MidX, Bounds.Top - 10 - RotatorControlVerticalOffset);

                return base.Selectors.Append(new Tuple<SKPoint, ShapePartHit>(controlPoint, ShapePartHit.Rotator));
            }
        }
        
        public double ElementRotationAngle
        {
            get => Configuration.ElementRotationAngle;
            set
            { 
                Configuration.ElementRotationAngle = value; 
                this.RaisePropertyChanged();
            }
        }

        public override IShapeOperation BeginResize(IResizableShape[] selectedShapes, SKPoint location, SKSize canvasSize, SnappingRulers snappingRulers, ICanvasVisualControl dragDropView,
            ShapePartHit partResized, IMultiLevelHistory history, Action onFinish, Action undoOnFinish)
        {
            // Only selected shapes that are rotatable take part in the rotation, and the rest of
            // the selection is left out of the operation.
            if (partResized == ShapePartHit.Rotator)
            {
                var rotatableShapes = selectedShapes.OfType<IRotatableShape>().ToArray();
                return new RotateOperation(this, rotatableShapes, canvasSize, dragDropView, history, onFinish, undoOnFinish);
            }
            
            return base.BeginResize(selectedShapes, location, canvasSize, snappingRulers, dragDropView, partResized, history, onFinish, undoOnFinish);
        }
        
        public sealed override void Draw(SKCanvas canvas, SKImageInfo info, bool isEditing)
        {
            // Save pairs with the Restore below, so the rotation applies only to this shape's
            // drawing.
            canvas.Save();
            
            // Pivots on the centre of Bounds, the same pivot used by GetBoundingBox and
            // GetSelectablePoints.
            var matrix = SKMatrix.CreateRotationDegrees(Convert.ToSingle(ElementRotationAngle), Bounds.MidX, Bounds.MidY);
            
            canvas.Concat(ref matrix);
            
            base.Draw(canvas, info, isEditing);
            
            canvas.Restore();
        }

        public override SKRect GetBoundingBox()
        {
            if (!ElementRotationAngle.NearEqualTo(0))
            {
                // MapRect returns the axis-aligned box around the rotated rectangle. A 100 by 50
                // rectangle at 90 degrees gives a 50 by 100 box with the same centre, and a 100
                // square at 45 degrees grows to about 141 on each side.
                var matrix = SKMatrix.CreateRotationDegrees(Convert.ToSingle(ElementRotationAngle), Bounds.MidX, Bounds.MidY);
                
                return matrix.MapRect(Bounds);
            }
            
            return Bounds;
        }
        
        public override bool HitTest(SKPoint location, out ShapePartHit partHit)
        {
            if (!ElementRotationAngle.NearEqualTo(0))
            {
                // Turning the point by the negative angle moves it into the unrotated frame of
                // Bounds, where the base test works.
                var rotatedLocation = location.Rotate(-Convert.ToSingle(ElementRotationAngle), Bounds.Middle());
                return base.HitTest(rotatedLocation, out partHit);
            }
         
            return base.HitTest(location, out partHit);
        }

        protected override void DrawSelector(SKCanvas canvas, SKPoint location, ShapePartHit partHit)
        {
            if (partHit == ShapePartHit.Rotator)
            {
                using (var selectorPaint = new SKPaint())
                {
                    selectorPaint.IsAntialias = true;
                   
                    using (var path = new SKPath())
                    {
                        selectorPaint.IsStroke = true;
                        
                        // The 20 by 20 rectangle is centred on the location. The arc starts at 90
                        // degrees and sweeps 270, leaving a quarter of the circle open.
                        path.AddArc(SKRect.Create(location.X - 10, location.Y - 10, RotatorControlSize, RotatorControlSize), 90, 270);
                        
                        int arrowSize = 3;
                        
                        // From the end of the arc, these relative moves trace a triangular
                        // arrowhead 6 units wide and 3 deep, then return to their starting point.
                        path.RLineTo(arrowSize, 0);
                        path.RLineTo(-arrowSize, arrowSize);
                        path.RLineTo(-arrowSize, -arrowSize);
                        path.RLineTo(arrowSize, 0);
                        
                        // The wide border stroke goes first and the thin fill stroke over it,
                        // giving an outlined arrow.
                        selectorPaint.StrokeWidth = 5;
                        selectorPaint.Color = SelectorColorBorder;
                        canvas.DrawPath(path, selectorPaint);
                        
                        selectorPaint.StrokeWidth = 2;
                        selectorPaint.Color = SelectorColorFill;
                        canvas.DrawPath(path, selectorPaint);
                    }
                }
            }
            else
            {
                base.DrawSelector(canvas, location, partHit);
            }
        }
        
        protected override bool SelectorHitTest(SKPoint selectorCenter, ShapePartHit selectorPart, SKPoint locationToCheck)
        {
            if (selectorPart == ShapePartHit.Rotator)
            {
                // A distance strictly below 10 matches the 10-unit radius of the drawn arc.
                return selectorCenter.GetDistance(locationToCheck) < 10;
            }
            
            return base.SelectorHitTest(selectorCenter, selectorPart, locationToCheck);
        }
        
        public override System.Collections.Generic.IEnumerable<SKPoint> GetSelectablePoints()
        {
            // Maps the unrotated base points into canvas coordinates, and at angle 0 the matrix
            // leaves them unchanged.
            var matrix = SKMatrix.CreateRotationDegrees(Convert.ToSingle(ElementRotationAngle), Bounds.MidX, Bounds.MidY);
            return base.GetSelectablePoints().Select(p => matrix.MapPoint(p));
        }
    }
}
