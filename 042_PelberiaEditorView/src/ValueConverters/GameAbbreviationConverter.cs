using System;
using System.Globalization;
using Avalonia.Data.Converters;

namespace Pelberia.Editor.View.ValueConverters;

/// <summary>
/// The assigned game as "AWAY @ HOME" (the teams' abbreviations, else their names, else the
/// game's name); another value shows as its text; with none assigned, the parameter's text
/// ("Add Game").
/// </summary>
public class GameAbbreviationConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        switch (value)
        {
            case null:
                return parameter?.ToString();
            case LanvaLix.Sport.Game game when game.AwayTeam != null && game.HomeTeam != null:
                return $"{game.AwayTeam.Abbr ?? game.AwayTeam.Name} @ {game.HomeTeam.Abbr ?? game.HomeTeam.Name}";
            case LanvaLix.Sport.Game game:
                return game.Name;
            default:
                return value.ToString();
        }
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
