using System;
using System.Globalization;

namespace Pelberia.Editor.View.ValueConverters
{
    /// <summary>
    /// Returns the bound value if it is set,
    /// otherwise the parameter if it is set,
    /// otherwise true
    /// </summary>
    public class ReadonlyOverrideConverter : ConverterBase
    {
        /// <summary>
        /// Passing false as the value keeps false, because only null falls through to the
        /// parameter.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // '??' returns the value of the variable on the left of the '??' unless the value is null. in that case it returns the value on the right.
            return value ?? parameter ?? true;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
