/*
 * Maps a linear value to its natural logarithm clamped to -10..0 for a slider, and maps the slider
 * back with Math.Exp.
 */
using System;
using System.Globalization;

namespace Pelberia.Editor.View.ValueConverters
{
    public class LogScaleConverter : ConverterBase
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var sliderValue = System.Convert.ToDouble(value);
            // Negatives become 0, whose log is negative infinity and then clamps to -10; 0.5 gives
            // about -0.69, while 2 gives about 0.69 and clamps to 0.
            if (sliderValue < 0)
            {
                sliderValue = 0;
            }

            var newValue = Math.Log(sliderValue);
            if (newValue < -10)
            {
                newValue = -10;
            }

            if (newValue > 0)
            {
                newValue = 0;
            }

            return newValue;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // There is no clamp on the way back: -10 returns about 0.0000454 and 0 returns 1.
            return Math.Exp(System.Convert.ToDouble(value));
        }
    }
}
