using System;
using System.Globalization;

namespace Pelberia.Editor.View.ValueConverters
{
    /// <summary>
    /// Converter for width to determine if component is narrow ie. to collapse it
    /// Parameter is how wide is - eg. converter parameter="600"
    /// </summary>
    public class CollapseIfNarrowConverter : ConverterBase
    {
        /// <summary>
        /// Returns true only when the bound width is strictly greater than the parameter, so a
        /// width equal to the threshold counts as narrow. The value must be a boxed double.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double isWide = double.Parse(parameter.ToString());
            return (double)value > isWide;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
