/*
 * Returns true when a border would not show. Its brush must be exactly Colors.Transparent, and
 * then either its thickness is zero on all sides or the background brush is fully transparent. Any
 * slot of the wrong type gives false.
 */
using System.Collections.Generic;
using System.Globalization;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Avalonia.Media;
using SkiaSharp;

namespace Pelberia.Client.Controls.Avalonia.Converters
{
    public  class SolidColorBrushAndThicknessToBoolConverter : IMultiValueConverter
    {
        public object Convert(
            IList<object?> values,
            Type targetType,
            object? parameter,
            CultureInfo culture)
        {
            // Cast the border brush, border thickness and background brush
            if (values[0] is not ISolidColorBrush borderBrush)
                return false;

            if (values[1] is not Thickness borderThickness)
                return false;

            if (values[2] is not ISolidColorBrush backgroundBrush)
                return false;

            // The comparison covers all four channels, so a brush with alpha 0 but different RGB
            // values from Transparent counts as visible.
            var borderOff = borderBrush.Color == Colors.Transparent;

            if (!borderOff)
                return false;

            return borderThickness == new Thickness(0) || backgroundBrush.Color.A == 0;
        }
    }
}
