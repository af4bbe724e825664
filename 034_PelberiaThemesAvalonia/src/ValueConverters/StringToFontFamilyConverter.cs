using System;
using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Media;

namespace Pelberia.Themes.Avalonia.ValueConverters;

/// <summary>
/// Turns a font family name into a FontFamily, so a font list can show each name in its own font.
/// An empty name gives the default font.
/// </summary>
public class StringToFontFamilyConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        return value is string { Length: > 0 } name ? new FontFamily(name) : FontFamily.Default;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        return (value as FontFamily)?.Name;
    }
}
