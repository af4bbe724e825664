/*
 * Yields true when a duration renders to something other than the default text, and Inverse flips
 * the result.
 */
using System.Globalization;

namespace Pelberia.Editor.View.ValueConverters
{
    public class DurationToBoolConverter : TimeSpanToStringConverter
    {
        public bool Inverse { get; set; }

        public override object Convert(object value, CultureInfo culture)
        {
            var convert = base.Convert(value, culture) != GetDefaultValue(culture);

            return Inverse ? !convert : convert;
        }
    }
}
