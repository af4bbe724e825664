/*
 * Asks for an asset view model's metadata to be persisted; it returns void, so callers have
 * nothing to await.
 */
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.ViewModel;

namespace Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Interfaces.Services
{
    public interface IAssetMetadataPersistenceService
    {
        void SchedulePersist(AssetViewModel assetViewModel);
    }
}
