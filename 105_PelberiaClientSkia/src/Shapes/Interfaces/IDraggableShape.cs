/*
 * Resizable shape with a drag-drop state and a test of whether a pointer location can drag-drop
 * hover it.
 */
using Pelberia.Client.Skia.Primitives;
using SkiaSharp;

namespace Pelberia.Client.Skia.Shapes.Interfaces;

public interface IDraggableShape : IResizableShape
{
    DragDropState DragState { get; set; }

    bool GetCanBeDragDropHovered(SKPoint pointerLocation);
}
