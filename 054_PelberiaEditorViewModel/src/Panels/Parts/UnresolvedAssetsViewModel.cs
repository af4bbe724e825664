/*
 * Exposes whether any of the current customer's assets are unresolved, for binding. Asset IDs are
 * seeded through Init and then replaced from every edit-state change the data broker publishes.
 * The AssetHelper's HasUnresolved stream is turned into the HasUnresolvedAsset property.
 */
using System.Reactive.Disposables;
using ReactiveUI;
using Pelberia.Client;
using Pelberia.Data;
using Pelberia.Editor.Infrastructure.Services.Media.Lookup;
using Pelberia.Editor.Model.Extensions;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Services.Media;

namespace Pelberia.Editor.ViewModel.Panels.Parts;
public sealed class UnresolvedAssetsViewModel : ReactiveObject, IDisposable
{
    private readonly ObservableAsPropertyHelper<bool> _hasUnresolvedAsset;
    public bool HasUnresolvedAsset => _hasUnresolvedAsset.Value;

    private readonly AssetHelper _assetHelper;
    private readonly CompositeDisposable _disposables = new( );

    public UnresolvedAssetsViewModel(
        IHyperManagerService assetLocator,
        IMediaAssetInfoService assetInfoService,
        DataBroker dataBroker)
    {
        // The helper is created before the subscription below because OnEditChanged forwards to
        // it.
        _assetHelper = new AssetHelper(assetLocator, assetInfoService);

        dataBroker.DataAggregator.EditChanges.SubscribeAsync(OnEditChanged)
            .DisposeWith(_disposables);

        // ToProperty starts at false until HasUnresolved emits its first value.
        _hasUnresolvedAsset = _assetHelper.HasUnresolved
            .ToProperty(this, x => x.HasUnresolvedAsset)
            .DisposeWith(_disposables);
    }

    public Task Init(string[] assetIds)
    {
        return _assetHelper.Init(assetIds);
    }

    /// <summary>
    /// Collects the asset IDs from the whole edited data and hands the complete set to the helper
    /// to replace its previous set.
    /// </summary>
    private async Task OnEditChanged(CustomerEditState model)
    {
        var customerAssetIds = model
            .Data
            .GetAssets()
            .Select(a => a.AssetID)
            .ToArray();

        await _assetHelper.ReplaceAssets(customerAssetIds);
    }

    public void Dispose()
    {
        _hasUnresolvedAsset?.Dispose();
        // Disposing the subscriptions first stops further edit notifications from reaching the
        // helper before the helper itself is disposed.
        _disposables?.Dispose();
        _assetHelper?.Dispose();
    }
}
