/*
 * Asset locator that also exposes separate remote and local locators and a repository. It
 * retrieves local asset names asynchronously and tries to build or fetch cached asset maps by
 * asset id. It can also invalidate its local cache locator state.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using Pelberia.Client.Media;
using Pelberia.Client.Media.Primitives;

using HyperAssetMapEx = Pelberia.Client.Media.Core.Lookup.HyperAssetMapEx;

namespace Pelberia.Editor.Infrastructure.Services.Media.Lookup
{
    public interface IHyperManagerService : IHyperAssetLocator
    {
        IHyperAssetLocator RemoteLocator { get; }
        IHyperAssetLocator LocalLocator { get; }

        /// <summary>
        /// The only asynchronous member; the map lookups below are synchronous.
        /// </summary>
        Task<IEnumerable<string>> RetrieveLocalAssetsAsync();

        IHyperManagerLocatorRepository Repository { get; }

        HyperAssetMap TryBuildHyperAssetMap(string assetId);
        /// <summary>
        /// Returns the extended map type that the alias above binds to Core.Lookup, unlike
        /// TryBuildHyperAssetMap.
        /// </summary>
        HyperAssetMapEx TryGetCachedHyperAssetMapEx(string assetId);

        void InvalidateLocalCacheLocatorState();
    }
}
