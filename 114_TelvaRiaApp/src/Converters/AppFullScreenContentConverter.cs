/*
 * Sizes the left panel's grid column from a full-screen flag: true collapses it to a zero-width
 * GridLength, and any other value, including false or null, gives LeftPanelSize.
 */
using System;
using System.Globalization;
using Avalonia.Controls;
using Avalonia.Data.Converters;

namespace TelvaRia.App.Converters;

public class AppFullScreenContentConverter : IValueConverter
{
    public GridLength LeftPanelSize { get; set; }

    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is bool boolValue and true)
        {
            return new GridLength(0d);
        }

        return LeftPanelSize;
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
