using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Skia.Shapes.Abstraction.Line;

/// <summary>
/// A line from its start to its end point, bent through its control point.
/// </summary>
public interface ILineShape : IShapeWithControlPoint
{
}
