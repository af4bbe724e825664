/*
 * Turns a colour string into a SolidColorBrush, optionally scaled by OpacityModifier. The public
 * IValueConverter members forward to a FuncValueConverter built over the private overload.
 */
using Avalonia.Data.Converters;
using Avalonia.Media;
using System;
using System.Globalization;

namespace TelvaRia.App.Converters
{
    public class StringToSolidColorBrushConverter : IValueConverter
    {
        private readonly IValueConverter _innerConverter;

        public StringToSolidColorBrushConverter()
        {
            _innerConverter = new FuncValueConverter<string?, SolidColorBrush?>(Convert);
        }

        /// <summary>
        /// When left unset, the brush gets an opacity of 1.
        /// </summary>
        public double? OpacityModifier { get; set; }

        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            return _innerConverter.Convert(value, targetType, parameter, culture);
        }
        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            return _innerConverter.ConvertBack(value, targetType, parameter, culture);
        }

        private SolidColorBrush? Convert(string? colorString)
        {
            // A null string yields a null brush; any other string is handed to Color.Parse.
            return colorString is null
                ? null
                : new SolidColorBrush(Color.Parse(colorString), OpacityModifier ?? 1);
        }
    }
}
