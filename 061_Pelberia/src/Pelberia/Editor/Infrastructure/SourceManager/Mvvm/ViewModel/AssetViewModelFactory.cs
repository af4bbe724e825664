using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Interfaces.Services;

namespace Pelberia.Editor.Infrastructure.SourceManager.Mvvm.ViewModel;
using Asset = LanvaLix.Assets.Asset;

/// <summary>
/// Makes an asset's view model around the operations monitor kept for that asset id, so jobs and
/// events survive a reload of the view models.
/// </summary>
public class AssetViewModelFactory(IAssetMonitorsRepository assetMonitorsRepository, IAssetOperationViewModelFactory assetOperationViewModelFactory) : IAssetViewModelFactory
{
    public AssetViewModel Create(Asset model)
        => new(model, assetMonitorsRepository.GetAssetOperationsMonitor(model.AssetId), assetOperationViewModelFactory);
}
