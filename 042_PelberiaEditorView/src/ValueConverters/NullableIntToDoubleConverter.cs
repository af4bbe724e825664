using System;
using System.Globalization;
using Avalonia.Data.Converters;

namespace Pelberia.Editor.View.ValueConverters
{
    /// <summary>
    /// Feeds a nullable int (a download progress) to a double property such as a progress bar's
    /// value; no value gives 0.
    /// </summary>
    public class NullableIntToDoubleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is int number ? number : 0d;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is double number ? (int?)(int)Math.Round(number) : null;
        }
    }
}
