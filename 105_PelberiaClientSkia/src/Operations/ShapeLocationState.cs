/*
 * Holds a draggable shape, a location and a flag saying whether the user moved it; all three are
 * set once in the constructor and are read-only.
 */
using Pelberia.Client.Skia.Shapes.Interfaces;
using SkiaSharp;

namespace Pelberia.Client.Skia.Operations;

public struct ShapeLocationState
{
    public IDraggableShape Shape { get; }
    public SKPoint Location { get; }
    public bool IsMovedByUser { get; }

    public ShapeLocationState(IDraggableShape shape, SKPoint location, bool isMovedByUser)
    {
        Shape = shape;
        Location = location;
        IsMovedByUser = isMovedByUser;
    }
}
