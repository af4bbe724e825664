/*
 * Turns a FullGamePlayback value into display text for one-way bindings; converting back throws.
 */
using System;
using System.Globalization;
using Avalonia;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Pelberia.Editor.Model.Playback;

namespace Pelberia.Editor.View.Converters;

public class FullGamePlaybackToStringConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is not FullGamePlayback playbackMode)
        {
            // UnsetValue, unlike null, tells the binding that no value was produced, so it uses
            // its fallback or default instead.
            return AvaloniaProperty.UnsetValue;
        }

        // The four listed modes get spaced labels; any other enum value shows its name through
        // ToString.
        return playbackMode switch
        {
            FullGamePlayback.SingleClip => "Single Clip",
            FullGamePlayback.SingleClipLoop => "Single Clip Loop",
            FullGamePlayback.ClipToClip => "Clip-to-Clip",
            FullGamePlayback.ContinuousPlay => "Continuous Play",
            _ => playbackMode.ToString()
        };
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
