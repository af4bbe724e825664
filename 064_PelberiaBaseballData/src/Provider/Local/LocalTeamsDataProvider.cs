/*
 * Serves team lookups from local storage: most queries pass a predicate over Team to the inherited
 * _store, while season lookups read a separate store of TeamsBySeasonEntity keyed by season id.
 * Local points back at this instance and Web throws, so this provider only offers its local side.
 * Scoped lists and suggestions complete empty, and external id updates complete without storing
 * anything.
 */
using Pelberia.Api.Commands;
using Pelberia.Api.Commands.Baseball;
using Pelberia.Data.Entities;
using Pelberia.Data.OfflineSupport;
using LanvaLix.Baseball.Consolidated.Source;
using LanvaLix.Baseball;
using LanvaLix.Sport;
using Pelberia;

namespace Pelberia.Baseball.Data.Provider.Local;

internal sealed class LocalTeamsDataProvider: LocalDataProviderBase<Team>, ITeamDataProvider
{
    private readonly IPermanentStore<TeamsBySeasonEntity> _teamsBySeasonStore;


    internal LocalTeamsDataProvider(
        IPermanentStore<Team> store, IPermanentStore<TeamsBySeasonEntity> teamsBySeasonStore, IChangesStore<Team> changeStore, IdFactory idFactory
    )
        : base(store, changeStore, idFactory)
    {
        _teamsBySeasonStore = teamsBySeasonStore;
    }

    ITeamDataProvider ITeamDataProvider.Local => this;

    /// <summary>
    /// Asking this local provider for its web counterpart throws InvalidOperationException.
    /// </summary>
    ITeamDataProvider ITeamDataProvider.Web => throw new InvalidOperationException();

    public async Task<IEnumerable<Team>> GetBySeason(string sportId, string? seasonId, bool syncToOffline, CancellationToken cancellation = default)
    {
        // Without a season id the result is every team of the sport that has no Owner; with one,
        // the season store's entry is used instead.
        if (string.IsNullOrEmpty(seasonId))
        {
            return await _store.QueryAsync(t => t.Sport.Id == sportId && t.Owner == null, cancellation);
        }

        var result = await _teamsBySeasonStore.GetAsync(seasonId, cancellation);

        // The season entity is fetched with seasonId as its key; if none is stored, the
        // null-conditional access makes the method return null rather than an empty sequence.
        return result?.Teams;
    }

    public Task<IEnumerable<Team>> GetScopedBySeason(string sportId, string? seasonId, CancellationToken cancellation = default)
    {
        return Task.FromResult<IEnumerable<Team>>([]);
    }
        
    public Task<IEnumerable<Team>> Search(string sportId, string searchTerm, string leagueId = null, CancellationToken cancellation = default)
    {
        // A null leagueId matches teams in any league, including those without one; otherwise a
        // team needs a non-null League with that Id.
        return _store.QueryAsync(t => t.Sport.Id == sportId && t.Name.Contains(searchTerm) && (leagueId == null || (t.League != null && t.League.Id == leagueId)), cancellation);
    }

    public async Task<Dictionary<string, IEnumerable<Team>>> GetByExternalIds(ExternalSourceType type, IEnumerable<string> ids, CancellationToken cancellation = default)
    {
        // Each input id becomes a key holding its own query result, so an id with no match still
        // gets an entry, and a repeated id makes Dictionary.Add throw ArgumentException.
        var result = new Dictionary<string, IEnumerable<Team>>(ids.Count());

        foreach (var id in ids)
        {
            // A team matches when any of its ExternalSourceIds has this Value; one store query
            // runs per id.
            var found = await _store.QueryAsync(e => e.ExternalSourceIds.Select(s => s.Value).Any(v => v == id), cancellation);
            result.Add(id, found);
        }

        return result;
    }

    public Task<IEnumerable<Team>> GetByOwnerTeam(string sportId, string ownerTeamId, CancellationToken cancellation = default)
    {
        // Owner and Owner.Team are checked for null first, so teams without an owner or an owning
        // team never match.
        return _store.QueryAsync(t => t.Sport.Id == sportId && t.Owner != null && t.Owner.Team != null && t.Owner.Team.Id == ownerTeamId, cancellation);
    }

    public Task<IEnumerable<Team>> GetById(IEnumerable<string> teamIds, bool syncToOffline = false, CancellationToken cancellation = default)
    {
        if (teamIds.IsEmpty())
        {
            return Task.FromResult(Enumerable.Empty<Team>());
        }

        return _store.QueryAsync(t => teamIds.Contains(t.Id),
            cancellation
        );
    }

    public Task<IEnumerable<Team>> GetByLeague(IEnumerable<string> leagueIds, bool syncToOffline, CancellationToken cancellation = default)
    {
        if (leagueIds.IsEmpty())
        {
            return Task.FromResult(Enumerable.Empty<Team>());
        }

        return _store.QueryAsync(team => team.League != null && leagueIds.Contains(team.League.Id), cancellation);
    }
        
    public Task<IEnumerable<Team>> GetByDivision(string divisionId, CancellationToken cancellation = default)
        => _store.QueryAsync(t => t.Division != null && t.Division.Id == divisionId, cancellation);

    public Task<IEnumerable<TeamSearchResult>> Suggest(
        string sportId,
        SuggestPlayerType playerType,
        Datasource dataSource,
        string leagueId,
        string seasonId,
        string searchText,
        int take,
        CancellationToken cancellation = default
    )
    {
        return Task.FromResult<IEnumerable<TeamSearchResult>>([]);
    }

    Task ITeamDataProvider.UpdateExternalIds(ExternalSourceType type, Dictionary<string, List<ExternalSourceId>> teamsToUpdate, CancellationToken cancellationToken)
        => Task.CompletedTask;
}
