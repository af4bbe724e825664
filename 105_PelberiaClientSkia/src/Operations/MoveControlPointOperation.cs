/*
 * Drags a shape's control point and records the move in the history. Each mouse move shifts the
 * point by the pointer's offset since the previous move. On release the point may be reattached,
 * and then a single undo/redo snapshot is taken that holds the starting and final position and
 * detached flag.
 */
using SkiaSharp;
using Pelberia.Client.Skia.Helpers;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Services;
using Pelberia.Client.Skia.Shapes.Abstraction.Line;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Client.History;
using System;

namespace Pelberia.Client.Skia.Operations;

public class MoveControlPointOperation : ShapeOperation<IShapeWithControlPoint>
{
    public MoveControlPointOperation(IShapeWithControlPoint lineShape, SkiaSharp.SKPoint location, ICanvasVisualControl visualRefresher, IMultiLevelHistory history, Action onFinish, Action undoOnFinish)
        : base(lineShape)
    {
        _visualRefresher = visualRefresher;
        _history = history;
        _onFinish = onFinish;
        _undoOnFinish = undoOnFinish;
        _currentDraggedPosition = location;
        _originalLocation = lineShape.ControlPoint;
        _originalIsDetached = lineShape.ControlPointIsDetached;
    }

    /// <summary>
    /// With no selected shape, the operation reports itself as alignable.
    /// </summary>
    public override bool IsAlignableToGrid => SelectedShape?.IsAlignableToGrid ?? true;

    public override void MouseMove(SkiaSharp.SKPoint location, bool isWithinClickRange, ModifierKeys modifierKeys)
    {
        // The offset is incremental: moving the pointer from (10,10) to (15,12) shifts the control
        // point by (5,2), and the stored position then becomes (15,12).
        var locationDifference = location - _currentDraggedPosition;
        SelectedShape.ControlPoint += locationDifference;
        _currentDraggedPosition = location;
        _visualRefresher.InvalidateVisual();
    }

    protected override void OnFinish(SkiaSharp.SKPoint? location)
    {
        if (location != null)
        {
            // Releasing inside the bounds of a shape that is not a line puts the control point
            // back into its attached state.
            if (SelectedShape.Bounds.Contains(location.Value) && SelectedShape is not ILineShape)
            {
                SelectedShape.ReattachControlPoint();
                _visualRefresher.InvalidateVisual();
            }
        }

        base.OnFinish(location);

        // Read after base.OnFinish and any reattach, so the redo state is the final one. The
        // closures capture these locals, not live shape values.
        var resizedShape = SelectedShape;
        var newLocation = resizedShape.ControlPoint;
        var isDetached = resizedShape.ControlPointIsDetached;

        _history.Snapshot(
            undo: () =>
            {
                RestoreState(resizedShape, _originalLocation, _originalIsDetached);
                _undoOnFinish?.Invoke();
            },
            redo: () =>
            {
                RestoreState(resizedShape, newLocation, isDetached);
                _onFinish?.Invoke();
            });

        _onFinish?.Invoke();
    }

    private void RestoreState(IShapeWithControlPoint shape, SkiaSharp.SKPoint controlPointLocation, bool controlPointIsDetached)
    {
        shape.ControlPoint = controlPointLocation;
        // Detached points keep the stored coordinates; attached ones are also passed to
        // ReattachControlPoint after the coordinates are set.
        if (!controlPointIsDetached)
        {
            shape.ReattachControlPoint();
        }
        _visualRefresher.InvalidateVisual();
        _visualRefresher.InvalidateLayout();
    }

    private ICanvasVisualControl _visualRefresher;
    private IMultiLevelHistory _history;
    private readonly SkiaSharp.SKPoint _originalLocation;
    private readonly bool _originalIsDetached;
    protected Action _onFinish;
    protected Action _undoOnFinish;
    private SkiaSharp.SKPoint _currentDraggedPosition;
}
