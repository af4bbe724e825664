/*
 * Rotatable rectangle overlay configuration that adds DashType, a StrokeTypes value selecting the
 * outline's stroke pattern.
 */
using Pelberia.Client.Skia.Shapes.Abstraction;

namespace Pelberia.Client.Skia.Shapes.Interfaces;

public interface IDashedOutlineConfiguration : ITextOverlayShapeConfiguration,
                                               IRotatableRectangleBaseConfiguration,
                                               IRectangleBaseConfiguration
{
    StrokeTypes DashType { get; set; }
}
