using System;
using System.Collections.Generic;
using System.Globalization;
using SkiaSharp;

namespace Pelberia.Editor.ViewModel.Model;

/// <summary>
/// What a clip's tooltip on the timeline shows; the timeline bridges fill it from the clip.
/// </summary>
public class CustomerClipTooltipData
{
    public string IncidentTitle { get; set; }
    public string SubTitle { get; set; }
    public string Comments { get; set; }
    /// <summary>
    /// The event colour as text (e.g. "#FF0000"), parsed by the tooltip view model.
    /// </summary>
    public string IncidentColor { get; set; }
    public TooltipSegmentData? Segment { get; set; }
    public ResultingPlayerAndTeamTooltipTagData[] ResultingPlayers { get; set; }
    public PlayerAndTeamTooltipTagData[] PlayerAndTeamTags { get; set; }
    public string[] Players { get; set; }
    public string[] Teams { get; set; }
    public GameData? GameData { get; set; }
    public uint PeriodsCount { get; set; }
    public TooltipTagData[] UserTags { get; set; }
    public TooltipTagData[] UserInstanceTags { get; set; }
    public TooltipTagData[] PlayTypeTags { get; set; }
    public string SimpleTextOverlay { get; set; }
    public bool ShowGameData { get; set; }
}

public record TooltipSegmentData(string Name, SKColor Color);

public record TooltipTagData(string Text, SKColor BackgroundColor, SKColor TextColor);

public record PlayerAndTeamTooltipTagData(string Player, string Team, string Text, SKColor BackgroundColor, SKColor TextColor);

public record ResultingPlayerAndTeamTooltipTagData(string Player, string Team, string Result);

/// <summary>
/// The game a clip was taken from, with the period and game clock of the clip.
/// </summary>
public class GameData
{
    public string? Name { get; set; }
    public DateTime? Date { get; set; }
    public GameTeamData? HomeTeam { get; set; }
    public GameTeamData? AwayTeam { get; set; }
    public uint? GameQuarter { get; set; }
    public DateTime? GameClock { get; set; }
}

public class GameTeamData
{
    public string? FullName { get; set; }
    public string? Abbr { get; set; }
}

/// <summary>
/// Texts of a clip's game data for tooltips; a missing game gives empty texts.
/// </summary>
public static class GameDataFormatter
{
    /// <summary>
    /// "Away @ Home, date" from the teams' abbreviations (full names when there is none).
    /// </summary>
    public static string GameDescription(GameData? gameData, CultureInfo culture)
    {
        if (gameData == null)
        {
            return string.Empty;
        }

        var date = GetDateOrDefault(gameData, culture);
        var teams = GetTeams(gameData);
        return string.IsNullOrEmpty(date) ? teams : string.IsNullOrEmpty(teams) ? date : $"{teams}, {date}";
    }

    public static string GetNameOrDefault(GameData? gameData)
        => string.IsNullOrEmpty(gameData?.Name) ? GetTeams(gameData) : gameData.Name;

    public static string GetDateOrDefault(GameData? gameData, CultureInfo culture)
        => gameData?.Date?.ToString("d", culture) ?? string.Empty;

    /// <summary>
    /// As the timeline's interval labels: periods beyond the count are overtimes ("OT1"), two
    /// periods are halves ("H1"), otherwise quarters ("Q1").
    /// </summary>
    public static string GamePeriod(GameData? gameData, uint periodsCount)
    {
        if (gameData?.GameQuarter is not { } period || period == 0)
        {
            return string.Empty;
        }

        if (periodsCount > 0 && period > periodsCount)
        {
            return $"OT{period - periodsCount}";
        }

        return periodsCount == 2 ? $"H{period}" : $"Q{period}";
    }

    /// <summary>
    /// Minutes and seconds of the game clock ("07:45").
    /// </summary>
    public static string GameClock(GameData? gameData)
        => gameData?.GameClock is { } clock ? $"{clock.Minute:D2}:{clock.Second:D2}" : string.Empty;

    private static string GetTeams(GameData? gameData)
    {
        var away = gameData?.AwayTeam?.Abbr ?? gameData?.AwayTeam?.FullName;
        var home = gameData?.HomeTeam?.Abbr ?? gameData?.HomeTeam?.FullName;
        return away == null || home == null ? away ?? home ?? string.Empty : $"{away} @ {home}";
    }
}
