/*
 * Serves training workout labels through a base class that holds a web and a local provider, with
 * its own permanent store and change store. Reads give the base Query a provider call, a fixed
 * predicate and an optional store refresh. Each write gives Execute the provider call plus a
 * delegate that records the same change in the change store as an add, an update or a delete.
 */
using JetBrains.Annotations;
using Pelberia.Data.OfflineSupport;
using LanvaLix.Baseball.Practice;

namespace Pelberia.Baseball.Data.Provider;

internal sealed class TrainingWorkoutLabelsDataProvider
    : OfflineSupportDataProviderBase<ITrainingWorkoutLabelDataProvider>,
        ITrainingWorkoutLabelDataProvider
{
    private readonly IPermanentStore<TrainingWorkoutLabel> _store;
    private readonly IChangesStore<TrainingWorkoutLabel> _changeStore;

    internal TrainingWorkoutLabelsDataProvider(
        IOfflineSupportDataProviderContext context,
        ITrainingWorkoutLabelDataProvider web,
        ITrainingWorkoutLabelDataProvider local,
        [NotNull] IPermanentStore<TrainingWorkoutLabel> store,
        [NotNull] IChangesStore<TrainingWorkoutLabel> changesStore)
        : base(context, web, local)
    {
        _store = store;
        _changeStore = changesStore;
    }

    public Task<IEnumerable<TrainingWorkoutLabel>> GetAll(
        bool syncToOffline = false, CancellationToken cancellation = default)
    {
        return Query(
            p => p.GetAll(syncToOffline, cancellation),
            () => true,
            webLabels => _store.RefreshAsyncIf(syncToOffline, webLabels),
            cancellation,
            nameof(GetAll));
    }

    public Task<IEnumerable<TrainingWorkoutLabel>> GetById(
        IEnumerable<string> ids, CancellationToken cancellation = default)
    {
        return Query(
            p => p.GetById(ids, cancellation),
            () => false,
            null,
            cancellation,
            nameof(GetById));
    }

    public Task Insert(
        IEnumerable<TrainingWorkoutLabel> labels)
    {
        return Execute(
            p => p.Insert(labels),
            () => _changeStore.RegisterAddAsync(labels),
            nameof(Insert));
    }

    public Task Update(
        IEnumerable<TrainingWorkoutLabel> labels)
    {
        return
            Execute(
                p => p.Update(labels),
                () => _changeStore.RegisterUpdateAsync(labels),
                nameof(Update));
    }

    public Task DeleteById(
        IEnumerable<string> labelIds)
    {
        return
            Execute(
                p => p.DeleteById(labelIds),
                () => _changeStore.RegisterDeleteAsync(labelIds),
                nameof(DeleteById));
    }
}
