/*
 * Returns a bound SolidColorBrush at the opacity held in Opacity, building a new brush rather than
 * changing the bound one. Both directions go through a FuncValueConverter wrapping the private
 * brush method.
 */
using System;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Media;

namespace TelvaRia.Controls.Converters;

public class SolidColorBrushOpacityConverter : IValueConverter
{
    private readonly IValueConverter _innerConverter;

    /// <summary>
    /// Opacity starts at 0, so a converter whose Opacity is never set yields fully transparent
    /// brushes.
    /// </summary>
    public double Opacity { get; set; }

    public SolidColorBrushOpacityConverter()
    {
        _innerConverter = new FuncValueConverter<SolidColorBrush, SolidColorBrush>(Convert);
    }

    private SolidColorBrush Convert(SolidColorBrush brush)
    {
        // Null and a brush already at the target opacity are returned as they are.
        if (brush != null && brush.Opacity != Opacity)
        {
            return new SolidColorBrush(brush.Color, Opacity);
        }

        return brush;
    }

    public object Convert(object value, Type targetType, object parameter,
        System.Globalization.CultureInfo culture)
    {
        return _innerConverter.Convert(value, targetType, parameter, culture);
    }

    public object ConvertBack(object value, Type targetType, object parameter,
        System.Globalization.CultureInfo culture)
    {
        return _innerConverter.ConvertBack(value, targetType, parameter, culture);
    }
}
