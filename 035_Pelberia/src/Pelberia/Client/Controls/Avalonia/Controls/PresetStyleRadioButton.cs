/*
 * Extends RadioButton with a fill colour, an outline colour and thickness, and a background brush
 * for its template. A class-wide handler, registered once in the static constructor, turns each
 * new Color into a SolidColorBrush on the same control's Background. Setting Color therefore also
 * changes Background.
 */
using System;

using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;

namespace Pelberia.Client.Controls.Avalonia.Controls;

public class PresetStyleRadioButton : RadioButton
{
    public static readonly StyledProperty<Color> ColorProperty =
        AvaloniaProperty.Register<PresetStyleRadioButton, Color>(nameof(Color));

    public static readonly StyledProperty<Color> OutlineColorProperty =
        AvaloniaProperty.Register<PresetStyleRadioButton, Color>(nameof(OutlineColor));

    /// <summary>
    /// ushort keeps the thickness non-negative, and it defaults to 0 when unset.
    /// </summary>
    public static readonly StyledProperty<ushort> OutlineThicknessProperty =
        AvaloniaProperty.Register<PresetStyleRadioButton, ushort>(nameof(OutlineThickness));

    /// <summary>
    /// The static constructor runs once per type, so one subscription serves every instance, and
    /// the handler finds the instance through change.Sender.
    /// </summary>
    static PresetStyleRadioButton()
    {
        ColorProperty.Changed.Subscribe(OnColorChanged);
    }

    public Color Color
    {
        get => GetValue(ColorProperty);
        set => SetValue(ColorProperty, value);
    }

    public Color OutlineColor
    {
        get => GetValue(OutlineColorProperty);
        set => SetValue(OutlineColorProperty, value);
    }

    public ushort OutlineThickness
    {
        get => GetValue(OutlineThicknessProperty);
        set => SetValue(OutlineThicknessProperty, value);
    }

    private static void OnColorChanged(AvaloniaPropertyChangedEventArgs<Color> change)
    {
        if (change.Sender is PresetStyleRadioButton control)
        {
            // An empty NewValue leaves Background as it was.
            if (change.NewValue.HasValue)
            {
                // A new brush is built on each change. Only Color drives Background; OutlineColor
                // and OutlineThickness have no handler here.
                control.Background = new SolidColorBrush(change.NewValue.Value);
            }
        }
    }

    public static readonly StyledProperty<IBrush?> BackgroundColorBrushProperty =
        AvaloniaProperty.Register<PresetStyleRadioButton, IBrush?>(nameof(BackgroundColorBrush));

    public IBrush? BackgroundColorBrush
    {
        get => GetValue(BackgroundColorBrushProperty);
        set => SetValue(BackgroundColorBrushProperty, value);
    }
}
