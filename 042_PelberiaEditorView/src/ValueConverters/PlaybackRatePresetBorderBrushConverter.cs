using System;
using System.Collections.Generic;
using System.Globalization;
using Avalonia;
using Avalonia.Data.Converters;
using Avalonia.Media;

namespace Pelberia.Editor.View.ValueConverters
{
    /// <summary>
    /// Border brush for a preset tile: transparent unless the preset's rate is the
    /// current one, where the shared highlight brush shows. <c>values</c> is
    /// {preset rate, current rate, highlight brush} in that order (mixed
    /// double/brush multi-binding, which is why this is a multi-value converter).
    /// </summary>
    public sealed class PlaybackRatePresetBorderBrushConverter : IMultiValueConverter
    {
        /// <summary>
        /// Any binding count other than three yields null.
        /// </summary>
        public object Convert(IList<object> values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Count != 3)
            {
                return null;
            }

            // NearEquals tolerates floating-point drift between the preset rate and the computed
            // rate. A missing double hides the border.
            if (!(values[0] is double presetRate && values[1] is double currentRate) ||
                !presetRate.NearEquals(currentRate))
            {
                return Brushes.Transparent;
            }

            return values[2];
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
