using System;
using System.Globalization;
using System.Linq;
using Avalonia.Data.Converters;
using Pelberia.Editor.ViewModel.Services.Messaging;

namespace Pelberia.Editor.View.Converters;

/// <summary>
/// The tooltip of an edit's message bar: unread messages before messages; none without any.
/// </summary>
public class MessageToTooltipConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is not EditMessageStats stats)
            return null;

        if (stats.ClipStats.Values.Any(t => t.UnreadMessages > 0))
            return "Has unread messages";

        return stats.ClipStats.Values.Any(t => t.TotalMessages > 0) ? "Has messages" : null;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
