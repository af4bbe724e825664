/*
 * Routes every player read and write through the offline-aware base class, which is built with a
 * web and a local IPlayerDataProvider and is handed each call as a lambda over a provider p. Reads
 * go through Query with a constant true or false delegate, and a few also pass a callback that
 * copies returned players or historical stats into local stores when syncToOffline is set. Writes
 * go through Execute with a second delegate that records the change in the change store and
 * updates the player search index at the same time. A few members bypass the base class and branch
 * on IsOnline or IsOffline directly, and two interface members throw.
 */
using Pelberia.Api.Commands.Baseball;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Data.Entities;
using Pelberia.Data.OfflineSupport;
using LanvaLix;
using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated.Reports;
using LanvaLix.Baseball.Consolidated.Source;
using LanvaLix.Baseball.HistoricalPlayerData;
using LanvaLix.Baseball.MergePlayer;
using LanvaLix.Sport;

namespace Pelberia.Baseball.Data.Provider;

internal sealed class PlayersDataProvider : OfflineSupportDataProviderBase<IPlayerDataProvider>,
    IPlayerDataProvider
{
    /// <summary>
    /// Search-capable player store: its Store is refreshed with players fetched for offline use,
    /// and its index is updated by the sync callbacks and by every write method.
    /// </summary>
    private readonly ISearchPermanentStore<Player> _playersStore;
    /// <summary>
    /// Holds HistoricalPlayerDataEntity rows for both pitchers and batters, passed to
    /// RefreshAsyncIf together with the caller's syncToOffline flag.
    /// </summary>
    private readonly IPermanentStore<HistoricalPlayerDataEntity> _historicalPlayerDataStore;
    /// <summary>
    /// Registers the inserts, updates and deletes made through this provider's write methods.
    /// </summary>
    private readonly IChangesStore<Player> _changeStore;

    internal PlayersDataProvider(IOfflineSupportDataProviderContext context, IPlayerDataProvider webProvider,
        IPlayerDataProvider localProvider, ISearchPermanentStore<Player> playersStore,
        IPermanentStore<HistoricalPlayerDataEntity> historicalPlayerDataStore, IChangesStore<Player> changesStore) :
        base(context, webProvider, localProvider)
    {
        _playersStore = playersStore;
        _historicalPlayerDataStore = historicalPlayerDataStore;
        _changeStore = changesStore;
    }

    public Task<IEnumerable<Player>> GetById(IEnumerable<string> ids, CancellationToken cancellation = default)
    {
        // Typical read: the lambda names the call to make on whichever provider the base class
        // supplies, with a constant true delegate and no sync callback.
        return Query(p => p.GetById(ids, cancellation), () => true, cancellation: cancellation);
    }

    Task<IEnumerable<string>> IPlayerDataProvider.GetHistoricalPlayerDataIds(string[] playerIds,
        CancellationToken cancellation)
    {
        // Explicit implementation, so it is reachable only through IPlayerDataProvider, and any
        // call throws InvalidOperationException.
        throw new InvalidOperationException();
    }

    public Task<IEnumerable<HistoricalPitcherDataResult>> GetHistoricalPitcherData(int season,
        IEnumerable<string> pitcherIds, IEnumerable<string> expressions, Source source, bool syncToOffline,
        CancellationToken cancellation = default)
    {
        // The callback maps each returned result to an entity tagged Pitcher with the season and
        // the result's PlayerId, placing the result in the pitcher slot. The entities go to
        // RefreshAsyncIf along with syncToOffline. Because Select is lazy, entities are built only
        // when the store enumerates the sequence.
        return Query(p => p.GetHistoricalPitcherData(season, pitcherIds, expressions, source, syncToOffline, cancellation), () => true, webData => _historicalPlayerDataStore.RefreshAsyncIf(syncToOffline,
            webData.Select(entry => new HistoricalPlayerDataEntity(PlayerType.Pitcher, season, entry.PlayerId, entry))), cancellation);
    }

    public Task<IEnumerable<HistoricalBatterDataResult>> GetHistoricalBatterData(int season,
        IEnumerable<string> batterIds, IEnumerable<string> expressions, Source source, bool syncToOffline,
        CancellationToken cancellation = default)
    {
        // Mirrors the pitcher read, but passes null for the pitcher slot and the result in the
        // following argument, with PlayerType.Batter, so both kinds share one store.
        return Query(p => p.GetHistoricalBatterData(season, batterIds, expressions, source, syncToOffline, cancellation), () => true, webData => _historicalPlayerDataStore.RefreshAsyncIf(syncToOffline,
            webData.Select(entry => new HistoricalPlayerDataEntity(PlayerType.Batter, season, entry.PlayerId, null, entry))), cancellation);
    }

    public Task<TeamRosterAndPlayerSearchResult<BaseballPlayer, BaseballTeamRoster>> SearchRostersAndPlayersByPrefix(
        string sportId, string searchTerm, DateTime? endDate = null, int? skipRosters = null, int? takeRosters = null,
        int? skipPlayers = null, int? takePlayers = null, CancellationToken cancellation = default)
    {
        return Query(p => p.SearchRostersAndPlayersByPrefix(sportId, searchTerm, endDate, skipRosters, takeRosters,
            skipPlayers, takePlayers, cancellation), () => true, cancellation: cancellation);
    }

    public Task<IEnumerable<Player>> GetPlayersWithoutRoster(bool syncToOffline, CancellationToken cancellation = default)
    {
        return Query(p => p.GetPlayersWithoutRoster(syncToOffline, cancellation), () => true,
            async webPlayers =>
            {
                // The refresh is awaited before indexing, so the index runs only after the players
                // are stored. The predicate given to TryIndexAsync is always true inside this
                // branch.
                if (syncToOffline)
                {
                    await _playersStore.Store.RefreshAsync(webPlayers);
                    await _playersStore.TryIndexAsync(webPlayers, () => syncToOffline);
                }
            }, cancellation);
    }

    public Task<IEnumerable<GameRef>> GetPlayerGames(string playerId, CancellationToken cancellation = default)
    {
        // Passes a false delegate instead of true, like every read below except GetPlayers and
        // GetUserOwnedPlayers. None of the false-delegate reads supply a sync callback.
        return Query(p => p.GetPlayerGames(playerId, cancellation), () => false, cancellation: cancellation);
    }

    public Task<IEnumerable<Player>> GetPlayers(IEnumerable<string> playerIds, CancellationToken cancellation = default)
    {
        return Query(p => p.GetPlayers(playerIds, cancellation), () => true, cancellation: cancellation);
    }

    public Task<Dictionary<string, IEnumerable<Player>>> GetByExternalIds(
        ExternalSourceType type, string[] ids, CancellationToken cancellation = default)
    {
        return Query(p => p.GetByExternalIds(type, ids, cancellation), () => false, cancellation: cancellation);
    }

    public Task<IEnumerable<BaseballPlayer>> GetUserOwnedPlayers(string sportId, string ownerTeamId, bool syncToOffline = false, CancellationToken cancellation = default)
    {
        // Same sync steps as GetPlayersWithoutRoster. Because syncToOffline defaults to false
        // here, callers that omit it get a callback that stores and indexes nothing.
        return Query(p => p.GetUserOwnedPlayers(sportId, ownerTeamId, syncToOffline, cancellation), () => true,
            async webPlayers =>
            {
                if (syncToOffline)
                {
                    await _playersStore.Store.RefreshAsync(webPlayers);
                    await _playersStore.TryIndexAsync(webPlayers, () => syncToOffline);
                }
            }, cancellation);
    }

    public Task<IEnumerable<PlayerSearchResult>> Suggest(string sportId, SuggestPlayerType playerType,
        Datasource dataSource, string leagueId, string seasonId, string teamId, string searchText, int take,
        CancellationToken cancellation = default)
    {
        return Query(p => p.Suggest(sportId, playerType, dataSource, leagueId, seasonId, teamId, searchText, take, cancellation), () => false, cancellation: cancellation);
    }

    public Task<IEnumerable<BaseballPlayer>> GetPitchers(string seasonId, string teamId,
        CancellationToken cancellation = default)
    {
        return Query(p => p.GetPitchers(seasonId, teamId, cancellation), () => false, cancellation: cancellation);
    }

    public Task<IEnumerable<BaseballPlayer>> GetBatters(string seasonId, string teamId,
        CancellationToken cancellation = default)
    {
        return Query(p => p.GetBatters(seasonId, teamId, cancellation), () => false, cancellation: cancellation);
    }

    public Task<IEnumerable<EventPlayerReport<BaseballPlayer>>> GetPitcherReport(IEnumerable<string> expressions, Source source,
        DataFilterMode mode, CancellationToken cancellation = default)
    {
        return Query(p => p.GetPitcherReport(expressions, source, mode, cancellation), () => false, cancellation: cancellation);
    }

    public Task<IEnumerable<EventPlayerReport<BaseballPlayer>>> GetBatterReport(IEnumerable<string> expressions,Source source, DataFilterMode mode,
        CancellationToken cancellation = default)
    {
        return Query(p => p.GetBatterReport(expressions, source, mode, cancellation), () => false, cancellation: cancellation);
    }

    public Task<IEnumerable<EventPlayerReport<BaseballPlayer>>> GetCatcherReport(IEnumerable<string> expressions, Source source, DataFilterMode mode,
        CancellationToken cancellation = default)
    {
        return Query(p => p.GetCatcherReport(expressions, source, mode, cancellation), () => false, cancellation: cancellation);
    }

    public Task<IEnumerable<EventPlayerReport<BaseballPlayer>>> GetFielderReport(IEnumerable<string> expressions, Source source, DataFilterMode mode,
        CancellationToken cancellation = default)
    {
        return Query(p => p.GetFielderReport(expressions, source, mode, cancellation), () => false, cancellation: cancellation);
    }

    public Task<IEnumerable<EventPlayerReport<BaseballPlayer>>> GetBaserunnerReport(IEnumerable<string> expressions, Source source, DataFilterMode mode,
        CancellationToken cancellation = default)
    {
        return Query(p => p.GetBaserunnerReport(expressions, source, mode, cancellation), () => false, cancellation: cancellation);
    }

    public Task<IEnumerable<EventBoxscoreReportResult>> GenerateBoxScoreReport(IEnumerable<string> expressions, Source source, DataFilterMode mode,
        CancellationToken cancellation = default)
    {
        return Query(p => p.GenerateBoxScoreReport(expressions, source, mode, cancellation), () => false, cancellation: cancellation);
    }

    public Task<string> MergePlayers(string oldPlayerId, string newPlayerId, IEnumerable<string> gameIds,
        IEnumerable<string> sessionIds, CancellationToken cancellation = default)
    {
        // Changes data but goes through Query rather than Execute, so nothing is registered in the
        // change store or the search index.
        return Query(p => p.MergePlayers(oldPlayerId, newPlayerId, gameIds, sessionIds, cancellation), () => false, cancellation: cancellation);
    }

    public Task<MergePlayerStatus> GetMergePlayersRequestStatus(string requestId, CancellationToken cancellation = default)
    {
        return Query(p => p.GetMergePlayersRequestStatus(requestId, cancellation), () => false, cancellation: cancellation);
    }

    Task IPlayerDataProvider.DeleteHistoricalPlayerData(IEnumerable<string> historicalPlayerDataIds)
    {
        // Explicit implementation; any call through the interface throws
        // InvalidOperationException.
        throw new InvalidOperationException();
    }

    public Task Insert(IEnumerable<Player> players)
    {
        // Execute receives the provider call, a second delegate, and the operation name. That
        // delegate starts the change-store registration and the index update together and
        // completes when both finish. The index predicate reads IsOffline when TryIndexAsync
        // evaluates it, not when Insert is called.
        return Execute(p => p.Insert(players), () => Task.WhenAll(_changeStore.RegisterAddAsync(players),
            _playersStore.TryIndexAsync(players, () => IsOffline)), "Insert");
    }

    public Task Update(IEnumerable<Player> players)
    {
        // Same pairing as Insert, registering an update instead of an add.
        return Execute(p => p.Update(players), () => Task.WhenAll(
            _changeStore.RegisterUpdateAsync(players), _playersStore.TryIndexAsync(players, () => IsOffline)), "Update");
    }

    public Task DeleteById(IEnumerable<string> playerIds)
    {
        // Deletes remove index entries by id with no predicate, unlike Insert and Update. The
        // delete is registered with the Player type given explicitly, because only ids are passed.
        return Execute(p => p.DeleteById(playerIds), () => Task.WhenAll(
            _changeStore.RegisterDeleteAsync<Player>(playerIds),
            _playersStore.TryRemoveIndexAsync(playerIds)), "DeleteById");
    }

    public bool IsCreatedOfflineInSameSession(string playerId)
    {
        // Answerable only by the local provider: when not offline it throws
        // InvalidOperationException instead of asking the web side.
        return IsOffline ? Local.IsCreatedOfflineInSameSession(playerId) : throw new InvalidOperationException();
    }

    public Task UpdateExternalIds(ExternalSourceType type,
        Dictionary<string, List<ExternalSourceId>> playersToUpdate,
        CancellationToken cancellation = default)
    {
        // Bypasses the base class. When online it forwards straight to the web provider. Otherwise
        // it returns a completed task and registers nothing in the change store, so the update is
        // not kept for later.
        return IsOnline ? Web.UpdateExternalIds(type, playersToUpdate, cancellation) : Task.CompletedTask;
    }

    public Task<string[]> GetActivePlayersIds(string[] playerIds, string teamId, DateTime startDate,
        DateTime endDate, CancellationToken cancellation = default)
    {
        // Another false-delegate read with no sync callback; the team id and date range are passed
        // through unchanged.
        return Query(p =>  p.GetActivePlayersIds(playerIds, teamId, startDate, endDate, cancellation), () => false, cancellation: cancellation);
    }
}
