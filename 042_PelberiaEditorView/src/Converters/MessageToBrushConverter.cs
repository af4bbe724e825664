using System;
using System.Globalization;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Pelberia.Editor.ViewModel.Services.Messaging;

namespace Pelberia.Editor.View.Converters;

/// <summary>
/// The colour of an edit's message bar: "UnreadMessage" while any of its clip threads has unread
/// messages, "HasMessage" while any has messages, none otherwise.
/// </summary>
public class MessageToBrushConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        MarkerKey(value) is { } key ? Application.Current?.FindResource(key) : null;

    /// <summary>
    /// The message bar's marker for an edit's stats (the brush's resource key), or null; the
    /// tooltip converter names the same marker.
    /// </summary>
    internal static string? MarkerKey(object? value) =>
        value is not EditMessageStats stats ? null
        : stats.ClipStats.Values.Any(t => t.IsUnread) ? "UnreadMessage"
        : stats.ClipStats.Values.Any(t => t.TotalMessages > 0) ? "HasMessage"
        : null;

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
