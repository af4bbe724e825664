using System;
using System.Globalization;
using Avalonia.Data.Converters;

namespace Pelberia.Client.Controls.Tagging.Converters;

/// <summary>
/// True when the value equals the converter parameter (e.g. a colour equal to transparent, a width
/// equal to zero).
/// </summary>
public class MatchingObjectToBoolConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        return Equals(value, parameter);
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
