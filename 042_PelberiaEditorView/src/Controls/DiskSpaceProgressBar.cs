using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;

namespace Pelberia.Editor.View.Controls;

/// <summary>
/// The disk usage bar: the used share of the disk from the left, with the protected share of it
/// drawn over the start. Both are on a 0–100 scale and clamped to it.
/// </summary>
public class DiskSpaceProgressBar : Control
{
    public static readonly StyledProperty<double> UsedPercentageProperty =
        AvaloniaProperty.Register<DiskSpaceProgressBar, double>(nameof(UsedPercentage));

    public static readonly StyledProperty<double> ProtectedPercentageProperty =
        AvaloniaProperty.Register<DiskSpaceProgressBar, double>(nameof(ProtectedPercentage));

    private static readonly IBrush TrackBrush = new SolidColorBrush(Color.FromArgb(0x40, 0x80, 0x80, 0x80));
    private static readonly IBrush UsedBrush = new SolidColorBrush(Color.FromRgb(0x3D, 0x8E, 0xD8));
    private static readonly IBrush ProtectedBrush = new SolidColorBrush(Color.FromRgb(0xE0, 0x8A, 0x1E));

    static DiskSpaceProgressBar()
    {
        AffectsRender<DiskSpaceProgressBar>(UsedPercentageProperty, ProtectedPercentageProperty);
    }

    public double UsedPercentage
    {
        get => GetValue(UsedPercentageProperty);
        set => SetValue(UsedPercentageProperty, value);
    }

    public double ProtectedPercentage
    {
        get => GetValue(ProtectedPercentageProperty);
        set => SetValue(ProtectedPercentageProperty, value);
    }

    public override void Render(DrawingContext context)
    {
        var size = Bounds.Size;
        context.FillRectangle(TrackBrush, new Rect(size));
        context.FillRectangle(UsedBrush, new Rect(0, 0, size.Width * Fraction(UsedPercentage), size.Height));
        context.FillRectangle(ProtectedBrush, new Rect(0, 0, size.Width * Fraction(ProtectedPercentage), size.Height));
    }

    private static double Fraction(double percentage) => double.IsNaN(percentage) ? 0 : Math.Clamp(percentage / 100.0, 0, 1);
}
