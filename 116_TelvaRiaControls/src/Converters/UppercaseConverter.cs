/*
 * Upper-cases bound strings and passes any other value, including null, through unchanged.
 */
using System;
using Avalonia.Data;
using Avalonia.Data.Converters;

namespace TelvaRia.Controls.Converters;

public class UppercaseConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        if (value is not string strValue)
        {
            return value;
        }

        // ToUpper with no arguments follows the current culture, so results can differ between
        // locales.
        return strValue?.ToUpper();
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
