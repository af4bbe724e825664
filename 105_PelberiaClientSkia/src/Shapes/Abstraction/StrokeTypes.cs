/*
 * Eight stroke patterns, from solid through dotted and dashed variants to dashed outlines.
 */
namespace Pelberia.Client.Skia.Shapes.Abstraction;

public enum StrokeTypes
{
    Solid,
    Dotted,
    Lines,
    LineDot,
    LongLineDot, 
    LongLineDoubleDot,
    DashedOutline,
    DashedOutlineThick
}
