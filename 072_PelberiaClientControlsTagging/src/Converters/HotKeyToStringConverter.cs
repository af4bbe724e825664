using System.Globalization;
using Avalonia.Data.Converters;
using Pelberia.Client.Skia.Services;

namespace Pelberia.Client.Controls.Tagging.Converters;

/// <summary>
/// Shows a hotkey as its text in the key entry box and reads the typed text back as a hotkey; no
/// hotkey shows as empty text.
/// </summary>
public class HotKeyToStringConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is HotKey hotKey && !hotKey.IsNone ? hotKey.ToString() : string.Empty;

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is string text && !string.IsNullOrEmpty(text) ? HotKey.FromString(text) : HotKey.None;
}
