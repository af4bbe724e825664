/*
 * Draggable shape that can take links. It has an enable flag and observable collections of its
 * connection points and its attached links.
 */
using Pelberia.Client.Skia.Shapes.Abstraction.Link;
using System.Collections.ObjectModel;

namespace Pelberia.Client.Skia.Shapes.Interfaces;

public interface ILinkableShape : IDraggableShape, IResizableShape
{
    bool IsLinkingEnabled { get; }
    ObservableCollection<LinkConnectionPoint> ConnectionPoints { get; }
    ObservableCollection<ILinkShape> Links { get; }
}
