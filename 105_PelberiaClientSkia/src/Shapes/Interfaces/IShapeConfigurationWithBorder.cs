/*
 * Border color plus a separate transparency value stored as a float.
 */
using SkiaSharp;

namespace Pelberia.Client.Skia.Shapes.Interfaces;

public interface IShapeConfigurationWithBorder
{
    SKColor BorderColor { get; set; }
    float BorderColorTransparency { get; set; }
}
