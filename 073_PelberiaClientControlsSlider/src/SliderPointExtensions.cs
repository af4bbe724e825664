using Avalonia;
using SkiaSharp;

namespace Pelberia.Client.Controls.Slider;

/// <summary>
/// Tells a click from a drag: a release within a few pixels of the press is a click.
/// </summary>
public static class SliderPointExtensions
{
    private const double ClickTolerance = 4;

    public static Point ToPoint(this SKPoint point) => new(point.X, point.Y);

    public static bool IsInClickTolerance(this Point point, Point other) =>
        System.Math.Abs(point.X - other.X) <= ClickTolerance && System.Math.Abs(point.Y - other.Y) <= ClickTolerance;
}
