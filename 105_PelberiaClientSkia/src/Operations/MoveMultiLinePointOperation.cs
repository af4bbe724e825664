/*
 * Drags one indexed point of a multi-point shape, optionally snapping it to rulers, and records
 * the change as an undoable step. Movement is measured from the pointer position at the start, not
 * from the previous move, and is applied to the point's starting value. Draw shows the snap guides
 * found during the last move. On release, the final point is stored together with the original one
 * in a history snapshot.
 */
using Pelberia.Client.Skia.Services;
using Pelberia.Client.Skia.Utilities;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Client.Skia.Helpers;
using Pelberia.Client.Skia.Primitives;
using SkiaSharp;
using Pelberia.Client.History;
using System;

namespace Pelberia.Client.Skia.Operations;

public class MoveMultiLinePointOperation : ShapeOperation<IShapeWithMultiPoints>
{
    private int _pointIndex;
    private ICanvasVisualControl _visualRefresher;
    private ShapePartHit _partResized;
    private IMultiLevelHistory _history;
    private readonly SKPoint _originalLocation;
    /// <summary>
    /// Null when the point had no stored value at the start; undo then reattaches the point instead
    /// of setting coordinates.
    /// </summary>
    private readonly SKPoint? _originalPoint;
    private readonly SnappingRulers? _snappingRulers;
    private float? _snappedVerticalRuler;
    private float? _snappedHorizontalRuler;
    protected Action _onFinish;
    protected Action _undoOnFinish;

    public MoveMultiLinePointOperation(IShapeWithMultiPoints lineShape, int pointIndex, SKPoint location,
        SnappingRulers? snappingRulers,
        ICanvasVisualControl visualRefresher, ShapePartHit partResized, IMultiLevelHistory history, Action onFinish, Action undoOnFinish)
        : base(lineShape)
    {
        _pointIndex = pointIndex;
        _visualRefresher = visualRefresher;
        _partResized = partResized;
        _history = history;
        _onFinish = onFinish;
        _undoOnFinish = undoOnFinish;
        _originalLocation = location;
        _originalPoint = lineShape.Points[_pointIndex];
        _snappingRulers = snappingRulers;
    }

    public override bool IsAlignableToGrid => SelectedShape?.IsAlignableToGrid ?? true;

    public override void Draw(SKCanvas canvas, SKImageInfo info)
    {
        SnapPointsDrawHelper.DrawSnapGuides(canvas, _snappedVerticalRuler, _snappedHorizontalRuler);
    }

    public override void MouseMove(SKPoint location, bool isWithinClickRange, ModifierKeys modifierKeys)
    {
        // Cleared on every move so the guides vanish once the new position no longer snaps.
        _snappedVerticalRuler = null;
        _snappedHorizontalRuler = null;
        var locationDifference = location - _originalLocation;
        var disableSnap = modifierKeys.HasFlag(ModifierKeys.Alt);
        // Example: press at (100,100) on a point at (90,95), then move to (110,104). The
        // difference is (10,4), giving a new point of (100,99) before snapping. A null original
        // point falls back to the press position.
        var newPoint = (_originalPoint ?? _originalLocation) + locationDifference;
        // Snapping applies only when dragging the point itself and only when rulers were given;
        // holding Alt turns it off.
        if (_partResized == ShapePartHit.MultilinePoint && _snappingRulers != null && !disableSnap)
        {
            var snapOffset = SnapToGridUtilities.GetSnapOffsetForResize(_snappingRulers, newPoint,
                out _snappedVerticalRuler, out _snappedHorizontalRuler);
            newPoint += snapOffset;
        }
        SelectedShape.SetPoint(_pointIndex, newPoint);
        _visualRefresher.InvalidateVisual();
    }

    protected override void OnFinish(SKPoint? location)
    {
        base.OnFinish(location);
        var resizedShape = SelectedShape;
        // Captured after base.OnFinish so redo replays the final, snapped position; if it is null,
        // redo reattaches the point instead.
        SKPoint? newPoint = resizedShape.Points[_pointIndex];

        _history.Snapshot(
            undo: () =>
            {
                RestoreState(resizedShape, _originalPoint);
                _undoOnFinish?.Invoke();
            },
            redo: () =>
            {
                RestoreState(resizedShape, newPoint);
                _onFinish?.Invoke();
            });

        _onFinish?.Invoke();
        _visualRefresher.InvalidateVisual();
    }

    private void RestoreState(IShapeWithMultiPoints shape, SKPoint? point)
    {
        if (point.HasValue)
        {
            shape.SetPoint(_pointIndex, point.Value);
        }
        else
        {
            // A null value stands for an attached point, so the shape is asked to reattach it
            // rather than given coordinates.
            shape.ReattachPoint(_pointIndex);
        }
        _visualRefresher.InvalidateVisual();
        _visualRefresher.InvalidateLayout();
    }
}
