/*
 * Storage-level access to raw LanvaLix assets, with no view models involved. It creates assets,
 * loads one by id or all at once, lists local asset ids, and deletes remote or local copies.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LanvaLix.Assets;

namespace Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Interfaces.Services
{
    using Asset = LanvaLix.Assets.Asset;
    public interface IAssetsSource
    {
        Task CreateAsync(Asset asset, CancellationToken token = default);
        Task<Asset?> LoadAsset(string assetId, CancellationToken cancellationToken = default);

        /// <summary>
        /// The list is nullable, so callers must handle null as well as an empty list.
        /// </summary>
        Task<List<Asset>?> LoadAssets(bool availableOnly, CancellationToken cancellationToken = default);
        Task<IEnumerable<string>> RetrieveLocalAssetsAsync(CancellationToken token = default);

        Task DeleteRemoteAsync(string id);
        Task DeleteLocalAsync(string assetId, CancellationToken token = default);
    }
}
