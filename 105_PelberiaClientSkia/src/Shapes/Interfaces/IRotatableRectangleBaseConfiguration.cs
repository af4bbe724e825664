/*
 * Rectangle configuration that adds a settable rotation angle stored as a double.
 */
using Pelberia.Client.Skia.Shapes.Abstraction;
using SkiaSharp;

namespace Pelberia.Client.Skia.Shapes.Interfaces;

public interface IRotatableRectangleBaseConfiguration : IRectangleBaseConfiguration, IShapeConfiguration
{
    double ElementRotationAngle { get; set; }
}
