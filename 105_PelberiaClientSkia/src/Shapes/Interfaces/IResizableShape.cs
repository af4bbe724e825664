/*
 * Contract for shapes that are moved or resized to an absolute value or by a delta, each call
 * flagging whether the user did it. BeginResize returns a shape operation for a resize. It is
 * given the selection, pointer location, canvas size, snapping rulers, view, grabbed part,
 * history, and the finish and undo callbacks. Selectors pairs handle points with shape parts.
 */
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Operations;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.History;
using SkiaSharp;
using System;
using System.Collections.Generic;

namespace Pelberia.Client.Skia.Shapes.Interfaces;

public interface IResizableShape : IShape
{
    bool IsResizedByUser { get; set; }
    bool IsMovedByUser { get; set; }

    IShapeOperation BeginResize(IResizableShape[] selectedShapes, SKPoint location, SKSize canvasSize,
                                SnappingRulers snappingRulers, ICanvasVisualControl dragDropView, ShapePartHit partResized,
                                IMultiLevelHistory history, System.Action onFinish, System.Action undoOnFinish);

    void ChangeSizeTo(float width, float height, bool isResizedByUser);

    void ChangeSizeBy(float deltaX, float deltaY, bool isResizedByUser);


    void MoveLocationTo(SKPoint location, bool isMovedByUser);
    void MoveLocationBy(SKPoint delta, bool isMovedByUser);

    IEnumerable<Tuple<SKPoint, ShapePartHit>> Selectors { get; }

    SKPoint? FindSelectorPoint(ShapePartHit hitPart, SKPoint location, double distanceTolerance = 10);
}
