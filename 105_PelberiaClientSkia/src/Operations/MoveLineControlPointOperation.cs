/*
 * Lets the user drag a line shape's control point, then records the change for undo and redo. The
 * constructor saves the control point's location and its detached flag before any movement, so
 * undo can return to that state. Each MouseMove shifts the point by the mouse's offset from the
 * previous event and redraws. OnFinish reads the final location and flag, then registers an undo
 * action and a redo action with the history. Both actions go through RestoreState and then call
 * their own callback.
 */
using Pelberia.Client.History;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Services;
using Pelberia.Client.Skia.Shapes.Abstraction.Line;
using Pelberia.Client.Skia.ViewModels;
using SkiaSharp;
using System;

namespace Pelberia.Client.Skia.Operations
{
    public class MoveLineControlPointOperation :
        ShapeOperation<ILineShape>
    {
        /// <summary>
        /// Holds the previous mouse position, so each move applies only the offset since the last
        /// event.
        /// </summary>
        private SKPoint _currentDraggedPosition;
        private readonly ICanvasVisualControl _visualRefresher;
        private readonly IMultiLevelHistory _history;
        private readonly Action _onFinish;
        private readonly Action _undoOnFinish;

        SKPoint _originalLocation;
        bool _originalIsDetached;

        public MoveLineControlPointOperation(ILineShape lineShape, SKPoint location, ICanvasVisualControl visualRefresher, IMultiLevelHistory history, Action onFinish, Action undoOnFinish)
            : base(lineShape)
        {
            _currentDraggedPosition = location;
            _visualRefresher = visualRefresher;
            _history = history;
            _onFinish = onFinish;
            _undoOnFinish = undoOnFinish;

            // Saved before any drag step changes the shape; the undo action restores these values.
            _originalLocation = lineShape.ControlPoint;
            _originalIsDetached = lineShape.ControlPointIsDetached;
        }

        public override void MouseMove(SKPoint location, bool isWithinClickRange, ModifierKeys modifierKeys)
        {
            // Example: previous (10,10) and current (13,8) give an offset of (3,-2), which is
            // added to the control point.
            var movePoint = location - _currentDraggedPosition;

            SelectedShape.ControlPoint += movePoint;

            _currentDraggedPosition = location;

            _visualRefresher.InvalidateVisual();
        }

        protected override void OnFinish(SKPoint? location)
        {
            base.OnFinish(location);

            var resizedShape = SelectedShape;

            var newLocation = resizedShape.ControlPoint;
            var isDetached = resizedShape.ControlPointIsDetached;

            // The first action is undo and the second is redo. Both hold resizedShape and the
            // values read at finish time.
            _history.Snapshot(() =>
            {
                RestoreState(resizedShape, _originalLocation, _originalIsDetached);
                _undoOnFinish?.Invoke();
            }, () =>
            {
                RestoreState(resizedShape, newLocation, isDetached);
                _onFinish?.Invoke();
            });

            _onFinish?.Invoke();
        }

        private void RestoreState(ILineShape shape, SKPoint controlPointLocation, bool controlPointIsDetached)
        {
            shape.ControlPoint = controlPointLocation;

            // An attached state also calls ReattachControlPoint after the location is set. A
            // detached state keeps the assigned location.
            if (!controlPointIsDetached)
            {
                shape.ReattachControlPoint();
            }

            // Unlike MouseMove, a restore invalidates layout as well as the visual.
            _visualRefresher.InvalidateVisual();
            _visualRefresher.InvalidateLayout();
        }
    }
}
