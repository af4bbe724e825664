/*
 * Formats a game's teams as "away@home", either falling back to whichever side has an abbreviation
 * or filling each missing side with a default name through the team-level helper.
 */
using LanvaLix.Sport;

namespace Pelberia.Editor.Infrastructure.Extensions;

public static class GameRefExtensions
{
    public static string GetGameTeams(this GameRef gameRef)
    {
        var awayTeam = gameRef?.AwayTeam?.Abbr;
        var homeTeam = gameRef?.HomeTeam?.Abbr;

        if (!string.IsNullOrEmpty(awayTeam) && !string.IsNullOrEmpty(homeTeam))
        {
            return $"{awayTeam}@{homeTeam}";
        }

        if (!string.IsNullOrEmpty(homeTeam))
        {
            return homeTeam;
        }

        if (!string.IsNullOrEmpty(awayTeam))
        {
            return awayTeam;
        }

        // Null when neither side has a non-empty abbreviation, including when gameRef itself is
        // null.
        return null;
    }

    public static string GetGameTeamsOrDefault(this GameRef gameRef, string defaultTeamName = "Unknown")
    {
        // gameRef itself must be non-null here, and an empty abbreviation is kept rather than
        // replaced by the default.
        var awayTeam = gameRef.AwayTeam.GetTeamAbbrOrDefault(defaultTeamName);
        var homeTeam = gameRef.HomeTeam.GetTeamAbbrOrDefault(defaultTeamName);

        return $"{awayTeam}@{homeTeam}";
    }
}
