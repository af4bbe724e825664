/*
 * Declares one asynchronous query that returns basketball game statistics for a league, season,
 * competition, division and team, with an optional cancellation token.
 */
using TelvaRia.Model;
using TelvaRia.Model.DataFilters;

namespace TelvaRia.Core.Services.Reporting.Games;

public interface IGameStatsServiceBase
{
    Task<IReadOnlyCollection<BasketballGameStats>> GetGameStats(
        EntityId league,
        EntityId season, 
        EntityId competition, 
        EntityId division, 
        EntityId team, 
        CancellationToken cancellationToken = default);
}
