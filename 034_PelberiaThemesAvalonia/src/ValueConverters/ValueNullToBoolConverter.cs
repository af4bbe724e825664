using System;
using System.Globalization;
using Avalonia.Data.Converters;

namespace Pelberia.Themes.Avalonia.ValueConverters;

/// <summary>
/// True when the value is null, e.g. to show an "Add" button while nothing is set.
/// </summary>
public class ValueNullToBoolConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => value is null;

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}

/// <summary>
/// True when the value is set.
/// </summary>
public class ValueNotNullToBoolConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => value is not null;

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
