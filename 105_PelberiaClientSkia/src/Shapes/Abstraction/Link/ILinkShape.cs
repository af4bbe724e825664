/*
 * Contract for a draggable line that joins two linkable shapes. It exposes both end shapes, a
 * nullable destination point used on creation, and a settable selectable flag.
 */
using SkiaSharp;
using Pelberia.Client.Skia.Shapes.Abstraction.Line;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Skia.Shapes.Abstraction.Link;

public interface ILinkShape : ILineShape, IShapeWithControlPoint, IDraggableShape
{
    void Resubscribe();

    SKPoint? DestinationPointOnCreation { get; set; }

    ILinkableShape FromShape { get; }
    ILinkableShape ToShape { get; }

    bool IsSelectable { get; set; }
}
