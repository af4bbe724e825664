using System;
using System.Globalization;
using Avalonia.Data.Converters;

namespace Pelberia.Themes.Avalonia.ValueConverters;

/// <summary>
/// True when the bound number is greater than the number given as the parameter (a number or its
/// invariant text, e.g. "0"); false when either is missing or not a number.
/// </summary>
public class ValueGreaterThanParameterToBoolConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        return TryGetNumber(value, out var number) && TryGetNumber(parameter, out var threshold) && number > threshold;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }

    private static bool TryGetNumber(object? value, out double number)
    {
        switch (value)
        {
            case string text:
                return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
            case IConvertible convertible when value is not bool:
                try
                {
                    number = convertible.ToDouble(CultureInfo.InvariantCulture);
                    return true;
                }
                catch (FormatException)
                {
                }
                catch (InvalidCastException)
                {
                }
                break;
        }

        number = 0;
        return false;
    }
}
