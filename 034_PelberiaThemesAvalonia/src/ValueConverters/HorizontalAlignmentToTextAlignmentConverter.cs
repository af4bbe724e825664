/*
 * One-way converter that maps a control's horizontal alignment onto the matching text alignment so
 * text follows its element's placement.
 */
using System;
using System.Globalization;
using Avalonia;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Media;

namespace Pelberia.Themes.Avalonia.ValueConverters;

public class HorizontalAlignmentToTextAlignmentConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // Non-alignment inputs, including null, produce no value.
        if (value is not HorizontalAlignment alignment)
        {
            return AvaloniaProperty.UnsetValue;
        }

        // Left, Right and Center have direct counterparts. Stretch, or any other value, falls to
        // the default arm and leaves the target unset.
        return alignment switch
        {
            HorizontalAlignment.Left => TextAlignment.Left,
            HorizontalAlignment.Right => TextAlignment.Right,
            HorizontalAlignment.Center => TextAlignment.Center,
            _ => AvaloniaProperty.UnsetValue
        };
    }

    /// <summary>
    /// Binding is one-way only; converting back throws.
    /// </summary>
    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
