using System;
using System.Globalization;
using Avalonia.Data.Converters;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.ViewModel;

namespace Pelberia.Editor.View.Converters;

public class LocationStatusToStringConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is not LocationStatus status)
        {
            // Null for anything that is not a status, and for Start, so no text appears.
            return null;
        }

        return status switch
        {
            LocationStatus.Ok => null,
            LocationStatus.ConversionError => "Conversion failed",
            LocationStatus.UnknownError => "Unknown error occurred",
            LocationStatus.Finalizing => "Finalizing the operation",
            _ => throw new NotImplementedException($"Unsupported type {status}")
        };
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
