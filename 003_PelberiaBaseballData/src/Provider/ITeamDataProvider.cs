/*
 * Declares team data access: lookups by id, league, season, division, owner team and external ids,
 * a suggestion query and a search, and insert, update and delete over batches of teams. Local and
 * Web return the same interface, so one implementation can expose two sources behind identical
 * calls. Several lookups take a syncToOffline flag. GetByLeague and GetBySeason require the caller
 * to pass it, while GetScopedBySeason takes no such flag at all.
 */
using Pelberia.Api.Commands.Baseball;
using LanvaLix.Baseball.Consolidated.Source;
using LanvaLix.Baseball;
using LanvaLix.Sport;
using System.Threading;

namespace Pelberia.Baseball.Data.Provider;

public interface ITeamDataProvider
{
    ITeamDataProvider Local { get; }

    ITeamDataProvider Web { get; }

    Task<IEnumerable<Team>> GetById(IEnumerable<String> teamIds, bool syncToOffline = false, CancellationToken cancellation = default);

    Task<IEnumerable<Team>> GetByLeague(IEnumerable<String> leagueIds, bool syncToOffline, CancellationToken cancellation = default);

    Task<IEnumerable<Team>> GetBySeason(String sportId, String seasonId, Boolean syncToOffline, CancellationToken cancellation = default);

    Task<IEnumerable<Team>> GetScopedBySeason(String sportId, String seasonId, CancellationToken cancellation = default);

    Task<IEnumerable<Team>> GetByDivision(String divisionId, CancellationToken cancellation = default);

    /// <summary>
    /// Takes a count named take alongside the player type, data source, league, season and search
    /// text, and returns TeamSearchResult items rather than Team entities.
    /// </summary>
    Task<IEnumerable<TeamSearchResult>> Suggest(
        String sportId,
        SuggestPlayerType playerType, 
        Datasource dataSource, 
        String leagueId, 
        String seasonId, 
        String searchText, 
        int take, 
        CancellationToken cancellation = default);

    /// <summary>
    /// Search teams to exchange games
    /// </summary>
    /// <param name="leagueId">if passed the leagueId will be filtered</param>
    Task<IEnumerable<Team>> Search(String sportId, String searchTerm, string leagueId = null, CancellationToken cancellation = default);

    /// <summary>
    /// Gets Teams by external Ids
    /// </summary>
    /// <param name="type">the external source type</param>
    /// <param name="ids">the external ids</param>
    /// <returns>a dictionary with external ids as keys and team lists as values</returns>
    Task<Dictionary<String, IEnumerable<Team>>> GetByExternalIds(ExternalSourceType type, IEnumerable<String> ids, CancellationToken cancellationToken = default);

    Task<IEnumerable<Team>> GetByOwnerTeam(String sportId, String ownerTeamId, CancellationToken cancellation = default);
    
    Task Insert(IEnumerable<Team> teams);
    
    Task Update(IEnumerable<Team> teams);
    
    Task DeleteById(IEnumerable<String> teamIds);

    /// <summary>
    /// Answers synchronously, unlike every other member here, whether the given team id was created
    /// offline in the current session.
    /// </summary>
    bool IsCreatedOfflineInSameSession(String teamId);

    /// <summary>
    /// Takes a dictionary from string keys to lists of external ids, which are all applied under
    /// the one source type passed first.
    /// </summary>
    Task UpdateExternalIds(ExternalSourceType type, Dictionary<string, List<ExternalSourceId>> teamsToUpdate, CancellationToken cancellation = default);
}
