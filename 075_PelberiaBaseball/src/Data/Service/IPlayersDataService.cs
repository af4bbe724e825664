/*
 * Finds players in several ways. It searches by season, league and team with a data source and
 * filter mode, optionally narrowed by role, or by string season and team ids, or by entity ids. It
 * also searches by term for each role and suggests teams and players together.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Data.Service;

public interface IPlayersDataService
{
    Task<IEnumerable<Player>> GetPlayers(EntityId seasonId,
        EntityId leagueId,
        EntityId teamId,
        DataSourceType datasource,
        DataFilterMode mode,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Takes season and team as strings rather than EntityId, and a role instead of a data source
    /// and mode.
    /// </summary>
    Task<IEnumerable<Player>> GetPlayers(string seasonId,
        string teamId,
        PlayerFilterType playerType,
        CancellationToken cancellationToken = default);

    Task<IEnumerable<Player>> GetPlayers(IEnumerable<EntityId> ids, CancellationToken cancellationToken = default);

    /// <summary>
    /// Matches the first overload with a PlayerFilterType added; mode comes just before the
    /// cancellation token.
    /// </summary>
    Task<IEnumerable<Player>> GetPlayers(
        EntityId seasonId,
        EntityId leagueId,
        EntityId teamId,
        DataSourceType datasource,
        PlayerFilterType playerType,
        DataFilterMode mode, CancellationToken cancellationToken = default);

    Task<IEnumerable<Player>> SearchPitchers(string term, CancellationToken cancellationToken = default);

    Task<IEnumerable<Player>> SearchBatters(string term, CancellationToken cancellationToken = default);

    Task<IEnumerable<Player>> SearchFielders(string term, CancellationToken cancellationToken = default);

    Task<IEnumerable<Player>> SearchBaserunners(string term, CancellationToken cancellationToken = default);
    
    Task<IEnumerable<Player>> SearchCatchers(string term, CancellationToken cancellationToken = default);   
    
    /// <summary>
    /// Takes separate takePlayers and takeTeams counts, and takes league, season and team as
    /// strings rather than EntityId.
    /// </summary>
    Task<IEnumerable<TeamOrPlayerSearchResult>> SuggestTeamsAndPlayers(
        DataSourceType dataSource,
        PlayerFilterType playerType,
        string leagueId,
        string seasonId,
        string teamId,
        string searchText,
        int takePlayers,
        int takeTeams,
        CancellationToken cancellationToken = default);
}
