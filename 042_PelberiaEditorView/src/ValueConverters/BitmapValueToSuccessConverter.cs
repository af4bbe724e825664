using System;
using System.Globalization;
using Avalonia.Data.Converters;

namespace Pelberia.Editor.View.ValueConverters;

/// <summary>
/// True when <see cref="BitmapValueConverter"/> makes an image of the value (the slide's picture
/// loads); the parameter "invert" asks the opposite, for the failed-to-load notice.
/// </summary>
public class BitmapValueToSuccessConverter : IValueConverter
{
    public static readonly BitmapValueToSuccessConverter Instance = new();

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        var success = BitmapValueConverter.Instance.Convert(value, targetType, parameter, culture) != null;
        return string.Equals(parameter as string, "invert", StringComparison.OrdinalIgnoreCase) ? !success : success;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
