using System;
using System.Globalization;
using Avalonia.Data;
using Avalonia.Data.Converters;

namespace Pelberia.Themes.Avalonia.ValueConverters;

/// <summary>
/// Maps a bool to TrueValue or FalseValue; back, the TrueValue maps to true and the FalseValue to
/// false. Anything else is not converted.
/// </summary>
public class BoolToValueConverter<TTrue, TFalse> : IValueConverter
{
    public TTrue TrueValue { get; set; } = default!;

    public TFalse FalseValue { get; set; } = default!;

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        return value is bool b
            ? b ? TrueValue : FalseValue
            : BindingOperations.DoNothing;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (Equals(value, TrueValue))
        {
            return true;
        }

        return Equals(value, FalseValue) ? false : BindingOperations.DoNothing;
    }
}
