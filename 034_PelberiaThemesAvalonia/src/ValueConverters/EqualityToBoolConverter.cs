using System;
using System.Globalization;
using Avalonia.Data;
using Avalonia.Data.Converters;

namespace Pelberia.Themes.Avalonia.ValueConverters;

/// <summary>
/// True when the value equals the parameter. Back, true gives the parameter (so a radio button
/// selects its value) and false changes nothing.
/// </summary>
public class EqualityToBoolConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        Equals(value, parameter);

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is true ? parameter : BindingOperations.DoNothing;
}
