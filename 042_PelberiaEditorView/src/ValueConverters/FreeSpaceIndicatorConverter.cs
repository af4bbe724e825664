/*
 * Colours a free-space ratio held in an Optional<double>: below 0.1 gives the error colour, below
 * 0.3 the warning colour, and anything else the OK colour. A missing value gives black, and the
 * colour is wrapped in a brush at opacity 1.0.
 */
using Avalonia.Data.Converters;
using Avalonia.Media;
using DynamicData.Kernel;
using System;
using System.Globalization;
using Pelberia.Editor.Infrastructure;
using Pelberia.Editor.View.Controls;

namespace Pelberia.Editor.View.ValueConverters
{
    public class FreeSpaceIndicatorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // For example, 0.25 fails the first test and passes the second, giving WarningColor;
            // exactly 0.1 also gives WarningColor.
            return new SolidColorBrush(((Optional<double>)value)
                .Map(ratio => ratio < 0.1
                    ? EditorKnowColors.ErrorColor
                    : ratio < 0.3
                        ? EditorKnowColors.WarningColor
                        : EditorKnowColors.OkColor)
                .Reduce(Colors.Black), 1.0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
