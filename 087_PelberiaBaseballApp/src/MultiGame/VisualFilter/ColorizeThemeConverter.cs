using System;
using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Media;

namespace Pelberia.Baseball.App.MultiGame.VisualFilter;

/// <summary>
/// Paints a chart setting's colour: a colour (or its text, e.g. "#FF0000") becomes a solid brush;
/// a brush passes as it is.
/// </summary>
public sealed class ColorizeThemeConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value switch
    {
        IBrush brush => brush,
        Color color => new SolidColorBrush(color),
        string text when Color.TryParse(text, out var parsed) => new SolidColorBrush(parsed),
        _ => null,
    };

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
        value is ISolidColorBrush brush ? brush.Color : null;
}
