/*
 * Shape with a settable parent shape.
 */
namespace Pelberia.Client.Skia.Shapes.Interfaces;

public interface IShapeWithParent : IShape
{
    public IShape Parent { get; set; }
}
