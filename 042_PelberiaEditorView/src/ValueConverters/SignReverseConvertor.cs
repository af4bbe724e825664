using System;
using System.Globalization;

namespace Pelberia.Editor.View.ValueConverters
{
    /// <summary>
    ///     Inverts the sign in any relevant scenario
    /// </summary>
    /// <remarks>
    ///     When the value is a negative it will covert it to a positive and vice versa
    ///     It will return zero if the value is zero
    /// </remarks>
    internal class SignReverseConvertor : ConverterBase
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var convert = System.Convert.ToDouble(value);

            // The result is always a double whatever the source type, so 5 becomes -5.0 and 0
            // becomes -0.0.
            return (-1.0) * convert;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var convert = System.Convert.ToDouble(value);

            return (-1.0) * convert;
        }
    }
}
