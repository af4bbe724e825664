/*
 * Bundles the user's team, conference and league ids, the user team's schedule, and the league,
 * team and player type chosen for scouting into one object built by two factory methods. The
 * setters are private init, so values can only be set inside the factories. Create takes the
 * filter values from the data filter's main player filter. CreateForSingleGame takes the league
 * and team ids directly and fixes the player type to None.
 */
using System;
using System.Collections.Generic;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Core.Services.Scouting;

public sealed class ScoutingContext
{
    public EntityId UserTeamId { get; private init; }
    public EntityId UserConferenceId { get; private init; }
    public EntityId UserLeagueId { get; private init; }
    /// <summary>
    /// Defaults to an empty array, so the schedule is never null, even when no schedule is
    /// assigned.
    /// </summary>
    public IReadOnlyList<Game> UserTeamSchedule { get; private init; } = Array.Empty<Game>();
    public EntityId FilterLeagueId { get; private init; }
    public EntityId FilterTeamId { get; private init; }
    public PlayerFilterType FilterPlayerType { get; private init; }

    public static ScoutingContext Create(DataFilter filter, User user, IScoutingUserContext userContext, IReadOnlyList<Game> schedule)
    {
        // The schedule is not checked. A null schedule is allowed and becomes an empty array
        // below.
        ArgumentNullException.ThrowIfNull(filter);
        ArgumentNullException.ThrowIfNull(user);
        ArgumentNullException.ThrowIfNull(userContext);

        // Only this main player filter feeds the three filter properties; nothing else on the data
        // filter is read.
        var mainPlayerFilter = filter.MainPlayerFilter;
        return new ScoutingContext
        {
            UserTeamId = user.TeamId,
            UserConferenceId = userContext.ConferenceId,
            UserLeagueId = userContext.LeagueId,
            UserTeamSchedule = schedule ?? Array.Empty<Game>(),
            FilterLeagueId = mainPlayerFilter.LeagueId,
            FilterTeamId = mainPlayerFilter.TeamId,
            FilterPlayerType = mainPlayerFilter.PlayerType
        };
    }

    /// <summary>
    /// The caller supplies the filter league and team directly and no data filter is needed, so
    /// FilterPlayerType is always None.
    /// </summary>
    public static ScoutingContext CreateForSingleGame(
        User user,
        IScoutingUserContext userContext,
        EntityId filterLeagueId,
        EntityId filterTeamId,
        IReadOnlyList<Game> schedule)
    {
        ArgumentNullException.ThrowIfNull(user);
        ArgumentNullException.ThrowIfNull(userContext);

        return new ScoutingContext
        {
            UserTeamId = user.TeamId,
            UserConferenceId = userContext.ConferenceId,
            UserLeagueId = userContext.LeagueId,
            UserTeamSchedule = schedule ?? Array.Empty<Game>(),
            FilterLeagueId = filterLeagueId,
            FilterTeamId = filterTeamId,
            FilterPlayerType = PlayerFilterType.None
        };
    }
}
