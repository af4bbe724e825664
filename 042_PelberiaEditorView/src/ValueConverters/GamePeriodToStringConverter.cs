/*
 * Column converter that shows a period number as plain digits only when it converts to a positive
 * integer; null, zero, negative and unconvertible values all yield null.
 */
using System;
using System.Globalization;
using Pelberia.Client;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.View.Converters;

namespace Pelberia.Editor.View.ValueConverters
{
    public class GamePeriodToStringConverter : BaseColumnValueConverter, IGamePeriodToStringConverter
    {
        public override object Convert(object value, CultureInfo culture)
        {
            if (value != null)
            {
                try
                {
                    // Convert.ToInt32 rounds a double to the nearest integer, so 2.6 gives "3",
                    // and throws on text that is not a number; the empty catch turns any such
                    // failure into the null result below.
                    var periodNoInt = System.Convert.ToInt32(value);
                    if (periodNoInt > 0)
                    {
                        return $"{periodNoInt}";
                    }
                }
                catch
                {

                }
            }
            return null;
        }

        public override object ConvertBack(object value, CultureInfo culture)
        {
            return null;
        }
    }
}
