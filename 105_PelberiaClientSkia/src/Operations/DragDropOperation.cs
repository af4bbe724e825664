/*
 * Drags one or more selected shapes together, keeping the pointer at a fixed offset from the
 * primary shape's centre. The constructor records each shape's starting location and user-moved
 * flag. Each MouseMove works out a delta, snaps it to rulers unless Alt is held, clamps it against
 * the canvas edges and moves every shape by it. OnFinish records the final states and, when every
 * shape reached Moving, pushes an undo/redo pair onto the history that replays the recorded
 * states. Draw renders guides for the rulers matched on the last move.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Pelberia.Client.History;
using Pelberia.Client.Skia.Extensions;
using Pelberia.Client.Skia.Helpers;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Services;
using Pelberia.Client.Skia.Shapes.Abstraction.Line;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Client.Skia.Utilities;

using SkiaSharp;

namespace Pelberia.Client.Skia.Operations;

public class DragDropOperation : ShapeOperation<IDraggableShape>, IMultiSelectShapeOperation
{
    protected IList<IDraggableShape> _selectedShapes;
    protected readonly ICanvasVisualControl _visualRefresher;
    protected readonly INativeHost _platformService;
    protected readonly IMultiLevelHistory _history;
    protected readonly bool _allowCanvasOverflow;
    protected readonly Action<bool> _onFinish;
    protected readonly Action _undoOnFinish;
    protected readonly Action _redoOnFinish;
    /// <summary>
    /// Each shape's location and user-moved flag as they were before any movement; undo writes
    /// these back.
    /// </summary>
    protected readonly ShapeLocationState[] _originalStates;
    protected bool _mouseMoved = false;
    protected bool _dragDropInitiated = false;

    public IList<IDraggableShape> SelectedShapes => this._selectedShapes;

    /// <summary>
    /// Filled in OnFinish with the final locations and flags; redo writes these back.
    /// </summary>
    private ShapeLocationState[] _newStates;
    /// <summary>
    /// Bounds the primary shape is given on the first move beyond the click range; null means no
    /// such adjustment.
    /// </summary>
    private readonly SKRect? _alignedBoundsOnMove;
    private readonly SnappingRulers? _snappingRulers;
    /// <summary>
    /// Vector from the primary shape's centre to the pointer. Keeping it fixed stops the shape's
    /// centre from jumping to the pointer.
    /// </summary>
    private SKPoint _originalOffset;
    /// <summary>
    /// This field and the next three hold the primary shape's bounds and offset before and after
    /// the one-time alignment. Undo and redo replay them only when _wasAdjustedWhenMoved is set.
    /// </summary>
    private SKRect _oldBounds;
    private SKPoint _oldOriginalOffset;
    private SKRect _newBounds;
    private SKPoint _newOriginalOffset;
    private bool _wasAdjustedWhenMoved = false;
    /// <summary>
    /// Ruler positions matched by the last snap, or null when none matched; Draw reads both.
    /// </summary>
    private float? _snappedVerticalRuler = null;
    private float? _snappedHorizontalRuler = null;

    public DragDropOperation(
         IDraggableShape selectedShape,
         IEnumerable<IDraggableShape> selectedShapes,
         SKPoint location,
         SKSize canvasSize,
         SKRect? alignedBoundsOnMove,
         SnappingRulers? snappingRulers,
         ICanvasVisualControl visualRefresher,
         INativeHost platformService,
         IMultiLevelHistory history,
         bool allowCanvasOverflow,
         Action<bool> onFinish,
         Action undoOnFinish,
         Action redoOnFinish
     ) : base(selectedShape)
    {
        _selectedShapes = selectedShapes.ToList();
        _alignedBoundsOnMove = alignedBoundsOnMove;
        _snappingRulers = snappingRulers;
        _visualRefresher = visualRefresher;
        _platformService = platformService;
        _history = history ?? throw new ArgumentNullException(nameof(history));
        _allowCanvasOverflow = allowCanvasOverflow;
        _onFinish = onFinish;
        _undoOnFinish = undoOnFinish;
        _redoOnFinish = redoOnFinish;

        foreach (var shape in _selectedShapes)
        {
            shape.DragState = DragDropState.Initiated;
        }

        // Taken after the drag state is set to Initiated but before anything moves.
        _originalStates = _selectedShapes
            .Select(shape => new ShapeLocationState(shape, shape.Location, shape.IsMovedByUser))
            .ToArray();

        this._visualRefresher.InvalidateVisual();

        var shapeCentre = new SKPoint(this.SelectedShape.Bounds.MidX, this.SelectedShape.Bounds.MidY);
        // Example: pointer at (110, 60) and shape centre at (100, 50) give an offset of (10, 10).
        this._originalOffset = location - shapeCentre;

        CanvasSize = canvasSize;
    }

    public override void Draw(SKCanvas canvas, SKImageInfo info)
    {
        SnapPointsDrawHelper.DrawSnapGuides(canvas, _snappedVerticalRuler, _snappedHorizontalRuler);
    }

    protected override void OnFinish(SKPoint? location)
    {
        _newStates = _selectedShapes
            .Select(shape => new ShapeLocationState(shape, shape.Location, shape.IsMovedByUser))
            .ToArray();

        // Only a drag that actually started records history. A plain click leaves the shapes in
        // Initiated and adds no undo step.
        if (_selectedShapes.All(shape => shape.DragState == DragDropState.Moving))
        {
            _history.Snapshot(
                () =>
                {
                    // Undo restores the locations before the bounds, and redo sets the bounds
                    // before the locations, so each reverses the other's order.
                    OnUndoOnFinish();
                    if (_wasAdjustedWhenMoved)
                    {
                        SelectedShape.SetBounds(_oldBounds);
                        _originalOffset = _oldOriginalOffset;
                    }
                    Invalidate();
                    _undoOnFinish();
                },
                () =>
                {
                    if (_wasAdjustedWhenMoved)
                    {
                        SelectedShape.SetBounds(_newBounds);
                        _originalOffset = _newOriginalOffset;
                    }
                    OnRedoOnFinish();
                    Invalidate();
                    _redoOnFinish();
                });
        }

        // Shapes still under the pointer become Hovered. The rest, or all of them when location is
        // null, go back to None.
        foreach (var shape in _selectedShapes)
        {
            shape.DragState = location != null && shape.HitTest(location.Value, out _)
                ? DragDropState.Hovered
                : DragDropState.None;
        }

        // Tells the caller whether the pointer ever left the click range.
        _onFinish(_dragDropInitiated);
        Invalidate();
    }

    protected virtual void OnUndoOnFinish()
    {
        RestoreFromState(_originalStates);
    }

    protected virtual void OnRedoOnFinish()
    {
        RestoreFromState(_newStates);
    }

    /// <summary>
    /// Writes each stored location and flag back onto its shape. Both undo and redo use it.
    /// </summary>
    protected void RestoreFromState(ShapeLocationState[] states)
    {
        foreach (var state in states)
        {
            state.Shape.Location = state.Location;
            state.Shape.IsMovedByUser = state.IsMovedByUser;
        }
    }

    /// <summary>
    /// Layout is invalidated as well as visuals because shape locations changed.
    /// </summary>
    protected void Invalidate()
    {
        _visualRefresher.InvalidateVisual();
        _visualRefresher.InvalidateLayout();
    }

    public override void MouseMove(SKPoint location, bool isWithinClickRange, ModifierKeys modifierKeys)
    {
        SKPoint grabPoint;

        if (!_mouseMoved && !isWithinClickRange)
        {
            // Runs only on the first move that leaves the click range. The shape is snapped to the aligned bounds once, and
            // the bounds and offset before and after are kept for undo and redo.
            if (_alignedBoundsOnMove is { } alignedBoundsOnMove)
            {
                _oldBounds = SelectedShape.Bounds;
                _oldOriginalOffset = _originalOffset;
                SelectedShape.SetBounds(alignedBoundsOnMove);
                _originalOffset = location - new SKPoint(SelectedShape.Bounds.MidX, SelectedShape.Bounds.MidY);
                _newBounds = SelectedShape.Bounds;
                _newOriginalOffset = _originalOffset;
                _wasAdjustedWhenMoved = true;
            }

            _mouseMoved = true;
        }

        // The grab point is where the pointer would be if it still held the shape at the original
        // offset. Example: centre (100, 50) and offset (10, 10) give (110, 60); a pointer at (115,
        // 62) then yields a distance of (5, 2).
        grabPoint = new SKPoint(SelectedShape.Bounds.MidX, SelectedShape.Bounds.MidY) + _originalOffset;

        var distance = location - grabPoint;

        // While still inside the click range and not yet moving, nothing moves.
        if (!EnsureDragDropIsInitiated(isWithinClickRange))
            return;

        _dragDropInitiated = true;

        // Holding Alt skips snapping and clears the guides.
        if (_snappingRulers is not null && !modifierKeys.HasFlag(ModifierKeys.Alt))
        {
            // Snapping boxes are shifted by the tentative distance before matching, and empty
            // boxes are left out.
            var boundingBoxes = _selectedShapes
                .Select(s => s.GetSnappingBox())
                .Where(b => !b.IsEmpty)
                .Select(b => b.OffsetBy(distance))
                .ToArray();

            var snap = SnapToGridUtilities.GetSnapOffsetForMove(
                _snappingRulers,
                boundingBoxes,
                out _snappedVerticalRuler,
                out _snappedHorizontalRuler);

            distance = distance.OffsetBy(snap.X, snap.Y);
        }
        else
        {
            _snappedVerticalRuler = null;
            _snappedHorizontalRuler = null;
        }

        // Negative left or top edges are always pushed back to 0. Right and bottom edges are
        // clamped only when overflow is off, and only if the opposite edge was not already
        // corrected. Example: Left = -5 adds 5 to distance.X.
        var bounds = _selectedShapes.GetOverallBoundingBoxIfMoved(distance);

        if (bounds.Left < 0)
        {
            distance.X -= bounds.Left;
        }
        else if (!_allowCanvasOverflow)
        {
            if (bounds.Right > CanvasSize.Width)
                distance.X -= bounds.Right - CanvasSize.Width;
        }

        if (bounds.Top < 0)
        {
            distance.Y -= bounds.Top;
        }
        else if (!_allowCanvasOverflow)
        {
            if (bounds.Bottom > CanvasSize.Height)
                distance.Y -= bounds.Bottom - CanvasSize.Height;
        }

        foreach (var selectedShape in _selectedShapes)
        {
            selectedShape.MoveLocationBy(distance, isMovedByUser: true);

            // A detached control point does not follow the shape's location, so it is shifted by
            // the same distance.
            if (selectedShape is ILineShape { ControlPointIsDetached: true } lineShape)
            {
                lineShape.ControlPoint = lineShape.ControlPoint + distance;
            }
        }

        _visualRefresher.InvalidateVisual();
    }

    public override SkiaCursorType GetCursor()
    {
        return _dragDropInitiated
            ? SkiaCursorType.Move
            : SkiaCursorType.Arrow;
    }

    /// <summary>
    /// Puts every shape into Moving the first time the pointer is outside the click range. After
    /// that it returns true even if the pointer comes back inside the range, because only the
    /// primary shape's state is checked.
    /// </summary>
    bool EnsureDragDropIsInitiated(bool isWithinClickRange)
    {
        if (SelectedShape.DragState != DragDropState.Moving)
        {
            if (isWithinClickRange)
                return false;

            foreach (var selectedShape in _selectedShapes)
            {
                selectedShape.DragState = DragDropState.Moving;
            }
        }
        return true;
    }
}
