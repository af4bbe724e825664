using System;
using System.Globalization;
using Avalonia.Data.Converters;
using Humanizer;

namespace Pelberia.Editor.View.ValueConverters;

/// <summary>
/// Shows a game type as words ("RegularSeason" as "Regular season"); nothing for no type.
/// </summary>
public class GameTypeToHumanReadableStringConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => value switch
    {
        null => null,
        Enum gameType => gameType.Humanize(),
        _ => value.ToString()?.Humanize(),
    };

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
