/*
 * Extends the base games service with several calls: searching games by season, team and month or
 * by a data filter, loading multi-game events for several filters, looking up games by id, and
 * getting a team's schedule for a season.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;

namespace Pelberia.Baseball.Data.Service;

public interface IGamesDataService : IGamesDataServiceBase
{
    Task<IEnumerable<Game>> SearchGames(DataSourceType source, Season season, Team team, int? month, CancellationToken cancellation = default);

    Task<IReadOnlyCollection<IMultiGameGame>> SearchGames(DataFilter filter, CancellationToken cancellation = default);

    /// <summary>
    /// Results are keyed by DataFilter. An optional IProgress&lt;string&gt; can receive text
    /// progress while loading runs.
    /// </summary>
    Task<IReadOnlyDictionary<DataFilter, IEnumerable<IMultiGameGame>>> GetMultiGameEvents(DataFilter[] filters, IProgress<string> progressReporter = null, CancellationToken cancellation = default);

    Task<IEnumerable<IMultiGameGame>> GetMultiGameGames(string[] gameIds, CancellationToken cancellation = default);
    
    Task<IReadOnlyList<Game>> GetTeamSchedule(EntityId teamId, EntityId seasonId, CancellationToken cancellation = default);
}
