/*
 * Rectangle-based configuration that holds a settable list of nullable points.
 */
using SkiaSharp;
using System.Collections.Generic;

namespace Pelberia.Client.Skia.Shapes.Interfaces;

public interface IMultilineLineBaseShapeConfiguration : IRectangleBaseConfiguration, IShapeConfiguration
{
    List<SKPoint?> Points { get; set; }
}
