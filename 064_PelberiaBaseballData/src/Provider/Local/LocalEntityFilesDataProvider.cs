/*
 * Provides entity files attached to games from the local store, with change tracking and
 * parent-based deletion from the child provider base. Lookup by game finds only files whose entity
 * type is Game; session deletion, pitch charts and player notes return empty results or completed
 * tasks without touching the store.
 */
using System.Linq.Expressions;
using Pelberia.Data.OfflineSupport;
using LanvaLix.Annotation;
using LanvaLix.Assets;
using LanvaLix.Operations;

namespace Pelberia.Baseball.Data.Provider.Local;

internal sealed class LocalEntityFilesDataProvider : LocalAggRootChildDataProvider<EntityFile>, IEntityFileDataProvider
{
	internal LocalEntityFilesDataProvider(IPermanentStore<EntityFile> store, IChangesStore<EntityFile> changeStore, IdFactory idFactory) : base(store, changeStore, idFactory)
	{
	}

	IEntityFileDataProvider IEntityFileDataProvider.Local => this;

	public Task<IEnumerable<EntityFile>> GetById(IEnumerable<string> ids, CancellationToken cancellation = default)
	{
		// An empty id list returns an empty result without a query.
		if(ids.IsEmpty()) return Task.FromResult(Enumerable.Empty<EntityFile>());
		return this._store.QueryAsync(f => ids.Contains(f.Id), cancellation);
	}

	public Task<IEnumerable<EntityFile>> GetByGame(IEnumerable<string> gameIds, CancellationToken cancellation = default)
	{
		cancellation.ThrowIfCancellationRequested();
		// Both the entity type and the id must match, so a file attached to something other than a
		// game is never returned here.
		return this._store.QueryAsync(f => f.EntityType == EntityType.Game && gameIds.Contains(f.EntityId), cancellation);
	}

	Task<IEnumerable<UploadJobFile>> IEntityFileDataProvider.GetPitchCharts(string gameId, CancellationToken cancellation) => Task.FromResult(Enumerable.Empty<UploadJobFile>());

	public Task DeleteByGame(IEnumerable<string> gameIds, bool cleanChangesStore)
	{
		// The loader and predicate repeat GetByGame's condition so the base class deletes the same
		// set of files it loads.
		return DeleteByParent(
			gameIds,
			cleanChangesStore,
			() => GetByGame(gameIds),
			f => f.EntityType == EntityType.Game &&
				 gameIds.Contains(f.EntityId));
	}

	public Task DeleteBySession(IEnumerable<string> sessionIds, bool cleanChangesStore) => Task.CompletedTask;

	Task<IEnumerable<PlayerNotesAnnotation>> IEntityFileDataProvider.LoadPlayerNotes(IEnumerable<string> playerIds, CancellationToken cancellation) => Task.FromResult(Enumerable.Empty<PlayerNotesAnnotation>());

	Task IEntityFileDataProvider.SavePlayerNotes(PlayerNotesAnnotation playerNotes) => Task.CompletedTask;
}
