/*
 * Maps a BackForwardOperation to a direction sign, 1 for forward and -1 otherwise, and maps null
 * to an empty string; converting back is not supported.
 */
using Pelberia.Editor.Model.Configuration;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace Pelberia.Editor.View.ValueConverters
{
    public class BackForwardButtonsDirectionConverter : ConverterBase
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var v =  (BackForwardOperation)value;

            if (v == null)
                return string.Empty;

            // The result is a boxed int, while the null case returns a string, so the binding
            // target must accept both.
            return v.IsForwardOperation ? 1 : -1;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
