/*
 * Names the six stroke styles, from solid through the dotted and dashed patterns.
 */
namespace Pelberia.Client.Skia.Helpers
{
    public enum StrokeTypes
    {
        Solid,
        Dotted,
        Lines,
        LineDot,
        LongLineDot,
        LongLineDoubleDot,
    }
}
