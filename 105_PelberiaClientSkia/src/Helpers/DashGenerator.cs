using StrokeTypes = Pelberia.Client.Skia.Shapes.Abstraction.StrokeTypes;
using SkiaSharp;

namespace Pelberia.Client.Skia.Helpers;

/// <summary>
/// The dash pattern of a stroke type, scaled by the stroke thickness; a solid stroke has none.
/// </summary>
public static class DashGenerator
{
    public static SKPathEffect? GetDash(StrokeTypes strokeType, float thickness)
    {
        var t = System.Math.Max(1f, thickness);
        float[]? intervals = strokeType switch
        {
            StrokeTypes.Dotted => [t, 2 * t],
            StrokeTypes.Lines => [4 * t, 2 * t],
            StrokeTypes.LineDot => [4 * t, 2 * t, t, 2 * t],
            StrokeTypes.LongLineDot => [8 * t, 2 * t, t, 2 * t],
            StrokeTypes.LongLineDoubleDot => [8 * t, 2 * t, t, 2 * t, t, 2 * t],
            _ => null,
        };
        return intervals == null ? null : SKPathEffect.CreateDash(intervals, 0);
    }
}
