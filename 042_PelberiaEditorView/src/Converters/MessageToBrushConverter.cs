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
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is not EditMessageStats stats)
            return null;

        if (stats.ClipStats.Values.Any(t => t.UnreadMessages > 0))
            return Application.Current?.FindResource("UnreadMessage");

        return stats.ClipStats.Values.Any(t => t.TotalMessages > 0)
            ? Application.Current?.FindResource("HasMessage")
            : null;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
