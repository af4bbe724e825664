/*
 * Resizes every selected shape by dragging one handle of the primary shape, keeping the result on
 * the canvas. The constructor records each shape's starting bounds and the primary shape's user
 * flags. Each MouseMove recomputes all new bounds from those originals and the total drag offset,
 * and applies them only if every shape succeeds. Draw paints the snap guides found by the last
 * move. OnFinish clears the guides and records an undo/redo snapshot that restores the recorded
 * bounds and flags.
 */
using SkiaSharp;
using Pelberia.Client.History;
using Pelberia.Client.Skia.Extensions;
using Pelberia.Client.Skia.Helpers;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Services;
using Pelberia.Client.Skia.Shapes.Abstraction.Line;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Client.Skia.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Client.Skia.Operations
{
    public class ResizeOperation : ShapeOperation<IResizableShape>
    {
        /// <summary>
        /// Parallel to _allOriginalBounds: index i in both arrays refers to the same shape.
        /// </summary>
        private readonly IResizableShape[] _allSelectedShapes;
        private readonly ICanvasVisualControl _visualRefresher;
        private readonly ShapePartHit _partResized;
        private readonly IMultiLevelHistory _history;
        private readonly Action _onFinish;
        private readonly Action _undoOnFinish;
        private readonly SKRect[] _allOriginalBounds;
        private readonly SKRect _originalBounds;
        private readonly SKPoint _originalLocation;
        private readonly SnappingRulers _snappingRulers;
        /// <summary>
        /// Captured from the primary shape only, but RestoreState writes these flags onto every
        /// shape in the selection.
        /// </summary>
        private readonly bool _originalIsResizedByUser;
        private readonly bool _originalIsMovedByUser;
        private float? _snappedVerticalRuler;
        private float? _snappedHorizontalRuler;

        /// <summary>
        /// Falls back to true when there is no selected shape.
        /// </summary>
        public override bool IsAlignableToGrid => SelectedShape?.IsAlignableToGrid ?? true;

        public ResizeOperation(IResizableShape selectedShape,
            IResizableShape[] allSelectedShapes,
            SKPoint location,
            SKSize canvasSize,
            SnappingRulers snappingRulers,
            ICanvasVisualControl visualRefresher,
            ShapePartHit partResized,
            IMultiLevelHistory history,
            Action onFinish,
            Action undoOnFinish) : base(selectedShape)
        {
            _originalLocation = location;
            _snappingRulers = snappingRulers;
            _allSelectedShapes = allSelectedShapes;
            _visualRefresher = visualRefresher;
            _partResized = partResized;
            _history = history;
            _onFinish = onFinish;
            _undoOnFinish = undoOnFinish;
            _allOriginalBounds = allSelectedShapes
                .Select(x => x.Bounds)
                .ToArray();
            _originalBounds = selectedShape.Bounds;
            _originalIsResizedByUser = selectedShape.IsResizedByUser;
            _originalIsMovedByUser = selectedShape.IsMovedByUser;
            // A primary shape with a non-zero rotation drops the rulers for the whole operation
            // and for every shape in it. Snapping then gets the same null rulers that holding Alt
            // passes.
            if (selectedShape is IRotatableShape { } rotatableShape
                    && !rotatableShape.ElementRotationAngle.NearEqualTo(0))
            {
                _snappingRulers = null;
            }
            CanvasSize = canvasSize;
        }

        public override void Draw(SKCanvas canvas, SKImageInfo info)
        {
            SnapPointsDrawHelper.DrawSnapGuides(canvas, _snappedVerticalRuler, _snappedHorizontalRuler);
        }

        public override void MouseMove(SKPoint location, bool isWithinClickRange, ModifierKeys modifierKeys)
        {
            // Measured from the press point rather than the previous move, so each move recomputes
            // from the original bounds and small errors don't build up.
            SKPoint dragOffset = location - _originalLocation;
            bool doNotSnap = modifierKeys.HasFlag(ModifierKeys.Alt);
            // Cleared first so that Draw shows no stale guide when this move snaps nothing or
            // fails.
            _snappedVerticalRuler = null;
            _snappedHorizontalRuler = null;
            var newBoundsList = new List<SKRect>();

            // First pass only computes. If any shape fails, the method returns before the second
            // pass, so either all shapes change or none do.
            for (int i = 0; i < _allSelectedShapes.Length; i++)
            {
                var shape = _allSelectedShapes[i];
                var originalBounds = _allOriginalBounds[i];
                var (success, newBounds, snappedVertical, snappedHorizontal) = TryResizeShape(shape, dragOffset, originalBounds, _partResized, doNotSnap);
                // Each shape overwrites these values, so the guides shown are those of the last
                // shape in the array.
                _snappedVerticalRuler = snappedVertical;
                _snappedHorizontalRuler = snappedHorizontal;
                if (!success)
                {
                    _snappedVerticalRuler = null;
                    _snappedHorizontalRuler = null;
                    return;
                }
                newBoundsList.Add(newBounds);
            }

            for (int i = 0; i < _allSelectedShapes.Length; i++)
            {
                var shape = _allSelectedShapes[i];
                var newBounds = newBoundsList[i];
                // Shapes still hold the bounds from the previous move, so the absolute target is
                // turned into a change relative to the current size and location.
                var deltaSize = newBounds.Size - shape.Bounds.Size;
                var deltaLocation = newBounds.Location - shape.Bounds.Location;
                shape.ChangeSizeBy(deltaSize.Width, deltaSize.Height, true);
                shape.MoveLocationBy(deltaLocation, true);
            }
            _visualRefresher.InvalidateVisual();
        }

        /// <summary>
        /// Returns the unrotated bounds the shape should take for this drag. It fails, with empty
        /// bounds and no guides, when the shape has no handle for the part or the rotated result
        /// leaves the canvas.
        /// </summary>
        private (bool success, SKRect newBounds, float? snappedVerticalRuler, float? snappedHorizontalRuler) TryResizeShape(IResizableShape shape, SKPoint deltaLocation, SKRect originalBounds, ShapePartHit partResized, bool doNotSnap)
        {
            SKRect bounds = originalBounds;
            double angle = (shape as IRotatableShape)?.ElementRotationAngle ?? 0;
            var correspondingPart = GetCorrespondingShapePart(shape, partResized);
            // Selectors pairs a handle point with its part. The handle's position anchors the
            // rotation of the drag offset below.
            var anchorPoint = shape.Selectors
                .FirstOrDefault(x => x.Item2 == correspondingPart)
                ?.Item1;
            if (anchorPoint == null)
            {
                return (false, SKRect.Empty, null, null);
            }

            SnappingRulers snappingRulers = doNotSnap ? null : _snappingRulers;
            float? snappedVerticalRuler = null;
            float? snappedHorizontalRuler = null;

            // Turns the screen drag into the shape's unrotated frame. The dragged handle is
            // rotated by -angle about the original center, then the handle is subtracted. At angle
            // 0 this is just deltaLocation.
            var rDeltaLocation = ((anchorPoint.Value + deltaLocation).Rotate((float)-angle, originalBounds.Middle()) - anchorPoint.Value);
            // p1 collects the shifts of the Right and Bottom edges, p2 those of the Left and Top
            // edges. A part not listed in the switch leaves both at zero, so the bounds stay
            // unchanged.
            SKPoint p1 = new SKPoint(0, 0);
            SKPoint p2 = new SKPoint(0, 0);
            switch (correspondingPart)
            {
                case ShapePartHit.Bottom:
                    // Snaps the prospective edge coordinate and adds the returned correction to
                    // the raw delta. Only the coordinate that the edge moves along is passed; the
                    // other one is zero.
                    var offset1 = SnapToGridUtilities.GetSnapOffsetForResize(snappingRulers, new SKPoint(0, originalBounds.Bottom + rDeltaLocation.Y), out _, out snappedHorizontalRuler);
                    p1.Y = rDeltaLocation.Y + offset1.Y;
                    break;
                case ShapePartHit.Right:
                    var offset2 = SnapToGridUtilities.GetSnapOffsetForResize(snappingRulers, new SKPoint(originalBounds.Right + rDeltaLocation.X, 0), out snappedVerticalRuler, out _);
                    p1.X = rDeltaLocation.X + offset2.X;
                    break;
                case ShapePartHit.Top:
                    var offset3 = SnapToGridUtilities.GetSnapOffsetForResize(snappingRulers, new SKPoint(0, originalBounds.Top + rDeltaLocation.Y), out _, out snappedHorizontalRuler);
                    p2.Y = rDeltaLocation.Y + offset3.Y;
                    break;
                case ShapePartHit.Left:
                    var offset4 = SnapToGridUtilities.GetSnapOffsetForResize(snappingRulers, new SKPoint(originalBounds.Left + rDeltaLocation.X, 0), out snappedVerticalRuler, out _);
                    p2.X = rDeltaLocation.X + offset4.X;
                    break;
                case ShapePartHit.TopLeftCorner:
                    var offset5 = SnapToGridUtilities.GetSnapOffsetForResize(snappingRulers, new SKPoint(originalBounds.Left + rDeltaLocation.X, originalBounds.Top + rDeltaLocation.Y), out snappedVerticalRuler, out snappedHorizontalRuler);
                    p2.Y = rDeltaLocation.Y + offset5.Y;
                    p2.X = rDeltaLocation.X + offset5.X;
                    break;
                case ShapePartHit.TopRightCorner:
                    var offset6 = SnapToGridUtilities.GetSnapOffsetForResize(snappingRulers, new SKPoint(originalBounds.Right + rDeltaLocation.X, originalBounds.Top + rDeltaLocation.Y), out snappedVerticalRuler, out snappedHorizontalRuler);
                    p2.Y = rDeltaLocation.Y + offset6.Y;
                    p1.X = rDeltaLocation.X + offset6.X;
                    break;
                case ShapePartHit.BottomLeftCorner:
                    var offset7 = SnapToGridUtilities.GetSnapOffsetForResize(snappingRulers, new SKPoint(originalBounds.Left + rDeltaLocation.X, originalBounds.Bottom + rDeltaLocation.Y), out snappedVerticalRuler, out snappedHorizontalRuler);
                    p1.Y = rDeltaLocation.Y + offset7.Y;
                    p2.X = rDeltaLocation.X + offset7.X;
                    break;
                case ShapePartHit.BottomRightCorner:
                    var offset8 = SnapToGridUtilities.GetSnapOffsetForResize(snappingRulers, new SKPoint(originalBounds.Right + rDeltaLocation.X, originalBounds.Bottom + rDeltaLocation.Y), out snappedVerticalRuler, out snappedHorizontalRuler);
                    p1.Y = rDeltaLocation.Y + offset8.Y;
                    p1.X = rDeltaLocation.X + offset8.X;
                    break;
            }

            // Clamps each edge on its own against the original size. Example: width 100 with
            // minimum width 20 gives p1.X >= -80 and p2.X <= 80.
            if (shape.MinSize != SKSize.Empty)
            {
                p1.X = Math.Max(p1.X, shape.MinSize.Width - originalBounds.Width);
                p2.X = Math.Min(p2.X, originalBounds.Width - shape.MinSize.Width);
                p1.Y = Math.Max(p1.Y, shape.MinSize.Height - originalBounds.Height);
                p2.Y = Math.Min(p2.Y, originalBounds.Height - shape.MinSize.Height);
            }

            // Applies the edge shifts to the original rectangle, still in unrotated coordinates.
            bounds = new SKRect(bounds.Left + p2.X, bounds.Top + p2.Y, bounds.Right + p1.X, bounds.Bottom + p1.Y);
            var boundsMiddle = bounds.Middle();
            // Resizing moved the center. Rotating the new center about the old center and shifting
            // by the difference places the rotated shape where the drag put it, instead of
            // pivoting it around its new center. At angle 0 the offset is zero.
            var rotatedMiddle = boundsMiddle.Rotate((float)angle, originalBounds.Middle());
            var rotationOffset = rotatedMiddle - boundsMiddle;
            bounds.Offset(rotationOffset);

            // Axis-aligned box of the rotated result. It must lie within 0..CanvasSize on both
            // axes.
            var boundingRect = bounds.Rotate((float)angle, bounds.Middle());
            if (boundingRect.Left < 0
                || boundingRect.Top < 0
                || boundingRect.Right > CanvasSize.Width
                || boundingRect.Bottom > CanvasSize.Height)
            {
                return (false, SKRect.Empty, null, null);
            }

            return (true, bounds, snappedVerticalRuler, snappedHorizontalRuler);
        }

        /// <summary>
        /// Lines only have two end handles. Top, Left and BottomLeft map to the TopLeftCorner end,
        /// and Top-right, Right and Bottom map to the BottomRightCorner end. Every other part, and
        /// every non-line shape, keeps the part as hit.
        /// </summary>
        private static ShapePartHit GetCorrespondingShapePart(IShape shape, ShapePartHit partResized)
        {
            if (shape is ILineShape)
            {
                return partResized switch
                {
                    ShapePartHit.Top or ShapePartHit.BottomLeftCorner or ShapePartHit.Left => ShapePartHit.TopLeftCorner,
                    ShapePartHit.TopRightCorner or ShapePartHit.Right or ShapePartHit.Bottom => ShapePartHit.BottomRightCorner,
                    _ => partResized
                };
            }
            return partResized;
        }

        /// <summary>
        /// Chooses the cursor from the part hit on the primary shape. Parts not listed get the
        /// arrow.
        /// </summary>
        public override SkiaCursorType GetCursor()
        {
            SkiaCursorType cursor = SkiaCursorType.Arrow;
            switch (_partResized)
            {
                case ShapePartHit.Right or ShapePartHit.Left:
                    cursor = SkiaCursorType.ResizeHorizontal;
                    break;
                case ShapePartHit.Top or ShapePartHit.Bottom:
                    cursor = SkiaCursorType.ResizeVertical;
                    break;
                case ShapePartHit.TopRightCorner or ShapePartHit.BottomLeftCorner:
                    cursor = SkiaCursorType.ResizeDiagonalRight;
                    break;
                case ShapePartHit.TopLeftCorner or ShapePartHit.BottomRightCorner or ShapePartHit.ControlPoint:
                    cursor = SkiaCursorType.ResizeDiagonalLeft;
                    break;
            }
            return cursor;
        }

        protected override void OnFinish(SKPoint? location)
        {
            // Cleared so Draw stops showing guides once the drag ends.
            _snappedVerticalRuler = null;
            _snappedHorizontalRuler = null;
            base.OnFinish(location);
            var shape = SelectedShape;
            // Read after base.OnFinish, so the redo state is whatever bounds the last successful
            // move left.
            var allNewBounds = _allSelectedShapes.Select(x => x.Bounds).ToArray();
            var newIsResizedByUser = shape.IsResizedByUser;
            var newIsMovedByUser = shape.IsMovedByUser;
            // Both closures replay the whole state absolutely rather than as deltas. Each then
            // calls the matching callback, as the live finish does below with _onFinish.
            _history.Snapshot(undo: () =>
            {
                RestoreState(_allOriginalBounds, _originalIsResizedByUser, _originalIsMovedByUser);
                _undoOnFinish();
            },
            redo: () =>
            {
                RestoreState(allNewBounds, newIsResizedByUser, newIsMovedByUser);
                _onFinish();
            });
            _onFinish();
            _visualRefresher.InvalidateVisual();
        }

        /// <summary>
        /// Sets each shape's bounds directly from the array, which must match _allSelectedShapes by
        /// index, and gives every shape the same two flags.
        /// </summary>
        private void RestoreState(SKRect[] allBounds, bool isResizedByUser, bool isMovedByUser)
        {
            for (int i = 0; i < _allSelectedShapes.Length; i++)
            {
                var shape = _allSelectedShapes[i];
                shape.SetBounds(allBounds[i]);
                shape.IsResizedByUser = isResizedByUser;
                shape.IsMovedByUser = isMovedByUser;
            }
            _visualRefresher.InvalidateVisual();
            _visualRefresher.InvalidateLayout();
        }
    }
}
