/*
 * Defines the roster commands. They inherit only read-only commands and add writes solely as Temp
 * variants. Lookups cover team and period, last-updated sync in paged, counted and list forms,
 * prefix search, player ids, and a drill-down from leagues to years to teams to rosters. Most
 * lookups accept an optional Source and AtbatRole filter.
 */
using LanvaLix;
using LanvaLix.Baseball;
using LanvaLix.Sport;

namespace Pelberia.Api.Commands.Baseball;

/// <summary>
/// Only IReadOnlyCommands is inherited, so CreateTemp, UpdateTemp and DeleteTemp are the only
/// writes this set offers.
/// </summary>
public interface IBaseballTeamRostersCommands<TPlayer, TBaseTeamRoster> : IReadOnlyCommands<TBaseTeamRoster>
    where TBaseTeamRoster : BatballTeamRoster<TPlayer> where TPlayer : LanvaLix.Sport.BatballPlayer
{
    /// <summary>
    /// startDate is required while endDate is optional.
    /// </summary>
    Task<PagedResponse<TBaseTeamRoster>> GetByTeamAndTimePeriod(string teamId, DateTime startDate, DateTime? endDate = null, int? skip = null, int? take = null, CancellationToken cancellationToken = default);

    /// <summary>
    /// includeDeleted defaults to true rather than false or null, so a caller has to pass false
    /// explicitly to ask otherwise.
    /// </summary>
    Task<PagedResponse<TBaseTeamRoster>> GetByLastUpdated(string sportId, DateTime? lastUpdated = null, DateTime? startDate = null, bool? includeDeleted = true, int? skip = null, int? take = null, CancellationToken cancellationToken = default);
    
    /// <summary>
    /// The count form takes the same filters without skip and take, and the results form below
    /// returns a plain List instead of a PagedResponse.
    /// </summary>
    Task<long> GetByLastUpdatedCount(string sportId, DateTime? lastUpdated = null, DateTime? startDate = null, bool? includeDeleted = true, CancellationToken cancellationToken = default);

    Task<List<TBaseTeamRoster>> GetByLastUpdatedResults(string sportId, DateTime? lastUpdated = null, DateTime? startDate = null, bool? includeDeleted = true, int? skip = null, int? take = null, CancellationToken cancellationToken = default);
    
    /// <summary>
    /// In this overload every filter is optional; the sorted overload below requires sportId and
    /// date positionally and adds a sequence of SortOrder keys.
    /// </summary>
    Task<PagedResponse<TBaseTeamRoster>> SearchByPrefix(string prefix, DateTime? date = null, string sportId = null, Source? source = null, AtbatRole? role = null, int? skip = null, int? take = null, CancellationToken cancellationToken = default);

    /// <summary>
    /// The same search, sorted by the given keys in order.
    /// </summary>
    Task<PagedResponse<TBaseTeamRoster>> SearchByPrefix(string prefix, string sportId, DateTime? date, IEnumerable<SortOrder> sortOrders, int? skip = null, int? take = null, CancellationToken cancellationToken = default);

    /// <summary>
    /// Rosters and players are paged separately, and sportId comes first here, while SearchByPrefix
    /// puts prefix first.
    /// </summary>
    Task<Response<TeamRosterAndPlayerSearchResult<TPlayer, TBaseTeamRoster>>> SearchRostersAndPlayersByPrefix(
        string sportId, string prefix, DateTime? date = null, Source? source = null, AtbatRole? role = null,
        int? skipRosters = null, int? takeRosters = null, int? skipPlayers = null, int? takePlayers = null, CancellationToken cancellationToken = default);

    /// <summary>
    /// includeIgnoredLeagues defaults to false, and both dates are optional.
    /// </summary>
    Task<PagedResponse<TBaseTeamRoster>> GetByPlayers(IEnumerable<string> playerIds, DateTime? startDate = null, DateTime? endDate = null, Source? source = null, AtbatRole? role = null, bool includeIgnoredLeagues = false, int? skip = null, int? take = null, CancellationToken cancellationToken = default);
    
    /// <summary>
    /// These four methods chain: leagues, then years for chosen leagues, then teams for leagues and
    /// years, then rosters for teams and years, each with the same optional Source and AtbatRole.
    /// </summary>
    Task<List<League>> GetLeagues(Source? source = null, AtbatRole? role = null, CancellationToken cancellationToken = default);
    
    Task<List<int>> GetYearsByLeagues(IEnumerable<string> leaguesIds, Source? source = null, AtbatRole? role = null, CancellationToken cancellationToken = default);
    
    Task<List<Team>> GetTeamsByLeaguesAndYears(IEnumerable<string> leaguesIds, IEnumerable<int> years, Source? source = null, AtbatRole? role = null, CancellationToken cancellationToken = default);

    Task<PagedResponse<TBaseTeamRoster>> GetByTeamsAndYears(IEnumerable<string> teamsIds, IEnumerable<int> years, Source? source = null, AtbatRole? role = null, int? skip = null, int? take = null, CancellationToken cancellationToken = default);
    
    /// <summary>
    /// The Temp methods follow the shape of create, update and delete: CreateTemp returns the id,
    /// UpdateTemp returns a Response, and DeleteTemp returns a bare Task.
    /// </summary>
    Task<Response<string>> CreateTemp(TBaseTeamRoster item, CancellationToken cancellationToken = default);

    Task<Response> UpdateTemp(TBaseTeamRoster item, CancellationToken cancellationToken = default);

    Task DeleteTemp(string id, CancellationToken cancellationToken = default);
    
    /// <summary>
    /// Takes a List of player ids, and both dates are required, unlike the optional ranges above.
    /// </summary>
    Task<List<string>> GetActivePlayersIds(List<string> playerIds, string teamId, DateTime startDate, DateTime endDate, CancellationToken cancellationToken = default);
}
