using System;
using System.Globalization;
using Avalonia.Data.Converters;
using SkiaSharp;

namespace Pelberia.Client.Controls.Avalonia.Converters;

/// <summary>
/// A colour written as a string ("#RRGGBB", "#AARRGGBB") as a Skia colour, and back; an empty or
/// unreadable string gives no colour.
/// </summary>
public class StringToSKColorConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        return value is string text && SKColor.TryParse(text, out var color) ? color : null;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        return value is SKColor color ? color.ToString() : null;
    }
}
