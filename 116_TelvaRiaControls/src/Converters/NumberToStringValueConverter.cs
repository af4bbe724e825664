/*
 * Formats a bound number as text, showing NanString for NaN or input that gives no number, and
 * infinity symbols for the infinities.
 */
using System;
using Avalonia.Data.Converters;
using TelvaRia.Model.Utils;

namespace TelvaRia.Controls.Converters;

public class NumberToStringValueConverter : IValueConverter
{
    public string NanString { get; set; } = "-";

    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        double? number = ConversionHelper.GetNumberValue(value);

        if (number.HasValue == false || double.IsNaN(number.Value))
        {
            return NanString;
        }

        if (double.IsPositiveInfinity(number.Value))
        {
            return "∞";
        }

        if (double.IsNegativeInfinity(number.Value))
        {
            return "-∞";
        }

        // The parameter is a .NET numeric format string, N1 by default, so 1234.56 becomes
        // "1,234.6" under comma grouping; ToString uses the current thread culture, not the
        // culture argument.
        var format = (parameter?.ToString() ?? "N1");

        return number.Value.ToString(format);
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
