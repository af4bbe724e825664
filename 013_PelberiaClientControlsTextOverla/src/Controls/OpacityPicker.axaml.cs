/*
 * A user control that loads its layout from XAML and exposes two bindable styled properties: a
 * nullable colour and a view model holding a nullable float.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using SkiaSharp;
using Pelberia.Client.Controls.Skia.ViewModels;

namespace Pelberia.Client.Controls.TextOverlay.Avalonia.Controls;

public partial class OpacityPicker : UserControl
{
    /// <summary>
    /// Applies the paired XAML markup to this instance, so the constructor calls it before anything
    /// else.
    /// </summary>
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public OpacityPicker()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Registered without a default, so it starts as null until bound or set.
    /// </summary>
    public static readonly StyledProperty<SKColor?> SelectedColorProperty =
        AvaloniaProperty.Register<OpacityPicker, SKColor?>(nameof(SelectedColor));

    public static readonly StyledProperty<ConfigPropertyViewModel<float?>?> SelectedTransparencyProperty =
        AvaloniaProperty.Register<OpacityPicker, ConfigPropertyViewModel<float?>?>(nameof(SelectedTransparency));

    /// <summary>
    /// Goes through the property system rather than a field, so bindings and styles see each
    /// change.
    /// </summary>
    public SKColor? SelectedColor
    {
        get => GetValue(SelectedColorProperty);
        set => SetValue(SelectedColorProperty, value);
    }

    public ConfigPropertyViewModel<float?>? SelectedTransparency
    {
        get => GetValue(SelectedTransparencyProperty);
        set => SetValue(SelectedTransparencyProperty, value);
    }
}
