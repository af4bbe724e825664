using System;
using System.Collections.Generic;
using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Media;

namespace Pelberia.Editor.View.ValueConverters
{
    /// <summary>
    /// The hover ring of a preset tile, with an active preset's tint taking priority
    /// over the default pointer-over border. <c>values</c> is
    /// {<c>{TemplateBinding Background}</c> — the tinted fill, unset or transparent
    /// when untinted —, <c>{DynamicResource ControlBorderPointerOverBrush}</c>} in that order.
    /// </summary>
    public sealed class PlaybackRateHoverBorderBrushConverter : IMultiValueConverter
    {
        /// <summary>
        /// Any binding count other than two yields null, which leaves the border unset.
        /// </summary>
        public object Convert(IList<object> values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Count != 2)
            {
                return null;
            }

            // Fully transparent fills, or fills that are not solid colour brushes, fall back to
            // the pointer-over brush.
            return values[0] is ISolidColorBrush fill && fill.Color.A > 0 ? values[0] : values[1];
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
