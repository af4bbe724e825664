/*
 * Turns an AppStatesFilterOptions value into a visibility flag that is true only when the value
 * equals the VisibleValue set on this converter instance.
 */
using System;
using System.Globalization;
using Avalonia;
using Avalonia.Collections;
using Avalonia.Data.Converters;
using Avalonia.Platform;
using Avalonia.Reactive;
using TelvaRia.Core.ViewModels.AppState;

namespace TelvaRia.App.Converters;

public class AppStatesFilterOptionsToIsVisibleConverter : IValueConverter
{
    public AppStatesFilterOptions VisibleValue { get; set; }

    /// <inheritdoc/>
    public object? Convert(
        object? value,
        Type targetType,
        object? parameter,
        CultureInfo? culture)
    {
        // Null, or a value of any other type, yields null rather than false.
        if (value is AppStatesFilterOptions option)
        {
            return option.Equals(VisibleValue);
        }
        
        return null;
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
