/*
 * Serves training workout groups from local storage, filtering the inherited _store by session id
 * or group id, and removes groups through the delete helpers of its base class. Lookups with an
 * empty id list return a completed empty result without querying the store.
 */
using Pelberia.Data.OfflineSupport;
using LanvaLix.Baseball.Practice;


namespace Pelberia.Baseball.Data.Provider.Local;

internal sealed class LocalTrainingWorkoutGroupsDataProvider : LocalAggRootChildDataProvider<TrainingWorkoutGroup>, ITrainingWorkoutGroupDataProvider
{
    internal LocalTrainingWorkoutGroupsDataProvider(
        IPermanentStore<TrainingWorkoutGroup> store, IChangesStore<TrainingWorkoutGroup> changeStore, IdFactory idFactory
    ) : base(store, changeStore, idFactory)
    {
    }

    ITrainingWorkoutGroupDataProvider ITrainingWorkoutGroupDataProvider.Local => this;

    public Task<IEnumerable<TrainingWorkoutGroup>> GetBySession(IEnumerable<string> sessionIds, CancellationToken cancellation = default)
    {
        if (sessionIds.IsEmpty())
        {
            return Task.FromResult(Enumerable.Empty<TrainingWorkoutGroup>());
        }

        // Matching uses each group's Session.Id, so one query returns groups across all requested
        // sessions.
        return _store.QueryAsync(g => sessionIds.Contains(g.Session.Id), cancellation);
    }

    public Task<IEnumerable<TrainingWorkoutGroup>> GetById(IEnumerable<string> ids, CancellationToken cancellation = default)
    {
        if (ids.IsEmpty())
        {
            return Task.FromResult(Enumerable.Empty<TrainingWorkoutGroup>());
        }

        return _store.QueryAsync(g => ids.Contains(g.Id), cancellation);
    }

    /// <summary>
    /// DeleteByParent receives the session ids, the cleanChangeStore flag, a loader that reads the
    /// affected groups through GetBySession, and the same session-membership predicate that query
    /// uses.
    /// </summary>
    public Task DeleteBySession(IEnumerable<string> sessionIds, bool cleanChangeStore)
        => DeleteByParent(sessionIds, cleanChangeStore, () => GetBySession(sessionIds), g => sessionIds.Contains(g.Session.Id));

    // reading groups may be a bit expensive, since we do not index by session Id, but for local data provider for small amount of data should be fine
    public Task Delete(IReadOnlyDictionary<string, IEnumerable<string>> groupIdsBySessionId) => DeleteById(groupIdsBySessionId.SelectMany(x => x.Value));
}
