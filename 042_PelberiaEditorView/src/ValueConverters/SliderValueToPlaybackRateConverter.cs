/*
 * Translates between slider positions 0 to 14 and playback rates using the fixed Values table;
 * ConvertBack gives the rate for a position and Convert gives the position for a rate.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Pelberia.Editor.View.ValueConverters
{
    public class SliderValueToPlaybackRateConverter : ConverterBase
    {
        public static Dictionary<int, double> Values { get; } = new Dictionary<int, double>
        {
            { 0, -6.0 },
            { 1, -3.0 },
            { 2, -2.0 },
            { 3, -1.0 },
            { 4, -0.5 },
            { 5, -0.25 },
            { 6, 0.0 },
            { 7, 0.0 },
            { 8, 0.0 },
            { 9, 0.25 },
            { 10, 0.5 },
            { 11, 1.0 },
            { 12, 2.0 },
            { 13, 3.0 },
            { 14, 6.0 }
        };

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var intValue = (double) value;
            foreach (var preset in Values)
            {
                // The first entry whose rate NearEquals the value wins: -0.5 gives 4, while 0.0
                // matches positions 6, 7 and 8, so one of those is returned; a rate not in the
                // table throws.
                if (preset.Value.NearEquals(intValue))
                {
                    return preset.Key;
                }
            }

            throw new NotImplementedException("Value is not supported");
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var intValue = System.Convert.ToInt32(value);
            return Values[intValue];
        }
    }
}
