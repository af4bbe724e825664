/*
 * Returns true when a bound enum's number matches the integer given as the converter parameter,
 * and false when the parameter is missing or not an integer.
 */
using System;
using Avalonia.Data;
using Avalonia.Data.Converters;

namespace TelvaRia.Controls.Converters;

public class EnumEqualityConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        if (parameter == null)
        {
            return false;
        }

        if (int.TryParse(parameter.ToString(), out var intValue))
        {
            // A parameter "2" matches a member whose value is 2; null or a non-int underlying type
            // makes the cast throw.
            return (int) value == intValue;
        }

        return false;
    }

    public object ConvertBack(object value, Type targetType, object parameter,
        System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
