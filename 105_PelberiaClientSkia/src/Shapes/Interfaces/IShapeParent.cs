namespace Pelberia.Client.Skia.Shapes.Interfaces;

/// <summary>
/// A shape that holds other shapes: a shape whose centre lies inside its bounds gets it as Parent.
/// </summary>
public interface IShapeParent : IShape
{
}
