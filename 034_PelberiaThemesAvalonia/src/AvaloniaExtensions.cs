using Avalonia.Input;
using Avalonia.Media;
using SkiaSharp;

namespace Pelberia.Themes.Avalonia;

/// <summary>
/// Conversions between Skia and the toolkit, and the macOS Control-click that stands for a right click.
/// </summary>
public static class AvaloniaExtensions
{
    public static Color ToAvaloniaColor(this SKColor color) => Color.FromArgb(color.Alpha, color.Red, color.Green, color.Blue);

    /// <summary>
    /// The smallest whole-pixel rect that covers the given rect.
    /// </summary>
    public static SKRectI ToSKRectI(SKRect rect) => SKRectI.Ceiling(rect);

    /// <summary>
    /// A left press with Control (and no other modifier) on macOS, which macOS treats as a right click.
    /// </summary>
    public static bool IsAlternateRightClick(PointerPressedEventArgs e, global::Avalonia.Visual? relativeTo = null) =>
        OperatingSystem.IsMacOS()
        && e.KeyModifiers == KeyModifiers.Control
        && e.GetCurrentPoint(relativeTo).Properties.IsLeftButtonPressed;
}
