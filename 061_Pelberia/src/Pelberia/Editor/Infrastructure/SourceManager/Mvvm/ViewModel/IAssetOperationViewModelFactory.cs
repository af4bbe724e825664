/*
 * Builds an operation view model for a media sync job and its asset.
 */
using Pelberia.Client.Media;

namespace Pelberia.Editor.Infrastructure.SourceManager.Mvvm.ViewModel
{
    public interface IAssetOperationViewModelFactory
    {
        AssetOperationViewModel Create(MediaSyncJob job, AssetViewModel assetModel);
    }
}
