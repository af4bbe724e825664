/*
 * Serves umpire assignments for games from the local permanent store. It queries by game id or
 * umpire id, and deletes by game through the shared child-provider base.
 */
using Pelberia.Data.OfflineSupport;
using LanvaLix.Sport;
using System.Linq.Expressions;

namespace Pelberia.Baseball.Data.Provider.Local;

internal sealed class LocalGameUmpiresDataProvider(
	IPermanentStore<BaseballGameUmpire> store,
	IChangesStore<BaseballGameUmpire> changeStore,
	IdFactory idFactory) : LocalAggRootChildDataProvider<BaseballGameUmpire>(store, changeStore, idFactory), IGameUmpireDataProvider
{
	IGameUmpireDataProvider IGameUmpireDataProvider.Local => this;

	public Task<IEnumerable<BaseballGameUmpire>> GetByGame(IEnumerable<string> gameIds, CancellationToken cancellation = default)
	{
		// An empty id list returns an empty result without touching the store.
		if (gameIds.IsEmpty())
			return Task.FromResult(Enumerable.Empty<BaseballGameUmpire>());

		return _store.QueryAsync(x => gameIds.Contains(x.Game.Id), cancellation);
	}

	public Task<IEnumerable<BaseballGameUmpire>> GetById(IEnumerable<string> ids, CancellationToken cancellation = default)
	{
		if (ids.IsEmpty())
			return Task.FromResult(Enumerable.Empty<BaseballGameUmpire>());

		return _store.QueryAsync(x => ids.Contains(x.Id), cancellation);
	}

	public Task DeleteByGame(IEnumerable<string> gameIds, bool cleanChangeStore)
	{
        // The base receives a loader for the rows and a predicate over their game id, both built
        // from the same id list.
        return base.DeleteByParent(gameIds, cleanChangeStore, () => GetByGame(gameIds), u => gameIds.Contains(u.Game.Id));
    }
}
