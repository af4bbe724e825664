/*
 * Shape operation that acts on several draggable shapes at once, exposed as SelectedShapes.
 */
using System.Collections.Generic;

using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Skia.Operations
{
    public interface IMultiSelectShapeOperation : IShapeOperation
    {
        IList<IDraggableShape> SelectedShapes { get; }
    }
}
