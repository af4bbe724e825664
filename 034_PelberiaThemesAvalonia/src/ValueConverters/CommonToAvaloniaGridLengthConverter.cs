/*
 * Two-way bridge between the client's CommonGridLength and Avalonia's GridLength, with each
 * direction delegating to an extension method.
 */
using System;
using System.Globalization;
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Pelberia.Client.Helper;
using Pelberia.Themes.Avalonia.Extensions;

namespace Pelberia.Themes.Avalonia.ValueConverters;

public class CommonToAvaloniaGridLengthConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // The direct cast throws if the bound value is of another type, so the source must hold a
        // CommonGridLength.
        return ((CommonGridLength)(value!)).ToAvGridLength();
    }

    /// <summary>
    /// Reverse direction, used when the target pushes a GridLength back to the source.
    /// </summary>
    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        return ((GridLength)(value!)).ToCommonGridLength();
    }
}
