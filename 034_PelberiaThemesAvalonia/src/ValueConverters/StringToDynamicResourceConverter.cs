using System;
using System.Globalization;
using Avalonia.Controls;
using Avalonia.Data.Converters;

namespace Pelberia.Themes.Avalonia.ValueConverters;

/// <summary>
/// Looks a string up as a resource key of the running application (icons, brushes by name).
/// </summary>
public class StringToDynamicResourceConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is not string key || string.IsNullOrEmpty(key))
            return null;

        var application = global::Avalonia.Application.Current;
        if (application == null)
            return null;

        return application.TryFindResource(key, application.ActualThemeVariant, out var resource) ? resource : null;
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
