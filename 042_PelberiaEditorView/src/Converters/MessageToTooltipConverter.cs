using System;
using System.Globalization;
using Avalonia.Data.Converters;

namespace Pelberia.Editor.View.Converters;

/// <summary>
/// The tooltip of an edit's message bar: unread messages before messages; none without any.
/// </summary>
public class MessageToTooltipConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        MessageToBrushConverter.MarkerKey(value) switch
        {
            "UnreadMessage" => "Has unread messages",
            "HasMessage" => "Has messages",
            _ => null
        };

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
