/*
 * Shows a whole number of minutes as "mm:00" text and reads the minutes back from such text.
 */
using System;
using System.Globalization;
using System.Linq;
using Avalonia.Data.Converters;

namespace TelvaRia.App.Converters;

public class IntToMinutesTimeConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // Example: 5 gives "05:00" and 125 gives "125:00". The seconds part is always zero.
        if (value is int minutes)
            return minutes.ToString("00") + ":00";
        
        return null;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is string sValue)
        {
            // Only the text before the first colon is parsed, so "05:30" gives 5 and text that
            // cannot be parsed gives 0.
            var val = sValue.Split(':').FirstOrDefault();
            if (val != null && int.TryParse(val, out var intValue))
                return intValue;
            return 0;
        }

        return null;
    }
}
