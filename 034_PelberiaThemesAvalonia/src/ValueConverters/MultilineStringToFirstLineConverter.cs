using System;
using System.Globalization;
using Avalonia.Data.Converters;

namespace Pelberia.Themes.Avalonia.ValueConverters;

/// <summary>
/// Shows only the first line of a text that may span several lines.
/// </summary>
public class MultilineStringToFirstLineConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is not string text)
            return value;

        var end = text.IndexOfAny(['\r', '\n']);
        return end < 0 ? text : text[..end];
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
