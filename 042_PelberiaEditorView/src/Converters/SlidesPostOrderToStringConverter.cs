/*
 * Turns a SlidesPostOrder value into a display label: Before and After get fixed phrases, any
 * other enum value its name.
 */
using System;
using System.Globalization;
using Avalonia;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Pelberia.Editor.Model;

namespace Pelberia.Editor.View.Converters;

public class SlidesPostOrderToStringConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // Non-enum input, including null, returns UnsetValue so the binding falls back to its
        // fallback or default value.
        return value switch
        {
            SlidesPostOrder.Before => "Before Selected Clip",
            SlidesPostOrder.After => "After Selected Clip",
            SlidesPostOrder o => o.ToString(),
            _ => AvaloniaProperty.UnsetValue
        };
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
