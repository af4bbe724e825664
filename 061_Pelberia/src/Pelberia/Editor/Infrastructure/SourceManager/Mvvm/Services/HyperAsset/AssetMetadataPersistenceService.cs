/*
 * Saves asset name and date edits in the background. It batches bursts of requests per asset and
 * never runs two saves for the same asset at once. Each request is pushed into a subject and
 * grouped by asset id. Each group is throttled over a 500 ms window, then turned into deferred
 * saves that run one after another. Different asset ids have their own groups, so their saves can
 * overlap.
 */
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using ReactiveUI;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Serilog;
using Pelberia.Client;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Interfaces.Services;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.ViewModel;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Services;

namespace Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Services.HyperAsset;

public sealed class AssetMetadataPersistenceService : ServiceBase, IAssetMetadataPersistenceService
{
    private readonly Subject<AssetViewModel> _pending = new();

    public AssetMetadataPersistenceService(
        IAssetManager assetManager,
        IEventManager eventManager,
        ISchedulerProvider schedulerProvider)
    {
        ArgumentNullException.ThrowIfNull(schedulerProvider);

        _pending
            .GroupBy(model => model.AssetId)
            .SelectMany(group => group
                .ThrottleWhenNotImmediate(TimeSpan.FromMilliseconds(500), schedulerProvider.TaskPool)
                .Select(model => Observable
                    .FromAsync(() => PersistAsync(assetManager, eventManager, model))
                    .Catch<Unit, Exception>(ex =>
                    {
                        Log.Error(ex, "Failed to persist asset metadata for {AssetId}", model.AssetId);
                        return Observable.Empty<Unit>();
                    }))
                .Concat())
            .Subscribe()
            .DisposeWith(Disposables);
    }

    public void SchedulePersist(AssetViewModel assetViewModel)
    {
        // A null request is ignored instead of being pushed into the grouping, which keys on
        // AssetId.
        if (assetViewModel == null)
        {
            return;
        }

        _pending.OnNext(assetViewModel);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            _pending.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// The model's current values are read when the save runs, not when it was scheduled, so a
    /// later edit within the window is still saved. The name-changed event is raised only after
    /// UpdateAsync completes without throwing.
    /// </summary>
    private static async Task PersistAsync(
        IAssetManager assetManager,
        IEventManager eventManager,
        AssetViewModel model)
    {
        await assetManager.UpdateAsync(model, asset =>
        {
            asset.Name = model.Name;
            asset.Created = model.Date;
        }).ConfigureAwait(false);

        eventManager.Raise<AssetNameChangedEvent, AssetNameChangedEventEventArgs>(new AssetNameChangedEventEventArgs(model.AssetId, model.Name));
    }
}
