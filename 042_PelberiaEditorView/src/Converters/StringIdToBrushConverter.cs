/*
 * Gives each string id a stable translucent colour by hashing it and spreading the hash over three
 * channels; non-string input gets one shared dark brush.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Media;

namespace Pelberia.Editor.View.Converters;

public class StringIdToBrushConverter : IValueConverter
{
    private static readonly SolidColorBrush UnknownBrush = new SolidColorBrush(Color.Parse("#ff212529"));

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is string id)
        {
            // FNV-1a over the chars is stable across runs, unlike string.GetHashCode, so an id
            // keeps its colour across sessions.
            var hash = GetStableHash(id);

            // Clamp values to 40..215 to avoid very dark/light colors
            byte r = (byte)(40 + hash % (256 - 80));
            // The hash is read as base-176 digits, one per channel: hash 1000 gives r = 40 + 120 =
            // 160, then 5 gives g = 45, then 0 gives b = 40.
            hash /= 256 - 80;
            byte g = (byte)(40 + hash % (256 - 80));
            hash /= 256 - 80;
            byte b = (byte)(40 + hash % (256 - 80));

            return new SolidColorBrush(Color.FromArgb(220, r, g, b));
        }

        return UnknownBrush;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }

    private static uint GetStableHash(string input)
    {
        unchecked
        {
            const uint FnvPrime = 16777619;
            uint hash = 2166136261;
            foreach (char c in input)
            {
                hash = hash ^ c;
                hash = hash * FnvPrime;
            }

            return hash;
        }
    }
}
