/*
 * Value converter that returns true for any non-null binding value and false for null; converting
 * back is not supported and throws.
 */
using Avalonia.Data.Converters;
using System;
using System.Globalization;

namespace TelvaRia.App.Views.Controls
{
    public class NullValueVisibilityCOnverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
