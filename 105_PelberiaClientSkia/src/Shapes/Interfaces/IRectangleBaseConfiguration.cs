/*
 * Base configuration flags that record whether the user moved or resized the shape.
 */
namespace Pelberia.Client.Skia.Shapes.Interfaces;

public interface IRectangleBaseConfiguration : IShapeConfiguration
{
    bool IsMovedByUser { get; set; }
    bool IsResizedByUser { get; set; }
}
