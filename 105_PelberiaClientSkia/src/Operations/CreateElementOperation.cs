/*
 * Creates a sized shape by press-and-drag. The constructor places the new shape at the press point
 * and adds it to the shared shape list right away. Each mouse move snaps the pointer to the
 * snapping points, ignores movement until a minimum distance is passed, and then resizes the shape
 * so it spans from the press point to the pointer. On finish, a shape that was really dragged gets
 * a history entry that can remove and re-add it. A press that never passed the threshold takes the
 * shape back out and raises the cancel callback.
 */
using System;
using System.Collections.Generic;
using SkiaSharp;
using Pelberia.Client.History;
using Pelberia.Client.Skia.Helpers;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Services;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Client.Skia.Utilities;

namespace Pelberia.Client.Skia.Operations
{
    public class CreateElementOperation<TShape> : ShapeOperation<TShape> where TShape : IResizableShape
    {
        /// <summary>
        /// Fixed anchor for every resize; the drag delta is always measured from this press point.
        /// </summary>
        private readonly SKPoint _originalLocation;
        private readonly IList<IShape> _shapes;
        private readonly SnappingRulers _snappingRulers;
        protected readonly ICanvasVisualControl _visualRefresher;
        private readonly IMultiLevelHistory _history;
        /// <summary>
        /// Becomes true once the drag passes MinimumDistance and never goes back; OnFinish uses it
        /// to choose between keeping the shape and cancelling it.
        /// </summary>
        protected bool _initiatedOperation;
        private readonly Action? _onFinish;
        private readonly Action? _undoOnFinish;
        private readonly Action? _onCancelled;
        private float? _snappedVerticalRuler;
        private float? _snappedHorizontalRuler;

        /// <summary>
        /// Drag distance in pixels that must be passed before sizing starts, so a plain click does
        /// not create a tiny shape.
        /// </summary>
        protected virtual double MinimumDistance => 18f;

        /// <summary>
        /// Puts the new shape on the canvas at the press point; the drag then sizes it.
        /// </summary>
        public CreateElementOperation(TShape shapeToConstruct, SKPoint location, IList<IShape> shapes, SnappingRulers snappingRulers, ICanvasVisualControl visualRefresher, IMultiLevelHistory history, Action? onFinish = null, Action? undoOnFinish = null, Action? onCancelled = null)
            : base(shapeToConstruct)
        {
            _originalLocation = location;
            _shapes = shapes;
            _snappingRulers = snappingRulers;
            _visualRefresher = visualRefresher;
            _history = history;
            _onFinish = onFinish;
            _undoOnFinish = undoOnFinish;
            _onCancelled = onCancelled;

            // Adding the shape here makes it part of the canvas during the drag; OnFinish must
            // remove it again if the operation is cancelled.
            shapeToConstruct.MoveLocationTo(location, false);
            _shapes.Add(shapeToConstruct);
        }

        public override void Draw(SKCanvas canvas, SKImageInfo info)
        {
            SnapPointsDrawHelper.DrawSnapGuides(canvas, _snappedVerticalRuler, _snappedHorizontalRuler);
        }

        public override void MouseMove(SKPoint location, bool isWithinClickRange, ModifierKeys modifierKeys)
        {
            _snappedVerticalRuler = null;
            _snappedHorizontalRuler = null;

            // Holding Alt turns snapping off for this move.
            var isAlignableToGrid = !modifierKeys.HasFlag(ModifierKeys.Alt);

            var snappingPoints = _snappingRulers?.SnappingPoints ?? [];
            var snappedLocation = SnapToGridUtilities.AlignLocationToShapesIfEnabled(isAlignableToGrid, location, snappingPoints);

            // Guide lines are drawn only when snapping actually moved the point; both fields were
            // cleared above, so stale guides disappear.
            if (isAlignableToGrid && snappedLocation != location)
            {
                _snappedVerticalRuler = snappedLocation.X;
                _snappedHorizontalRuler = snappedLocation.Y;
            }

            location = snappedLocation;

            var delta = location - _originalLocation;

            if (!_initiatedOperation)
            {
                // Example: a delta of (10,10) is about 14.1 pixels, below 18, so nothing happens;
                // a delta of (15,12) is about 19.2 pixels and starts the operation.
                if (Math.Sqrt(delta.X * delta.X + delta.Y * delta.Y) < MinimumDistance)
                {
                    return;
                }

                _initiatedOperation = true;
            }

            // A too-small offset is pushed out to the minimum size while keeping its direction.
            // For example, with MinSize.Width 20, a delta.X of -5 becomes -20. A delta.X of 0
            // counts as positive and becomes +20.
            if (Math.Abs(delta.X) < SelectedShape.MinSize.Width)
            {
                delta.X = (delta.X < 0 ? -1 : 1) * SelectedShape.MinSize.Width;
            }

            if (Math.Abs(delta.Y) < SelectedShape.MinSize.Height)
            {
                delta.Y = (delta.Y < 0 ? -1 : 1) * SelectedShape.MinSize.Height;
            }

            if (SelectedShape.ShouldNormalize)
            {
                // Re-anchors the bounds origin at the press point before resizing, so the size
                // change is always computed from the same origin.
                SelectedShape.MoveLocationBy(_originalLocation - SelectedShape.Bounds.Location, false);
            }

            // Passing the difference between the delta and the current size makes the size follow
            // the drag offset instead of adding up over moves. For example, a width of 20 and a
            // delta.X of 50 change the width by 30.
            SelectedShape.ChangeSizeBy(delta.X - SelectedShape.Bounds.Width, delta.Y - SelectedShape.Bounds.Height, false);
            if (SelectedShape.ShouldNormalize)
            {
                SelectedShape.Normalize();
            }

            _visualRefresher.InvalidateVisual();
        }

        public override SkiaCursorType GetCursor()
        {
            return SkiaCursorType.Cross;
        }

        protected override void OnFinish(SKPoint? location)
        {
            base.OnFinish(location);

            if (_initiatedOperation)
            {
                _onFinish?.Invoke();
                _visualRefresher.InvalidateVisual();
                var shape = SelectedShape;
                // The index is recorded now so that re-adding the shape later puts it back at the
                // same depth in the list.
                var shapeIndex = _shapes.IndexOf(shape);
                _history.Snapshot(
                    () =>
                    {
                        _shapes.Remove(shape);
                        _undoOnFinish?.Invoke();
                    },
                    () =>
                    {
                        // If the list has shrunk since the snapshot, the shape is appended at the
                        // end.
                        if (shapeIndex < _shapes.Count)
                        {
                            _shapes.Insert(shapeIndex, shape);
                        }
                        else
                        {
                            _shapes.Add(shape);
                        }

                        _onFinish?.Invoke();
                    });
            }
            else
            {
                // The drag never started, so the shape that the constructor added is taken out
                // again.
                _shapes.Remove(SelectedShape);
                _onCancelled?.Invoke();
            }
        }
    }
}
