/*
 * Holds one MediaAssetInfo per asset ID in a concurrent dictionary. It is created the first time
 * that ID is asked for and returned on every later call, so all callers share and update the same
 * object.
 */
using System.Collections.Concurrent;
using Pelberia.Client.Media;
using Pelberia.Editor.Services.Media;

namespace Pelberia.Editor.Infrastructure.Services.Media.Lookup;

public class HyperManagerLocatorRepository : IHyperManagerLocatorRepository
{
    private readonly ConcurrentDictionary<string, MediaAssetInfo> _assetInfos = new();

    public IAssetInfo Get(IAssetLookup asset)
    {
        return GetCreateInfo(asset);
    }

    private IAssetInfo GetCreateInfo(IAssetLookup asset)
    {
        // A null lookup gives null rather than a new entry.
        if(asset == null)
            return null;

        // Under contention the factory may run more than once, but every caller gets the single
        // stored instance.
        return _assetInfos.GetOrAdd(asset.AssetID, _ =>
        {
            return new MediaAssetInfo(asset);
        });
    }
}
