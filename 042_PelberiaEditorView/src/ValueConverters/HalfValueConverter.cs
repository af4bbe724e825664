using System;
using System.Globalization;
using Avalonia.Data.Converters;

namespace Pelberia.Editor.View.ValueConverters
{
    /// <summary>
    /// Halves a double and optionally applies a floor given by a double parameter. A string
    /// parameter from XAML is not a double and is ignored.
    /// </summary>
    public class HalfValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is double)
            {
                var doubleValue = (double)value / 2; // get the half first of the value

                if (parameter is double) // was a parameter specified?
                {
                    var minimalValue = (double)parameter;

                    if (doubleValue < minimalValue)
                    {
                        return minimalValue; // return a minimal value when the resulting value is smaller
                    }
                }

                return doubleValue;
            }
            else
            {
                // Any non-double value gives the integer 0, not 0.0.
                return 0;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
