using System;
using System.Globalization;
using Avalonia.Controls;
using Avalonia.Data.Converters;

namespace Pelberia.Themes.Avalonia.ValueConverters;

public class VolumeToIconConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        var resourceName = GetResourceNameForVolume(value);
        if (resourceName == null)
            return null;

        // Without a running application there is no resource lookup, so no icon is returned.
        var application = global::Avalonia.Application.Current;
        if (application == null)
            return null;

        return application.FindResource(resourceName);
    }

    /// <summary>
    /// Picks a resource key for a volume in the 0..1 range; out-of-range or non-double input gives
    /// null, which Convert passes through.
    /// </summary>
    internal static string? GetResourceNameForVolume(object? value)
    {
        if (value is not double volume)
            return null;

        // Order matters: each arm only sees values below the previous bound, e.g. 0.5 fails >=
        // 0.66 and lands on VolumeMedium.
        return volume switch
        {
            > 1.0 => null,
            >= 0.66 => "VolumeHigh",
            >= 0.33 => "VolumeMedium",
            > 0.0 => "VolumeLow",
            < 0.0 => null,
            _ => "VolumeMuted"
        };
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
