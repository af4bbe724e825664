/*
 * Serves training workout labels from the inherited local store: GetAll hands the store a null
 * predicate, and GetById filters by label id after short-circuiting an empty id list to a
 * completed empty result without a query.
 */
using Pelberia.Data.OfflineSupport;
using LanvaLix.Baseball.Practice;

namespace Pelberia.Baseball.Data.Provider.Local;

internal class LocalTrainingWorkoutLabelsDataProvider : LocalDataProviderBase<TrainingWorkoutLabel>, ITrainingWorkoutLabelDataProvider
{
    internal LocalTrainingWorkoutLabelsDataProvider(
        IPermanentStore<TrainingWorkoutLabel> store,
        IChangesStore<TrainingWorkoutLabel> changeStore,
        IdFactory idFactory
    ) : base(store, changeStore, idFactory)
    {
    }

    /// <summary>
    /// Callers asking this provider for its local counterpart get this same instance back.
    /// </summary>
    ITrainingWorkoutLabelDataProvider ITrainingWorkoutLabelDataProvider.Local => this;

    public Task<IEnumerable<TrainingWorkoutLabel>> GetAll(bool syncToOffline = false, CancellationToken cancellation = default) => _store.QueryAsync(null, cancellation);

    public Task<IEnumerable<TrainingWorkoutLabel>> GetById(IEnumerable<string> ids, CancellationToken cancellation = default)
    {
        if (ids.IsEmpty())
        {
            return Task.FromResult(Enumerable.Empty<TrainingWorkoutLabel>());
        }

        return _store.QueryAsync(l => ids.Contains(l.Id), cancellation);
    }
}
