/*
 * Declares a Button that carries a main geometry image and a second overlay geometry as styled
 * properties. Each has its own brush, stretch and size, and the overlay also has a margin, so
 * styles and bindings can set them. The class adds no behaviour of its own beyond storing these
 * values.
 */
using Avalonia.Controls;
using Avalonia;
using Avalonia.Media;

namespace Pelberia.Themes.Avalonia.Controls;

public class ImageButton : Button
{
    /// <summary>
    /// The CLR property is declared non-nullable, but the registered property allows null and
    /// starts as null.
    /// </summary>
    public Geometry Data
    {
        get => GetValue(DataProperty);
        set => SetValue(DataProperty, value);
    }

    public double ImageWidth
    {
        get => GetValue(ImageWidthProperty);
        set => SetValue(ImageWidthProperty, value);
    }

    public double ImageHeight
    {
        get => GetValue(ImageHeightProperty);
        set => SetValue(ImageHeightProperty, value);
    }

    public IBrush? ImageForeground
    {
        get => GetValue(ImageForegroundProperty);
        set => SetValue(ImageForegroundProperty, value);
    }

    public Stretch ImageStretch
    {
        get => GetValue(ImageStretchProperty);
        set => SetValue(ImageStretchProperty, value);
    }

    public Geometry? OverlayData
    {
        get => GetValue(OverlayDataProperty);
        set => SetValue(OverlayDataProperty, value);
    }

    public IBrush? OverlayForeground
    {
        get => GetValue(OverlayForegroundProperty);
        set => SetValue(OverlayForegroundProperty, value);
    }

    public Thickness OverlayMargin
    {
        get => GetValue(OverlayMarginsProperty);
        set => SetValue(OverlayMarginsProperty, value);
    }

    public Stretch OverlayStretch
    {
        get => GetValue(OverlayStretchProperty);
        set => SetValue(OverlayStretchProperty, value);
    }

    public double OverlayWidth
    {
        get => GetValue(OverlayWidthProperty);
        set => SetValue(OverlayWidthProperty, value);
    }

    public double OverlayHeight
    {
        get => GetValue(OverlayHeightProperty);
        set => SetValue(OverlayHeightProperty, value);
    }

    public static readonly StyledProperty<Geometry?> DataProperty =
        AvaloniaProperty.Register<ImageButton, Geometry?>(nameof(Data));

    /// <summary>
    /// NaN is the default width and height for the image, which Avalonia treats as unset, so the
    /// image sizes itself. OverlayWidth and OverlayHeight, by contrast, default to 0.
    /// </summary>
    public static readonly StyledProperty<double> ImageWidthProperty =
        AvaloniaProperty.Register<ImageButton, double>(nameof(ImageWidth), double.NaN);

    public static readonly StyledProperty<double> ImageHeightProperty =
        AvaloniaProperty.Register<ImageButton, double>(nameof(ImageHeight), double.NaN);

    public static readonly StyledProperty<IBrush?> ImageForegroundProperty =
        AvaloniaProperty.Register<ImageButton, IBrush?>(nameof(ImageForeground));

    /// <summary>
    /// With no default given, both stretches start at the enum's first value, Stretch.None.
    /// </summary>
    public static readonly StyledProperty<Stretch> ImageStretchProperty =
        AvaloniaProperty.Register<ImageButton, Stretch>(nameof(ImageStretch));

    public static readonly StyledProperty<Geometry?> OverlayDataProperty =
        AvaloniaProperty.Register<ImageButton, Geometry?>(nameof(OverlayData));

    public static readonly StyledProperty<IBrush?> OverlayForegroundProperty =
        AvaloniaProperty.Register<ImageButton, IBrush?>(nameof(OverlayForeground));

    /// <summary>
    /// The field is named OverlayMarginsProperty but is registered as "OverlayMargin", so styles
    /// and XAML must use the singular name.
    /// </summary>
    public static readonly StyledProperty<Thickness> OverlayMarginsProperty =
        AvaloniaProperty.Register<ImageButton, Thickness>(nameof(OverlayMargin));

    public static readonly StyledProperty<Stretch> OverlayStretchProperty =
        AvaloniaProperty.Register<ImageButton, Stretch>(nameof(OverlayStretch));

    public static readonly StyledProperty<double> OverlayWidthProperty =
        AvaloniaProperty.Register<ImageButton, double>(nameof(OverlayWidth));

    public static readonly StyledProperty<double> OverlayHeightProperty =
        AvaloniaProperty.Register<ImageButton, double>(nameof(OverlayHeight));
}
