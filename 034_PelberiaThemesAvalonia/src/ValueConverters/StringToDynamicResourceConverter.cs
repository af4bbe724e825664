using System;
using System.Globalization;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data.Converters;

namespace Pelberia.Themes.Avalonia.ValueConverters;

/// <summary>
/// Looks a resource up by the key the value names (e.g. an icon geometry), in the application's
/// resources for its current theme. An unknown or empty key gives no value.
/// </summary>
public class StringToDynamicResourceConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is not string { Length: > 0 } key || Application.Current is not { } application)
        {
            return AvaloniaProperty.UnsetValue;
        }

        return application.TryGetResource(key, application.ActualThemeVariant, out var resource)
            ? resource
            : AvaloniaProperty.UnsetValue;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
