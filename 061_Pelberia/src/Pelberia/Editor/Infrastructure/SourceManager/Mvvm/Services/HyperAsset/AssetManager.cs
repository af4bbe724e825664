/*
 * Keeps one in-memory cache of asset view models keyed by asset id, fills it from the asset
 * source, and keeps it in step with creates, updates, deletes and full reloads. Loads, creates and
 * reloads build view models through the factory, and refreshes and reloads run them through the
 * resolver to work out where each asset is available. Edits are made by registering the asset with
 * the updater service and passing it an update delegate. Updates the service reports back are
 * applied to the cached model. Subscribers watch the cache through Connect, and new assets are
 * also published on AssetCreated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DynamicData;
using DynamicData.Aggregation;
using DynamicData.Kernel;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Interfaces.Services;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Model;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.ViewModel;
using LanvaLix.Assets;
using Pelberia.SourceManager.VMS.Services;
using Serilog;
using System.Reactive.Subjects;
using ReactiveUI;

namespace Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Services.HyperAsset;
using Asset = LanvaLix.Assets.Asset;

public class AssetManager : IAssetManager
{
    public event Action? Reloading;
    public event Action? Reloaded;

    /// <summary>
    /// The key selector reads AssetId, so a second view model with the same id replaces the first
    /// in the cache.
    /// </summary>
    private readonly SourceCache<AssetViewModel, string> _assets = new SourceCache<AssetViewModel, string>(o => o.AssetId);
    private readonly Subject<AssetViewModel> _assetCreated = new();
    private readonly IAssetsSource _assetsSource;
    private readonly IAssetResolver _assetResolver;
    private readonly IAssetViewModelFactory _assetViewModelFactory;
    private readonly IAssetUpdaterService _updateService;

    public IObservable<AssetViewModel> AssetCreated => _assetCreated;

    public AssetManager(
        IAssetsSource assetsSource,
        IAssetResolver assetResolver,
        IAssetUpdaterService updateService,
        IAssetViewModelFactory assetViewModelFactory)
    {
        _assetsSource = assetsSource ?? throw new ArgumentNullException(nameof(assetsSource));
        _assetResolver = assetResolver ?? throw new ArgumentNullException(nameof(assetResolver));
        _updateService = updateService ?? throw new ArgumentNullException(nameof(updateService));
        _assetViewModelFactory = assetViewModelFactory;

        // Updates for an id that is not cached are dropped. For a cached one, the delegate mutates
        // the underlying model in place, and SizeOnDisk is re-raised so bindings read the new
        // value.
        _updateService.OnAssetUpdate += (assetId, update) =>
        {
            var m = _assets.Lookup(assetId);
            if (m.HasValue)
            {
                update(m.Value.Model);

                m.Value.RaisePropertyChanged(nameof(m.Value.SizeOnDisk));
            }
        };
    }

    /// <summary>
    /// Checks the cache first, so repeated calls for one id return the same instance without
    /// touching the source. A null from the source is returned as null, and nothing is cached.
    /// </summary>
    public async Task<AssetViewModel?> LoadAsync(string assetId, CancellationToken token = default)
    {
        var m = _assets.Lookup(assetId);
        if (m.HasValue)
        {
            return m.Value;
        }
            
        var assetFromApi = await _assetsSource.LoadAsset(assetId, token).ConfigureAwait(false);
        if (assetFromApi == null)
        {
            return null;
        }

        var model = _assetViewModelFactory.Create(assetFromApi);
        _assets.Edit(u => u.AddOrUpdate(model));
        return model;
    }

    public IObservable<IChangeSet<AssetViewModel, string>> Connect()
    {
        return _assets.Connect();
    }

    /// <summary>
    /// Wraps the single model in an array so it takes the same resolve-then-cache path as the batch
    /// overload.
    /// </summary>
    public Task RefreshAsync(AssetViewModel assetModel, CancellationToken token = default)
    {
        return RefreshAsync(new[] { assetModel }, token);
    }

    /// <summary>
    /// Resolve asset availability and update cache.
    /// </summary>
    public async Task RefreshAsync(IEnumerable<AssetViewModel> assetModels, CancellationToken token = default)
    {
        // The input is materialised once, so the resolver and the cache see the same instances
        // even if the caller passes a lazy sequence.
        var assetModelsList = assetModels.ToList();
        await _assetResolver.Resolve(assetModelsList, token).ConfigureAwait(false);
        // The reference comparer means an entry counts as equal only if it is the very same
        // object, not merely one with equal fields.
        _assets.AddOrUpdate(assetModelsList, ReferenceEqualityComparer.Instance);

    }

    public async Task DeleteRemoteAsync(AssetViewModel assetModel, CancellationToken token = default)
    {
        Log.Logger.Information("Deleting asset record {ModelAssetId}", assetModel.Model.AssetId);
        try
        {
            // Failures here and in the remote delete are logged and rethrown, so the model stays in
            // the cache unless the delete succeeds.
            _updateService.DeleteAsset(assetModel.Model.AssetId);
            await _assetsSource.DeleteRemoteAsync(assetModel.Model.Id).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            Log.Warning(ex, "Deleting asset record {ModelAssetId} failed", assetModel.Model.AssetId);
            throw;
        }

        // Reached only when both deletes succeed, because the catch above rethrows.
        _assets.Remove(assetModel);
    }

    public async Task DeleteLocalAsync(AssetViewModel assetModel, CancellationToken token = default)
    {
        Log.Logger.Information("Deleting local asset {ModelAssetId}", assetModel.Model.AssetId);
        await assetModel.AddEvent("Deleting local asset");

        // State is set before the delete so the view shows the asset as deleting while the call is
        // in progress.
        assetModel.State = AssetProcessingState.Deleting;

        try
        {
            await _assetsSource.DeleteLocalAsync(assetModel.Model.AssetId, token);
            await assetModel.AddEvent("Deleted local asset");
        }
        catch (Exception ex)
        {
            Log.Warning(ex, "Deleting local asset {ModelAssetId} failed", assetModel.Model.AssetId);
            await assetModel.AddEvent("Deleting local asset failed");
        }

        await RefreshAsync(assetModel, token);

        // An asset that still exists remotely stays cached after a local delete, so it remains
        // listed as remote-only.
        if (!assetModel.IsPresentOnRemote)
        {
            _assets.Remove(assetModel);
        }
    }

    public async Task DeleteLocalAndRemoteAsync(AssetViewModel assetModel, CancellationToken token = default)
    {
        // Local goes first: DeleteLocalAsync may already drop the cache entry. If the remote
        // delete then throws, the caller sees the exception.
        await DeleteLocalAsync(assetModel, token);
        await DeleteRemoteAsync(assetModel, token);
    }

    public async Task UpdateAsync(AssetViewModel assetModel, Action<Asset> update, CancellationToken token = default)
    {
        // Missing or empty history is loaded from the source first, so the update starts from the
        // stored history and does not overwrite it with nothing.
        if (assetModel.Model.EventHistory == null || assetModel.Model.EventHistory.IsEmpty())
        {
            await FetchEventHistory(assetModel);
        }

        _updateService.RegisterAsset(assetModel.Model);
        await assetModel.Process(AssetProcessingState.Saving, () =>
        {
            _updateService.UpdateAsset(assetModel.AssetId, update);
            return Task.CompletedTask;
        });
    }

    public async Task<AssetViewModel> CreateAsync(
        Asset asset,
        Action<AssetViewModel>? postCreate = null,
        CancellationToken token = default)
    {
        // The view model is built before the remote create so Process can show the Saving state on
        // it. If the source call throws, the cache, the update registration and AssetCreated are
        // all skipped.
        var assetModel = _assetViewModelFactory.Create(asset);
        await assetModel.Process(AssetProcessingState.Saving, async () =>
        {
            await _assetsSource.CreateAsync(asset, token).ConfigureAwait(false);
            postCreate?.Invoke(assetModel);

            _assets.AddOrUpdate(assetModel);
            _updateService.RegisterAsset(asset);
            _assetCreated.OnNext(assetModel);
        }).ConfigureAwait(false);
        return assetModel;
    }

    public int AssetsCount => _assets.Count;

    public async Task ReloadAsync(bool availableOnly, CancellationToken token = default)
    {
        Reloading?.Invoke();

        // Each old view model is disposed before the cache is cleared, because the clear only
        // drops them from the cache.
        foreach (var item in _assets.Items)
        {
            item.Dispose();
        }

        _assets.Edit(u => u.Clear());
        // If loading throws, Reloaded is never raised and the cache is left empty.
        var assets = await _assetsSource.LoadAssets(availableOnly, token).ConfigureAwait(false);

        await RegisterAssetLocally(assets, token).ConfigureAwait(false);

        Reloaded?.Invoke();
    }

    /// <summary>
    /// Reads the cache only. Unlike LoadAsync it never goes to the source.
    /// </summary>
    public AssetViewModel? GetAsset(string assetId)
    {
        var m = _assets.Lookup(assetId);
        return m.HasValue ? m.Value : null;
    }

    public async Task FetchEventHistory(AssetViewModel assetViewModel)
    {
        // Always reads from the source, ignoring the cached copy. A missing asset or history
        // leaves the model with an empty sequence, and UpdateEvents receives null.
        var asset = await _assetsSource.LoadAsset(assetViewModel.AssetId).ConfigureAwait(false);
        List<string>? eventHistory = asset?.EventHistory?.ToList();
        assetViewModel.Model.EventHistory = eventHistory ?? Enumerable.Empty<string>();
        assetViewModel.UpdateEvents(eventHistory);
    }

    public async Task CommitEventHistory(AssetViewModel assetModel, IEnumerable<string> events)
    {
        // Replaces the whole stored history with the given events, so callers must pass the full
        // list.
        await UpdateAsync(assetModel, asset => { asset.EventHistory = events; });
    }

    private async Task RegisterAssetLocally(
        IEnumerable<Asset> assets,
        CancellationToken token = default)
    {
        // All view models are resolved before being added in one Edit, so subscribers get one
        // change set with availability already known.
        var models = assets.Select(asset => _assetViewModelFactory.Create(asset)).ToArray();
        await _assetResolver.Resolve(models, token);
        _assets.Edit(u => u.AddOrUpdate(models));
    }
}
