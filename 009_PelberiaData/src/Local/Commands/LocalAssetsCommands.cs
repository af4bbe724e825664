/*
 * Applies asset create, update and delete commands to a local permanent asset store. Create and
 * Update both write the whole asset through Refresh, so the store sees no difference between them.
 * Delete wraps the single id in a one-element collection for Remove.
 */
using Pelberia.Api.Commands;
using Pelberia.Data.Commands;
using Pelberia.Data.OfflineSupport;
using LanvaLix.Assets;
using System.Threading.Tasks;

namespace Pelberia.Data.Local.Commands;

using Asset = LanvaLix.Assets.Asset;

public class LocalAssetsCommands : IDataAssetsCommands
{
    private readonly IPermanentStore<Asset> _assetsStore;

    public LocalAssetsCommands(IPermanentStoreFactory permanentStoreFactory)
    {
        _assetsStore = permanentStoreFactory.CreateAssetStore();
    }

    public Task Create(Asset asset)
    {
        return _assetsStore.Refresh(asset);
    }

    public Task Delete(string id)
    {
        return _assetsStore.Remove([id]);
    }

    public Task Update(Asset asset)
    {
        return _assetsStore.Refresh(asset);
    }
}
