/*
 * Fill color plus a separate transparency value stored as a float.
 */
using SkiaSharp;

namespace Pelberia.Client.Skia.Shapes.Interfaces;

public interface IShapeConfigurationWithFill
{
    SKColor Fill { get; set; }
    float FillTransparency { get; set; }
}
