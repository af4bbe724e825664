/*
 * Sends each lookup and resolve call to every locator in the list at once, then picks one map per
 * requested asset from all their answers. For resolve, maps for the same asset ID are ranked by
 * the summed cache and permanent presence, then by whether the original video is present. The
 * first ranked map with a local instance or an original video is chosen; otherwise the top-ranked
 * map is used. AssetProcessed merges the event streams of all locators.
 */
using System.Reactive.Linq;
using Pelberia.Client.Media;
using Pelberia.Client.Media.Primitives;

namespace Pelberia.Editor.Infrastructure.Services.Media.Lookup;

public class CombinedHyperAssetLocalLocator : IHyperAssetLocator
{
    private readonly IReadOnlyList<IHyperAssetLocator> _locators;

    public CombinedHyperAssetLocalLocator( IList<IHyperAssetLocator> locators)
    {
        // The caller's list is copied, so adding or removing items from it later does not change
        // which locators are used.
        _locators = locators.ToList();
    }

    public Task ProcessAsync(IEnumerable<IAssetLookup> assetsInfo, CancellationToken cancellationToken = default)
    {
        return Task.WhenAll(_locators.Select(l => l.ProcessAsync(assetsInfo, cancellationToken)));
    }

    public async Task<IReadOnlyList<HyperAssetMap>> ResolveAsync(
        IEnumerable<IAssetLookup> assetLocs,
        bool invalidate = false,
        CancellationToken token = default)
    {
        // A null sequence or null entries are dropped, and an empty result comes back without any
        // locator being called.
        var lookups = assetLocs?.Where(a => a != null).ToList() ?? new List<IAssetLookup>();
        if (lookups.Count == 0)
            return Array.Empty<HyperAssetMap>();

        var locatorResults = await Task
            .WhenAll(_locators.Select(l => l.ResolveAsync(lookups, invalidate, token)))
            .ConfigureAwait(false);

        // The output follows the order of the lookups, one entry each, and an entry is null when
        // no locator returned a map for that ID.
        return lookups.Select(lookup => CombineLocatorMaps(lookup.AssetID, locatorResults)).ToList();
    }

    /// <summary>Prefers the copy with media on disk / probed state (local cache vs permanent readiness).</summary>
    private static HyperAssetMap CombineLocatorMaps(string assetId, IReadOnlyList<HyperAssetMap>[] locatorResults)
    {
        // Only the first map per ID is taken from each locator's batch. For example, a map with
        // presences 1 and 0 (sum 1) ranks below one with 0 and 2 (sum 2).
        var candidates = locatorResults
            .Select(batch => batch.FirstOrDefault(m => m?.AssetId == assetId))
            .Where(m => m != null)
            .OrderByDescending(m => m.LocalCacheValue.Presence + m.LocalPermanentValue.Presence)
            .ThenByDescending(m => m.LocalPermanentValue.IsOriginalVideoPresent ? 1 : 0)
            .ToList();

        if (candidates.Count == 0)
            return null;

        // A lower-ranked map can still win when the maps ranked above it have no instance and no
        // original video.
        return candidates.FirstOrDefault(m =>
                   m.LocalPermanentValue.HasInstance ||
                   m.LocalCacheValue.HasInstance ||
                   m.LocalPermanentValue.IsOriginalVideoPresent)
               ?? candidates[0];
    }

    public IObservable<HyperAssetMap> AssetProcessed =>
        Observable.Merge(_locators.Select(l => l.AssetProcessed));
}
