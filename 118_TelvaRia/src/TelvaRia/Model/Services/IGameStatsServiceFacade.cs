/*
 * Asynchronous game statistics for one team, given league, season, competition and division ids.
 * The plain query has variants named for play types, shot types and shot distances. A separate
 * query lists a team's opponent teams.
 */
namespace TelvaRia.Model.Services;

using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.Games;

public interface IGameStatsServiceFacade
{
    /// <summary>
    /// The four stats methods share one parameter list: league, season, competition, division and
    /// team ids, then an optional token.
    /// </summary>
    Task<IReadOnlyCollection<BasketballGameStats>> GetGameStats(EntityId league, EntityId season, EntityId competition, EntityId division, EntityId team, CancellationToken cancellationToken = default);

    Task<IReadOnlyCollection<BasketballGameStats>> GetGameStatsByPlayTypes(EntityId league, EntityId season, EntityId competition, EntityId division, EntityId team, CancellationToken cancellationToken = default);

    /// <summary>
    /// This alone takes a conference id, and it returns teams rather than game stats.
    /// </summary>
    Task<IReadOnlyCollection<Team>> GetOpponentTeams(EntityId leagueId, EntityId seasonId, EntityId competitionId, EntityId divisionId, EntityId conferenceId, EntityId teamId, CancellationToken cancellationToken = default);

    Task<IReadOnlyCollection<BasketballGameStats>> GetGameStatsByShotTypes(EntityId league, EntityId season, EntityId competition, EntityId division, EntityId team, CancellationToken cancellationToken = default);

    Task<IReadOnlyCollection<BasketballGameStats>> GetGameStatsByShotDistances(EntityId league, EntityId season, EntityId competition, EntityId division, EntityId team, CancellationToken cancellationToken = default);
}
