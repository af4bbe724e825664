/*
 * Wraps another asset command set. Create and Delete are forwarded unchanged. Update first awaits
 * the base-class ThrowIfHasAddChange check against the asset change store and forwards the update
 * only if that check does not throw.
 */
using System.Threading.Tasks;
using Pelberia.Data.Commands;
using LanvaLix.Assets;
using Pelberia.Data.OfflineSupport;
using Pelberia.Client.Data;

namespace Pelberia.Client.Data.Composition.WebCommandsDecorators
{
    using Asset = LanvaLix.Assets.Asset;
    class AssetsWebCommandsDecorator : BaseWebCommandsDecorator, IDataAssetsCommands
    {
        private readonly IDataAssetsCommands _decoratedCommands;
        private readonly IChangesStore<Asset> _assetChangesStore;

        public AssetsWebCommandsDecorator(IDataAssetsCommands decoratedCommands,
                                          IChangesStoreFactory changesStoreFactory)
        {
            _decoratedCommands = decoratedCommands;
            _assetChangesStore = changesStoreFactory.CreateAssetChangesStore();
        }

        public Task Create(Asset asset)
        {
            return _decoratedCommands.Create(asset);
        }

        public Task Delete(string id)
        {
            return _decoratedCommands.Delete(id);
        }

        public async Task Update(Asset asset)
        {
            await ThrowIfHasAddChange(_assetChangesStore, asset.Id);
            await _decoratedCommands.Update(asset);
        }
    }
}
