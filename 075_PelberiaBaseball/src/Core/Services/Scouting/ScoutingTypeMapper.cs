/*
 * Picks the scouting type by checking, in order, whether the filtered team is the user's own team,
 * appears in the user's schedule, or shares the user's league while a schedule exists. Otherwise
 * the team is treated as an opponent not on the schedule.
 */
using System.Linq;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Core.Services.Scouting;

public sealed class ScoutingTypeMapper : IScoutingTypeMapper
{
    public ScoutingType Map(ScoutingContext context)
    {
        if (context.UserTeamId == context.FilterTeamId)
        {
            return ScoutingType.OwnGames;
        }

        if (IsFilterTeamOnSchedule(context))
        {
            return ScoutingType.OpponentOnSchedule;
        }

        // A team in the same league counts as on the schedule even with no game listed against it,
        // but only if some schedule was loaded.
        if (HasSchedule(context) && IsSameLeague(context))
        {
            return ScoutingType.OpponentOnSchedule;
        }

        return ScoutingType.OpponentNotOnSchedule;
    }

    private static bool IsFilterTeamOnSchedule(ScoutingContext context)
    {
        return context.UserTeamSchedule.Any(game =>
            game.HomeTeam.Team.Id == context.FilterTeamId ||
            game.AwayTeam.Team.Id == context.FilterTeamId);
    }

    private static bool HasSchedule(ScoutingContext context)
    {
        return context.UserTeamSchedule.Count > 0;
    }

    private static bool IsSameLeague(ScoutingContext context)
    {
        return context.UserLeagueId == context.FilterLeagueId;
    }
}
