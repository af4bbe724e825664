using Pelberia.Client.Media;

namespace Pelberia.Editor.Infrastructure.SourceManager.Mvvm.ViewModel;

public class AssetOperationViewModelFactory : IAssetOperationViewModelFactory
{
    public AssetOperationViewModel Create(MediaSyncJob job, AssetViewModel assetModel) => new(job, assetModel);
}
