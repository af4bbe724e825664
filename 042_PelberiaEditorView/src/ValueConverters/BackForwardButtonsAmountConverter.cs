/*
 * Shows a BackForwardOperation as text through its ToString and gives an empty string for null;
 * converting back is not supported.
 */
using Pelberia.Editor.Model.Configuration;
using System;
using System.Globalization;

namespace Pelberia.Editor.View.ValueConverters
{
    public class BackForwardButtonsAmountConverter : ConverterBase 
    {

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value passes the cast and reaches the check below, while a value of any other
            // type makes the cast throw.
            var v = (BackForwardOperation)value;

            if (v == null)
                return string.Empty;

            return v.ToString();
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
