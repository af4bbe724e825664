using System;
using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Media;

namespace Pelberia.Client.Controls.Avalonia.Converters;

/// <summary>
/// A colour written as a string ("#RRGGBB", "#AARRGGBB" or a colour name) as a brush; an empty or
/// unreadable string gives no brush.
/// </summary>
public class StringToBrushConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        return value is string text && Color.TryParse(text, out var color) ? new SolidColorBrush(color) : null;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        return value is ISolidColorBrush brush ? brush.Color.ToString() : null;
    }
}
