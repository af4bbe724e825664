/*
 * Declares a templated control whose styled properties carry data for its control template and
 * bindings. These are a command, a two-level collection of preset view models, selected fill and
 * border colour, border transparency and thickness, and a background brush. The control has no
 * logic of its own: each property only stores and returns its value through the Avalonia property
 * system.
 */
using System.Collections.Generic;
using System.Windows.Input;

using Avalonia;
using Avalonia.Controls.Primitives;
using Avalonia.Media;

using SkiaSharp;

using Pelberia.Controls.ViewModels;

namespace Pelberia.Client.Controls.Avalonia.Controls;

public class PresetStylePickerPalette : TemplatedControl
{
    /// <summary>
    /// The string literal equals the CLR property name below, which the other registrations get
    /// from nameof.
    /// </summary>
    public static readonly StyledProperty<ICommand?> SelectOutlineStyleCommandProperty =
        AvaloniaProperty.Register<PresetStylePickerPalette, ICommand?>(
            "SelectOutlineStyleCommand");

    /// <summary>
    /// An enumerable of enumerables, so presets come grouped. Either level may be empty, and the
    /// whole value may be null.
    /// </summary>
    public static readonly StyledProperty<IEnumerable<IEnumerable<PresetStyleViewModel>>?> PresetsProperty =
        AvaloniaProperty.Register<PresetStylePickerPalette, IEnumerable<IEnumerable<PresetStyleViewModel>>?>(nameof(Presets));

    /// <summary>
    /// Nullable, so null is a value distinct from every colour, including fully transparent ones.
    /// </summary>
    public static readonly StyledProperty<SKColor?> SelectedBorderColorProperty =
        AvaloniaProperty.Register<PresetStylePickerPalette, SKColor?>(nameof(SelectedBorderColor));

    /// <summary>
    /// No range is coerced or validated here, so any float, or null, is stored as given.
    /// </summary>
    public static readonly StyledProperty<float?> SelectedBorderTransparencyProperty =
        AvaloniaProperty.Register<PresetStylePickerPalette, float?>(nameof(SelectedBorderTransparency));

    /// <summary>
    /// ushort limits thickness to 0 through 65535 with no negative values, and null is also
    /// allowed.
    /// </summary>
    public static readonly StyledProperty<ushort?> SelectedBorderThicknessProperty =
        AvaloniaProperty.Register<PresetStylePickerPalette, ushort?>(nameof(SelectedBorderThickness));

    /// <summary>
    /// Each wrapper reads and writes through its StyledProperty, so bindings, styles and template
    /// bindings all see the same value.
    /// </summary>
    public ICommand? SelectOutlineStyleCommand
    {
        get => GetValue(SelectOutlineStyleCommandProperty);
        set => SetValue(SelectOutlineStyleCommandProperty, value);
    }

    public IEnumerable<IEnumerable<PresetStyleViewModel>>? Presets
    {
        get => GetValue(PresetsProperty);
        set => SetValue(PresetsProperty, value);
    }

    public SKColor? SelectedBorderColor
    {
        get => GetValue(SelectedBorderColorProperty);
        set => SetValue(SelectedBorderColorProperty, value);
    }

    public float? SelectedBorderTransparency
    {
        get => GetValue(SelectedBorderTransparencyProperty);
        set => SetValue(SelectedBorderTransparencyProperty, value);
    }

    public ushort? SelectedBorderThickness
    {
        get => GetValue(SelectedBorderThicknessProperty);
        set => SetValue(SelectedBorderThicknessProperty, value);
    }

    /// <summary>
    /// Registered apart from the border properties but follows the same nullable SKColor pattern.
    /// </summary>
    public static readonly StyledProperty<SKColor?> SelectedColorProperty =
        AvaloniaProperty.Register<PresetStylePickerPalette, SKColor?>(nameof(SelectedColor));

    public SKColor? SelectedColor
    {
        get => GetValue(SelectedColorProperty);
        set => SetValue(SelectedColorProperty, value);
    }

    public static readonly StyledProperty<IBrush?> BackgroundColorBrushProperty =
        AvaloniaProperty.Register<PresetStylePickerPalette, IBrush?>(nameof(BackgroundColorBrush));

    public IBrush? BackgroundColorBrush
    {
        get => GetValue(BackgroundColorBrushProperty);
        set => SetValue(BackgroundColorBrushProperty, value);
    }

}
