/*
 * Picks a chat bubble's corner rounding from three booleans bound in order: first, last, mine; any
 * other count or type yields null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Avalonia;
using Avalonia.Data.Converters;

namespace Pelberia.Editor.View.Converters;

public class MessageBubbleLocationToCornerRadiusConverter : IMultiValueConverter
{
    private const double Rounded = 5;

    public object? Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
    {
        if (values is { Count: 3 } && values[0] is bool isFirst && values[1] is bool isLast && values[2] is bool isMine)
        {
            // CornerRadius takes top-left, top-right, bottom-right, bottom-left; e.g. first, not
            // last, mine gives (5, 0, 5, 5), and not first, last, not mine gives (5, 5, 5, 0).
            return isFirst
                ? new CornerRadius(Rounded, GetRoundedIf(isLast), GetRoundedIf(isMine), Rounded)
                : new CornerRadius(GetRoundedIf(isLast), Rounded, Rounded, GetRoundedIf(isMine));
        }

        return null;
    }

    private static double GetRoundedIf(bool predicate)
    {
        return predicate ? Rounded : 0;
    }
}
