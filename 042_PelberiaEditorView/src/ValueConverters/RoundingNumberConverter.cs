/*
 * Column converter that shows a number rounded to a whole value with group separators using the N0
 * format; ConvertBack yields null.
 */
using System;
using System.Globalization;
using Pelberia.Client;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.Model;
using Pelberia.Editor.View.Converters;

namespace Pelberia.Editor.View.ValueConverters
{
    public class RoundingNumberConverter : BaseColumnValueConverter, IRoundingNumberConverter
    {
        public override object Convert(object value, CultureInfo culture)
        {
            // A null value converts to 0 and shows as "0".
            var doubleValue = System.Convert.ToDouble(value);
            // The format uses the current thread culture rather than the culture argument; for
            // example, 1234.6 shows as "1,235" under en-US.
            return doubleValue.ToString("N0");
        }

        public override object ConvertBack(object value, CultureInfo culture)
        {
            return null;
        }
    }
}
