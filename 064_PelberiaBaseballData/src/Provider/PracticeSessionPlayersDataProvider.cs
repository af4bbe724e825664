/*
 * Combines a web and a local practice-session-player provider through the offline-support base
 * class, which receives both for reads, writes and deletes. Session queries give the base Query a
 * predicate for whether every requested session is synced offline. After an online read, a
 * callback refreshes the permanent store for the sessions that should stay offline. Writes hand
 * both the Web and the Local method to the base, with changes keyed by each player's session.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Baseball.Model;
using Pelberia.Data.OfflineSupport;
using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated.Source;
using LanvaLix.Baseball.Practice;
using LanvaLix.Sport;

namespace Pelberia.Baseball.Data.Provider;

internal sealed class PracticeSessionPlayersDataProvider(
    IOfflineSupportDataProviderContext context,
    IPracticeSessionPlayerDataProvider webProvider,
    IPracticeSessionPlayerDataProvider localProvider,
    IPermanentStore<PracticeSessionPlayer> practiceSessionPlayersStore,
    IPermanentStore<Pelberia.Data.Entities.HistoricalPlayerDataEntity> historicalPlayerDataStore,
    IChangesStore<PracticeSessionPlayer> changesStore)
    : AggRootChildDataProviderBase<PracticeSessionPlayer, IPracticeSessionPlayerDataProvider>(context, webProvider, localProvider, changesStore),
        IPracticeSessionPlayerDataProvider
{
    private readonly IPermanentStore<PracticeSessionPlayer> _practiceSessionPlayersStore = practiceSessionPlayersStore;
    private readonly IPermanentStore<Pelberia.Data.Entities.HistoricalPlayerDataEntity> _historicalPlayerDataStore = historicalPlayerDataStore;

    /// <summary>
    /// Gives the base class each player's owning aggregate root: its session id, typed as a
    /// practice session.
    /// </summary>
    protected override (string, AggregateRootType) GetParentId(PracticeSessionPlayer child)
        => (child.Session.Id, AggregateRootType.PracticeSession);

    public Task<IEnumerable<PracticeSessionPlayer>> GetBySession(IEnumerable<string> sessionIds, CancellationToken cancellation = default) 
        => Query(
            p => p.GetBySession(sessionIds, cancellation),
            () => Extensions.AllSessionsSyncedToOffline(_context, sessionIds),
            async onlineSessionPlayers =>
            {
                // Distinct session ids of the online result, kept only when the context marks them
                // for offline sync; players from sessions A, A and B, with only B marked, give
                // {B}.
                var offlineSessions = new HashSet<string>(onlineSessionPlayers.Select(a => a.Session.Id).Distinct()
                    .Where(sessionId => _context.ShoudSyncToOffline(sessionId, AggregateRootType.PracticeSession)));
                // When no returned session is marked, nothing is written locally.
                if (!offlineSessions.IsEmpty())
                {
                    // Narrowed to the marked sessions so the store refresh writes no players of
                    // sessions that are not kept offline.
                    onlineSessionPlayers = onlineSessionPlayers.Where(a => offlineSessions.Contains(a.Session.Id)).ToArray();
                    // The callback reads the local players of the same sessions, giving
                    // RefreshWithDelete the local rows to reconcile against the fresh online set.
                    await 
                        _practiceSessionPlayersStore.RefreshWithDelete(onlineSessionPlayers, () => Local.GetBySession(offlineSessions, cancellation), cancellation);
                }
        }, cancellation);

    public Task<IEnumerable<PracticeSessionPlayer>> GetStartingBySession(IEnumerable<string> sessionIds, CancellationToken cancellation = default) 
        => Query(
            p => p.GetStartingBySession(sessionIds, cancellation),
            () => Extensions.AllSessionsSyncedToOffline(_context, sessionIds),
            async onlineSessionPlayers =>
            {
                var offlineSessions = new HashSet<string>(onlineSessionPlayers.Select(a => a.Session.Id).Distinct()
                    .Where(sessionId => _context.ShoudSyncToOffline(sessionId, AggregateRootType.PracticeSession)));
                if (!offlineSessions.IsEmpty())
                {
                    // Also limited to the Starting lineup, so the written set has the same scope
                    // as the local starting-players read passed alongside it.
                    onlineSessionPlayers = onlineSessionPlayers.Where(a => offlineSessions.Contains(a.Session.Id) && a.Lineup == BaseballLineupType.Starting).ToArray();
                    await _practiceSessionPlayersStore.RefreshWithDelete(
                        onlineSessionPlayers,
                        () => Local.GetStartingBySession(offlineSessions, cancellation),
                        cancellation);
                }
        }, cancellation);

    /// <summary>
    /// The predicate is always false, and no refresh callback is given.
    /// </summary>
    public Task<IEnumerable<PracticeSessionPlayer>> GetById(IEnumerable<string> ids, CancellationToken cancellation = default)
        => Query(p => p.GetById(ids, cancellation), () => false, null, cancellation);

    public Task Insert(IEnumerable<PracticeSessionPlayer> sessionPlayers) => Insert(sessionPlayers, Web.Insert, Local.Insert);

    public Task Update(IEnumerable<PracticeSessionPlayer> sessionPlayers) => Update(sessionPlayers, Web.Update, Local.Update);

    /// <summary>
    /// An explicit interface implementation, so it is reachable only through the interface; it runs
    /// through the base Execute.
    /// </summary>
    Task IPracticeSessionPlayerDataProvider.DeleteById(IEnumerable<string> sessionPlayerIds) 
        => Execute(p => p.DeleteById(sessionPlayerIds));
    
    public async Task DeleteBySession(IEnumerable<string> sessionIds, bool cleanChangeStore)
    {
        if (cleanChangeStore)
        {
            // The flag is forwarded so the inner providers handle the change store themselves.
            await Execute(p => p.DeleteBySession(sessionIds, cleanChangeStore));
        }
        else
        {
            // Otherwise the players are loaded through the offline-aware read and their ids are
            // grouped by session. Players p1 and p2 in s1 and p3 in s2 give {s1: [p1, p2], s2:
            // [p3]}.
            var players = await GetBySession(sessionIds);
            await Delete(players.GroupBy(p=> p.Session.Id)
                .ToDictionary(g=>g.Key, g=> g.Select(sp=> sp.Id)));
        }
    }

    /// <summary>
    /// Each session id is keyed with AggregateRootType.PracticeSession before being handed
    /// to the base Delete.
    /// </summary>
    public Task Delete(IReadOnlyDictionary<string, IEnumerable<string>> sessionPlayerIdsBySessionId) 
        => Delete(
            sessionPlayerIdsBySessionId.ToDictionary(x=>(x.Key, AggregateRootType.PracticeSession), x=>x.Value), 
            Web.DeleteById, Local.DeleteById);

    /// <summary>
    /// Undelete is never run against the local provider.
    /// </summary>
    public Task Undelete(IEnumerable<string> gamePlayerIds) => ExecuteOnlineOnly(() => Web.Undelete(gamePlayerIds));

    /// <summary>
    /// As with GetById, the predicate is always false and nothing is refreshed locally.
    /// </summary>
    public Task<IEnumerable<MergePlayerSessionSummary>> GetMergeSummaries(string playerId, Datasource datasource,
        bool isBaseball, CancellationToken cancellation = default) 
        => Query(
            p => p.GetMergeSummaries(playerId, datasource, isBaseball, cancellation),
            () => false,
            null, 
            cancellation);
}
