/*
 * Converts a duration held in milliseconds to whole seconds for an editor and back again.
 */
using System;
using System.Globalization;

namespace Pelberia.Editor.View.ValueConverters
{
    public class GroupSlideDurationConverter : ConverterBase
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert(System.Convert.ToUInt64(value));
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ConvertBack(System.Convert.ToDouble(value));
        }

        /// <summary>
        /// The integer division happens before the conversion to double, so fractions of a second
        /// are dropped: 2500 ms gives 2.
        /// </summary>
        public static double Convert(ulong value) => System.Convert.ToDouble(value / 1000);
        /// <summary>
        /// The seconds are rounded to the nearest integer before scaling, so 2.6 becomes 3000 ms;
        /// seconds that round below zero throw an OverflowException.
        /// </summary>
        public static ulong ConvertBack(double value) => System.Convert.ToUInt64(value) * 1000;
    }
}
