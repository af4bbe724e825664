/*
 * Shape contract that exposes a settable rotation angle as a double.
 */
namespace Pelberia.Client.Skia.Shapes.Interfaces;

public interface IRotatableShape : IShape
{
    double ElementRotationAngle { get; set; }
}
