/*
 * Starts a drag that copies the current selection: the constructor clones the selected shapes
 * through the supplied duplicate function, adds the clones to the shape list, selects them and
 * marks them as the shapes being dragged. The base drag logic then moves the copies while the
 * originals stay where they were. If the pointer is released before the drag really began, the
 * clones are removed again and the original selection returns. Undo and redo reuse the same clone
 * instances, removing or re-adding them and switching the selection between originals and clones.
 */
using SkiaSharp;
using DynamicData;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Services;
using Pelberia.Client.Skia.Shapes.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Client.Skia.Operations;

public sealed class DuplicateAndDragDropOperation : DragDropOperation
{
    private readonly IList<IShape> _shapes;
    private readonly IDraggableShape _originalSelectedShape;
    private readonly IEnumerable<IDraggableShape> _originalSelectedShapes;
    private readonly IEnumerable<IDraggableShape> _clonedItems;
    private readonly Func<IEnumerable<IDraggableShape>, IEnumerable<IDraggableShape>> _duplicateItemsFunc;
    private readonly Action<IEnumerable<IDraggableShape>> _redoStepAction;
    private readonly Action<IEnumerable<IShape>> _selectShapes;

    public DuplicateAndDragDropOperation(
        IDraggableShape selectedShape,
        IEnumerable<IDraggableShape> selectedShapes,
        IList<IShape> shapes,
        SkiaSharp.SKPoint location,
        SkiaSharp.SKSize canvasSize,
        Interfaces.SnappingRulers snappingRulers,
        Interfaces.ICanvasVisualControl visualRefresher,
        Services.INativeHost platformService,
        Client.History.IMultiLevelHistory history,
        bool allowCanvasOverflow,
        Action<bool> onFinish,
        Action undoOnFinish,
        Action redoOnFinish,
        Func<IEnumerable<IDraggableShape>, IEnumerable<IDraggableShape>> duplicateItemsFunc,
        Action<IEnumerable<IDraggableShape>> redoStepAction,
        Action<IEnumerable<IShape>> selectShapes)
        : base(selectedShape, selectedShapes, location, canvasSize, null, snappingRulers, visualRefresher, platformService, history, allowCanvasOverflow, onFinish, undoOnFinish, redoOnFinish)
    {
        _shapes = shapes;
        _duplicateItemsFunc = duplicateItemsFunc;
        _redoStepAction = redoStepAction;
        _selectShapes = selectShapes;
        _originalSelectedShape = SelectedShape;
        _originalSelectedShapes = _selectedShapes;

        // ToList fixes one set of clones. Left lazy, every enumeration would call the duplicate
        // function again, and undo or redo would act on different objects.
        _clonedItems = _duplicateItemsFunc(_originalSelectedShapes).ToList();
        _shapes.AddRange(_clonedItems);
        // The primary shape's clone is found by position, so the duplicate function must return
        // clones in the same order as its input.
        var index = _originalSelectedShapes.IndexOf(_originalSelectedShape);
        SelectedShape = _clonedItems.ElementAt(index);
        // The originals leave the drag before the selection moves over to the clones.
        foreach (var shape in _selectedShapes)
        {
            shape.DragState = DragDropState.None;
        }
        _selectShapes(_clonedItems);
        // Rebuilt from IsSelected after the callback, so the dragged set is whatever the callback
        // marked as selected, not just the clone list.
        _selectedShapes = _shapes
            .Where(x => x.IsSelected)
            .OfType<IDraggableShape>()
            .ToList();
        foreach (var shape in _selectedShapes)
        {
            shape.DragState = DragDropState.Initiated;
        }
        _visualRefresher.InvalidateVisual();
    }

    public override SkiaCursorType GetCursor()
    {
        if (!_dragDropInitiated)
        {
            return SkiaCursorType.Arrow;
        }
        else
        {
            return SkiaCursorType.DragCopy;
        }
    }

    protected override void OnFinish(SkiaSharp.SKPoint? location)
    {
        // Without a real drag the gesture was a plain click, so the copies are discarded.
        if (!_dragDropInitiated)
        {
            foreach (var item in _clonedItems)
            {
                _shapes.Remove(item);
            }
            _selectShapes(_originalSelectedShapes);
        }
        base.OnFinish(location);
    }

    protected override void OnUndoOnFinish()
    {
        foreach (var item in _clonedItems)
        {
            _shapes.Remove(item);
        }
        _selectShapes(_originalSelectedShapes);
    }

    protected override void OnRedoOnFinish()
    {
        // Adds back the same instances that undo removed, then lets the caller redo its own step
        // for them.
        _shapes.AddRange(_clonedItems);
        _selectShapes(_clonedItems);
        _redoStepAction(_clonedItems);
    }
}
