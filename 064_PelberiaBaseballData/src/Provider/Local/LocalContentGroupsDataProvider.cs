/*
 * Stores content groups, each tied to a game or a practice session, in the local store with change
 * tracking from the child provider base. Every read adjusts UTC dates on the loaded groups, and
 * every save first strips temporary events in Prepare. Deleting by game or session gives the base
 * class the parent ids, a loader for the affected groups and a store predicate, both using the
 * same condition.
 */
using System.Linq.Expressions;
using Pelberia.Data.OfflineSupport;
using LanvaLix.Assets;
using Pelberia.Baseball.Model;

namespace Pelberia.Baseball.Data.Provider.Local;

internal sealed class LocalContentGroupsDataProvider : LocalAggRootChildDataProvider<ContentGroup>, IContentGroupDataProvider
{
	internal LocalContentGroupsDataProvider(IPermanentStore<ContentGroup> store, IChangesStore<ContentGroup> changeStore, IdFactory idFactory) : base(store, changeStore, idFactory)
	{
	}

	IContentGroupDataProvider IContentGroupDataProvider.Local => this;

	public async Task<IEnumerable<ContentGroup>> GetById(IEnumerable<string> ids, CancellationToken cancellation = default)
	{
		// An empty id list returns at once without querying.
		if(ids.IsEmpty()) return Enumerable.Empty<ContentGroup>();
		IEnumerable<ContentGroup> result = await this._store.QueryAsync(g => ids.Contains(g.Id), cancellation);
		result.UpdateUtcDates();
		return result;
	}

	public async Task<IEnumerable<ContentGroup>> GetByGame(IEnumerable<string> gameIds, CancellationToken cancellation = default)
	{
		// Groups with no game are skipped, so Game.Id is never read from null.
		IEnumerable<ContentGroup> result = await this._store.QueryAsync(cg => cg.Game != null && gameIds.Contains(cg.Game.Id), cancellation);
		result.UpdateUtcDates();
		return result;
	}

	public async Task<IEnumerable<ContentGroup>> GetBySession(IEnumerable<string> sessionIds, CancellationToken cancellation = default)
	{
		cancellation.ThrowIfCancellationRequested();
		IEnumerable<ContentGroup> result = await this._store.QueryAsync(cg => cg.PracticeSession != null && sessionIds.Contains(cg.PracticeSession.Id), cancellation);
		result.UpdateUtcDates();
		return result;
	}

	/// <summary>
	/// Runs before the base save work: a group holding temporary events logs a warning and loses
	/// those events, then base preparation runs for all groups.
	/// </summary>
	protected override void Prepare(IEnumerable<ContentGroup> groups)
	{
		const string source = "SynergyData";
		foreach(ContentGroup c in groups)
		{
			if(!c.HasTemporaryEvents()) continue;
			this.LogWarning(source, $"Content group {c.Id} contains temporary events, removing them before save.");
			c.RemoveTemporaryEventsBeforePersist();
		}

		base.Prepare(groups);
	}

	public Task Update(IEnumerable<ContentGroup> groups, CancellationToken cancellation = default) => base.Update(groups);

	public Task DeleteByGame(IEnumerable<string> gameIds, bool cleanChangeStore)
	{
		return DeleteByParent(
			gameIds,
			cleanChangeStore,
			() => GetByGame(gameIds),
			cg => cg.Game != null && gameIds.Contains(cg.Game.Id));
	}

	public Task DeleteBySession(IEnumerable<string> sessionIds, bool cleanChangeStore)
	{
		return DeleteByParent(
			sessionIds,
			cleanChangeStore,
			() => GetBySession(sessionIds),
			cg => cg.PracticeSession != null && sessionIds.Contains(cg.PracticeSession.Id));
	}

	/// <summary>
	/// Only the id lists are used; the parent keys are ignored and all ids are flattened into one
	/// delete.
	/// </summary>
	Task IContentGroupDataProvider.Delete(IReadOnlyDictionary<(string parentId, AggregateRootType aggRootType), IEnumerable<string>> contentGroupsByParent)
		=> DeleteById(contentGroupsByParent.SelectMany(x => x.Value));
}
