/*
 * Shape configuration that holds a control point, which may be null.
 */
using SkiaSharp;

namespace Pelberia.Client.Skia.Shapes.Interfaces;

public interface IShapeConfigurationWithControlPoint : IShapeConfiguration
{
    SKPoint? ControlPoint { get; set; }
}
