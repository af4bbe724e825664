/*
 * Line configuration on top of the rectangle, border and border thickness settings. It holds the
 * element type, an arrow style for each end, an optional curve point and a straight flag.
 */
using Pelberia.Client.Skia.Shapes.Abstraction.Line;
using SkiaSharp;

namespace Pelberia.Client.Skia.Shapes.Interfaces;

public interface ILineBaseShapeConfiguration : IRectangleBaseConfiguration, IShapeConfiguration, IShapeConfigurationWithBorder, IShapeConfigurationWithBorderThickness
{
    LineElementTypes LineElementType { get; set; }
    LineArrowTypes BeginArrowShape { get; set; }
    LineArrowTypes EndArrowShape { get; set; }
    SKPoint? CurvePoint { get; set; }
    bool IsStraight { get; set; }
}
