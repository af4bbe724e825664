/*
 * Routes game-player reads and writes through a base class that holds a web provider and a local
 * provider, and keeps offline copies in step. GetByGame hands its results to a callback that
 * refreshes the permanent player store, but only for games the context marks for offline sync.
 * Inserts and updates run the base write first and then clear temporary local team rosters for the
 * same players. Deleting by game either forwards straight to the providers or loads the players
 * and deletes them grouped under their parent game.
 */
using Pelberia.Baseball.Model;
using Pelberia.Common;
using Pelberia.Data.OfflineSupport;
using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated.Source;
using LanvaLix.Sport;

namespace Pelberia.Baseball.Data.Provider;

internal sealed class GamePlayersDataProvider(IOfflineSupportDataProviderContext context, IGamePlayerDataProvider webProvider, IGamePlayerDataProvider localProvider, IPermanentStore<BaseballGamePlayer> gamePlayersStore, IPermanentStore<BaseballTeamRoster> teamRosterStore, IChangesStore<BaseballGamePlayer> changesStore) : AggRootChildDataProviderBase<BaseballGamePlayer, IGamePlayerDataProvider>(context,
    webProvider, localProvider, changesStore), IGamePlayerDataProvider
{
    private readonly IPermanentStore<BaseballGamePlayer> _gamePlayersStore = gamePlayersStore;
    private readonly IPermanentStore<BaseballTeamRoster> _teamRostersStore = teamRosterStore;

    /// <summary>
    /// Tells the base class that each player's parent aggregate root is its game, keyed by the game
    /// id.
    /// </summary>
    protected override (string, AggregateRootType) GetParentId(BaseballGamePlayer child)
        => (child.Game.Id, AggregateRootType.Game);

    private Task UpdateLocal(IEnumerable<BaseballGamePlayer> webPlayers)
    {
        // Keeps only the games the context marks for offline sync; players from games A, B and C
        // where only B syncs leave the set {B}.
        var offlineGames = new HashSet<string>(webPlayers.Select(a => a.Game.Id).Distinct().Where(gameId => _context.ShoudSyncToOffline(gameId, AggregateRootType.Game)));

        // With no synced game, no store call is made at all.
        if (offlineGames.IsEmpty()) return Task.CompletedTask;
        // ToArray fixes the filtered players so later use does not run the filter again.
        webPlayers = webPlayers.Where(a => offlineGames.Contains(a.Game.Id)).ToArray();

        // Passes a function that loads the current local players of those games, so the store can
        // compare them with the web players.
        return _gamePlayersStore.RefreshWithDelete(webPlayers, () => Local.GetByGame(offlineGames));
    }

    public Task<IEnumerable<BaseballGamePlayer>> GetByGame(IEnumerable<string> gameIds, CancellationToken cancellation = default)
        => Query(p => p.GetByGame(gameIds, cancellation),
            () => _context.AllGamesSyncedToOffline(gameIds),
            UpdateLocal,
            cancellation,
            nameof(GetByGame));

    public Task<IEnumerable<BaseballGamePlayer>> GetById(IEnumerable<string> ids, CancellationToken cancellation = default)
        => Query(p => p.GetById(ids, cancellation),
            () => false,
            null,
            cancellation,
            nameof(GetById));

    public async Task Insert(IEnumerable<BaseballGamePlayer> gamePlayers)
    {
        await Insert(gamePlayers, Web.Insert, Local.Insert);
        // Runs only after the insert finishes; if the insert throws, the rosters are not touched.
        await _teamRostersStore.DeleteLocalTempRosters(gamePlayers);
    }

    public async Task Update(IEnumerable<BaseballGamePlayer> gamePlayers)
    {
        await Update(gamePlayers, Web.Update, Local.Update);
        await _teamRostersStore.DeleteLocalTempRosters(gamePlayers);
    }

    /// <summary>
    /// Explicit interface implementation, so it is reachable only through an
    /// IGamePlayerDataProvider reference.
    /// </summary>
    Task IGamePlayerDataProvider.DeleteById(IEnumerable<string> gamePlayerIds)
        => Execute(p => p.DeleteById(gamePlayerIds), null, "DeleteById");

    public async Task DeleteByGame(IEnumerable<string> gameIds, bool cleanChangeStore)
    {
        if (cleanChangeStore)
        {
            await Execute(p => p.DeleteByGame(gameIds, cleanChangeStore), null, nameof(DeleteByGame));
        }
        else
        {
            var players = await GetByGame(gameIds);
            // Groups the loaded players by game; p1 and p2 in g1 with p3 in g2 become {g1: [p1,
            // p2], g2: [p3]}.
            await Delete(players.GroupBy(gp => gp.Game.Id).ToDictionary(g => g.Key, g => g.Select(gp => gp.Id)));
        }
    }

    public Task Delete(IReadOnlyDictionary<string, IEnumerable<string>> gamePlayerIdsByGameId)
        => Delete(gamePlayerIdsByGameId.ToDictionary(x => (x.Key, AggregateRootType.Game), x => x.Value), Web.DeleteById,
            Local.DeleteById);

    /// <summary>
    /// Undelete goes to the web provider only, with no local counterpart.
    /// </summary>
    public Task Undelete(IEnumerable<string> gamePlayerIds) => ExecuteOnlineOnly(() => Web.Undelete(gamePlayerIds), nameof(Undelete));

    public Task<IEnumerable<MergePlayerGameSummary>> GetMergeSummaries(string playerId, Datasource datasource, bool isBaseball, CancellationToken cancellation = default)
        => Query(p => p.GetMergeSummaries(playerId, datasource, isBaseball, cancellation),
            () => false,
            null,
            cancellation,
            nameof(GetMergeSummaries));

    public Task<IEnumerable<BaseballGamePlayer>> GetExternalById(IEnumerable<string> ids, CancellationToken cancellation = default)
        => Query(p => p.GetExternalById(ids, cancellation),
            () => false,
            null,
            cancellation,
            nameof(GetExternalById));
}
