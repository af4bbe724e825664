/*
 * Turns a millisecond duration into a label such as "3 seconds", with zero shown as "Don't play".
 */
using System;
using System.Globalization;

namespace Pelberia.Editor.View.ValueConverters
{
    public class GroupSlideDurationMaskConverter : ConverterBase
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert(System.Convert.ToUInt64(value));
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public static string Convert(ulong value)
        {
            if (value == 0)
            {
                return "Don't play";
            }

            // Truncating division: 1999 ms becomes 1 and reads "1 second"; the plural s is added
            // only for values above one, so 2000 ms reads "2 seconds".
            value = value / 1000;

            return $"{value} second{((value > 1) ? "s" : string.Empty)}";
        }
    }
}
