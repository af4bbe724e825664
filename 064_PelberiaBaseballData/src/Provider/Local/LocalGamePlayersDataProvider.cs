/*
 * Reads and deletes per-game player records in the local permanent store for the game-player
 * provider interface. Lookups by game id or by record id return an empty sequence without querying
 * the store when given no ids. The external-id lookup forwards to the same id query, and merge
 * summaries always come back empty.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Baseball.Model.Base;
using Pelberia.Data.OfflineSupport;
using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated.Source;
using LanvaLix.Sport;

namespace Pelberia.Baseball.Data.Provider.Local;

internal sealed class LocalGamePlayersDataProvider :
    LocalAggRootChildDataProvider<BaseballGamePlayer>,
    IGamePlayerDataProvider
{
    internal LocalGamePlayersDataProvider(IPermanentStore<BaseballGamePlayer> store, IChangesStore<BaseballGamePlayer> changeStore, IdFactory idFactory) :
        base(store, changeStore, idFactory) {}
    
    /// <summary>
    /// The Local accessor returns this instance.
    /// </summary>
    IGamePlayerDataProvider IGamePlayerDataProvider.Local => this;

    public Task<IEnumerable<BaseballGamePlayer>> GetByGame(IEnumerable<string> gameIds, CancellationToken cancellation = new())
    {
        return gameIds.IsEmpty()
            ? Task.FromResult(Enumerable.Empty<BaseballGamePlayer>())
            : _store.QueryAsync(p => gameIds.Contains(p.Game.Id), cancellation);
    }

    public Task<IEnumerable<BaseballGamePlayer>> GetById(IEnumerable<string> ids, CancellationToken cancellation = new())
    {
        return ids.IsEmpty()
            ? Task.FromResult(Enumerable.Empty<BaseballGamePlayer>())
            : _store.QueryAsync(p => ids.Contains(p.Id), cancellation);
    }

    public Task DeleteByGame(IEnumerable<string> gameIds, bool cleanChangeStore)
    {
        // The loader and the predicate handed to DeleteByParent select the same records: those
        // whose Game.Id is among the given ids.
        return DeleteByParent(
            parentIds: gameIds,
            cleanChangeStore: cleanChangeStore,
            getChildrenByParents: () => GetByGame(gameIds),
            selector: gp => gameIds.Contains(gp.Game.Id)
        );
    }

    /// <summary>
    /// Flattens the record ids of every game into one DeleteById call; the dictionary keys are not
    /// consulted.
    /// </summary>
    Task IGamePlayerDataProvider.Delete(IReadOnlyDictionary<string, IEnumerable<string>> gamePlayerIdsByGameId) => DeleteById(gamePlayerIdsByGameId.SelectMany(x => x.Value));

    Task<IEnumerable<MergePlayerGameSummary>> IGamePlayerDataProvider.GetMergeSummaries(string playerId, Datasource datasource, bool isBaseball, CancellationToken cancellation) => Task.FromResult(Enumerable.Empty<MergePlayerGameSummary>());

    /// <summary>
    /// Behaves exactly like GetById, including its empty-list shortcut.
    /// </summary>
    public Task<IEnumerable<BaseballGamePlayer>> GetExternalById(IEnumerable<string> ids, CancellationToken cancellation = new()) => GetById(ids, cancellation);
}
