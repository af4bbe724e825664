using System;
using System.Globalization;
using Avalonia.Data.Converters;

namespace Pelberia.Editor.View.Converters;

/// <summary>
/// A message time as people read it, in local time: the time alone for today, "Yesterday" and
/// the time for yesterday, the date and time before that.
/// </summary>
public class DateTimeToHumanReadableDateTimeConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is not DateTime time)
            return null;

        var local = time.Kind == DateTimeKind.Utc ? time.ToLocalTime() : time;
        var today = DateTime.Now.Date;
        if (local.Date == today)
            return local.ToString("t", culture);
        if (local.Date == today.AddDays(-1))
            return $"Yesterday {local.ToString("t", culture)}";
        return local.ToString("g", culture);
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
