/*
 * Line pattern for strokes: a solid line, dotted, or dashed.
 */
namespace Pelberia.Client.Skia.Layout;
public enum StrokeStyle
{
    Line,
    Dotted,
    Dashed
}
