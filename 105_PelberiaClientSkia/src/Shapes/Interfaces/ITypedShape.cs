/*
 * Shape that reports its ShapeType through a read-only property.
 */
using Pelberia.Client.Skia.Primitives;

namespace Pelberia.Client.Skia.Shapes.Interfaces;

public interface ITypedShape : IShape
{
    ShapeType ShapeType { get; }
}
