using SkiaSharp;

namespace Pelberia.Client.Skia.Shapes.Abstraction.ShotChart;

/// <summary>
/// A shot position relative to the court frame: X and Y run from 0 to 1 across its width and height.
/// </summary>
public record ShotLocation(float X, float Y)
{
    public SKPoint ToSKPoint() => new(X, Y);

    public SKPoint TranslateToAbsolute(SKRect frame) => new(frame.Left + (X * frame.Width), frame.Top + (Y * frame.Height));
}

public static class ShotLocationExtensions
{
    public static ShotLocation TranslateToRelative(this SKPoint point, SKRect frame) =>
        new((point.X - frame.Left) / frame.Width, (point.Y - frame.Top) / frame.Height);
}
