/*
 * Returns a team's abbreviation, or the given default when the team or its abbreviation is null.
 */
using LanvaLix.Sport;

namespace Pelberia.Editor.Infrastructure.Extensions;

public static class TeamRefExtensions
{
    public static string GetTeamAbbrOrDefault(this TeamRef teamRef, string defaultName = "Unknown")
    {
        return teamRef?.Abbr ?? defaultName;
    }
}
