/*
 * Two spotlight shapes: a cone or a circle.
 */
namespace Pelberia.Client.Skia.Shapes.Abstraction;

public enum SpotlightTypes
{
    Cone,
    Circle
}
