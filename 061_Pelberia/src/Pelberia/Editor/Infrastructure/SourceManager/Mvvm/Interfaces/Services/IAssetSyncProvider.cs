/*
 * Transfers an asset's media: a download takes a DownloadTarget and a preferred VideoQuality,
 * while an upload needs only the view model.
 */
using Pelberia.Asset.DownloadClient;
using Pelberia.Client.Media;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.ViewModel;
using System.Threading.Tasks;

namespace Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Interfaces.Services
{
    public interface IAssetSyncProvider
    {
        Task DownloadAssetAsync(AssetViewModel asset, DownloadTarget target, VideoQuality preferredVideoQuality);

        Task UploadAssetAsync(AssetViewModel asset);
    }
}
