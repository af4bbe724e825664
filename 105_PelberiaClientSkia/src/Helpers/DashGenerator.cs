/*
 * Maps a stroke type to a Skia dash effect whose drawn and skipped lengths are multiples of the
 * stroke thickness, so dashes grow with the line; stroke types without a pattern get null.
 */
using SkiaSharp;

namespace Pelberia.Client.Skia.Helpers;

/// <summary>
/// The dash pattern of a stroke type, scaled by the stroke thickness; a solid stroke has none.
/// </summary>
public static class DashGenerator
{
    public static SKPathEffect? GetDash(Pelberia.Client.Skia.Shapes.Abstraction.StrokeTypes strokeType, float thickness)
    {
        // Thickness is floored at 1, so a hairline still gets visible gaps; Lines at thickness 3
        // gives 12 drawn, 6 skipped.
        var t = System.Math.Max(1f, thickness);
        float[]? intervals = strokeType switch
        {
            Pelberia.Client.Skia.Shapes.Abstraction.StrokeTypes.Dotted => [t, 2 * t],
            Pelberia.Client.Skia.Shapes.Abstraction.StrokeTypes.Lines => [4 * t, 2 * t],
            Pelberia.Client.Skia.Shapes.Abstraction.StrokeTypes.LineDot => [4 * t, 2 * t, t, 2 * t],
            Pelberia.Client.Skia.Shapes.Abstraction.StrokeTypes.LongLineDot => [8 * t, 2 * t, t, 2 * t],
            Pelberia.Client.Skia.Shapes.Abstraction.StrokeTypes.LongLineDoubleDot => [8 * t, 2 * t, t, 2 * t, t, 2 * t],
            Pelberia.Client.Skia.Shapes.Abstraction.StrokeTypes.DashedOutline => [3 * t, 3 * t],
            Pelberia.Client.Skia.Shapes.Abstraction.StrokeTypes.DashedOutlineThick => [6 * t, 4 * t],
            _ => null,
        };
        // The intervals alternate drawn and skipped lengths, and phase 0 starts the pattern on a
        // drawn segment.
        return intervals == null ? null : SKPathEffect.CreateDash(intervals, 0);
    }
}
