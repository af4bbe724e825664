/*
 * Decides when stored asset state is stale and rebuilds local state by probing the disk. The
 * refresh policy compares an item's LastUpdated with the current time, using short intervals while
 * an asset is in flight and a longer or no limit once it is stable. The locator handles up to
 * eight assets at a time, takes the asset's permanent or cache lock according to its mode, asks
 * the policy whether to refresh, and if so probes playlist, video link and download presence,
 * stores the item with SetLocal and emits the entry on AssetProcessed.
 */
using System.Collections.Concurrent;
using Pelberia.Asset.DownloadClient;
using Pelberia.Client.Media.Core.Contracts;
using Pelberia.Client.Media.Core.Utilities;
using Pelberia.Client.Media.Primitives;
using Serilog;

namespace Pelberia.Client.Media.Core.Lookup;

public sealed class HyperAssetLocatorRefreshPolicy
{
    /// <summary>
    /// Items that are not yet stable are re-probed after the in-flight intervals; stable local
    /// items age out after LocalStableRefreshInterval, and stable remote items are not refreshed by
    /// age.
    /// </summary>
    public static readonly TimeSpan LocalInFlightRefreshInterval = TimeSpan.FromSeconds(120);

    public static readonly TimeSpan RemoteInFlightRefreshInterval = TimeSpan.FromSeconds(3);

    public static readonly TimeSpan ProcessInFlightRefreshInterval = RemoteInFlightRefreshInterval;

    public static readonly TimeSpan LocalStableRefreshInterval = TimeSpan.FromMinutes(10);

    private readonly TimeProvider _timeProvider;

    public HyperAssetLocatorRefreshPolicy(TimeProvider? timeProvider = null)
    {
        _timeProvider = timeProvider ?? TimeProvider.System;
    }

    /// <summary>
    /// All refresh decisions and LastUpdated stamps read this clock, so a supplied TimeProvider
    /// controls both.
    /// </summary>
    public DateTime UtcNow => _timeProvider.GetUtcNow().UtcDateTime;

    public bool ShouldRefreshLocalOnResolve(IHyperAssetMapItem item, bool invalidate) => ShouldRefreshCore(
        item,
        invalidate,
        LocalInFlightRefreshInterval,
        LocalStableRefreshInterval);

    public bool ShouldRefreshLocalOnProcess(IHyperAssetMapItem item, bool invalidate) => ShouldRefreshCore(
        item,
        invalidate,
        ProcessInFlightRefreshInterval,
        LocalStableRefreshInterval);

    public bool ShouldRefreshRemoteOnResolve(IHyperAssetMapItem item, bool invalidate) => ShouldRefreshCore(
        item,
        invalidate,
        RemoteInFlightRefreshInterval);

    public bool ShouldRefreshRemoteOnProcess(IHyperAssetMapItem item, bool invalidate) => ShouldRefreshCore(
        item,
        invalidate,
        ProcessInFlightRefreshInterval);

    /// <summary>
    /// Invalidation or a missing LastUpdated forces a refresh. Otherwise, for a non-stable item
    /// updated 100 seconds ago, resolve (120 s) says no while process (3 s) says yes; a stable
    /// local item updated 11 minutes ago is refreshed, and a stable item with no stableMaxAge is
    /// not.
    /// </summary>
    private bool ShouldRefreshCore(
        IHyperAssetMapItem item,
        bool invalidate,
        TimeSpan inFlightRefreshInterval,
        TimeSpan? stableMaxAge = null)
    {
        if (invalidate)
        {
            return true;
        }

        if (!item.LastUpdated.HasValue)
        {
            return true;
        }

        if (IsStable(item))
        {
            return stableMaxAge is null
                ? false
                : UtcNow - item.LastUpdated.Value > stableMaxAge.Value;
        }

        return UtcNow - item.LastUpdated.Value > inFlightRefreshInterval;
    }

    /// <summary>
    /// An instance counts as stable when it is complete or fully present; an item without
    /// HasInstance is never stable.
    /// </summary>
    internal static bool IsStable(IHyperAssetMapItem item)
    {
        if (item.IsComplete && item.HasInstance)
        {
            return true;
        }

        if (item.HasInstance && item.IsFullInstance)
        {
            return true;
        }

        return false;
    }
}

public class LocalHyperAssetLocator : HyperAssetLocatorBase<HyperAssetMapEx>
{
    private readonly ILocalStoragePathBuilder _localStoragePathBuilder;
    private readonly IOriginalVideoLinkProvider _originalVideoLinkProvider;
    private readonly Func<int> _desiredBandwidthFunc;
    private readonly HyperAssetLocatorRefreshPolicy _refreshPolicy;
    /// <summary>
    /// Workers run in parallel, so OnNext calls are serialized through this lock to keep
    /// notifications from overlapping.
    /// </summary>
    private readonly object _assetProcessedGate = new();

    public LocalHyperAssetLocator(ConcurrentDictionary<string, HyperAssetMapEx> hyperAssetsMap,
        ILocalStoragePathBuilder localStoragePathBuilder, IOriginalVideoLinkProvider originalVideoLinkProvider,
        Func<int> desiredBandwidthFunc, bool permanent, HyperAssetLocatorRefreshPolicy? refreshPolicy = null) : base(hyperAssetsMap) 
    {
        Permanent = permanent;
        _localStoragePathBuilder = localStoragePathBuilder;
        _originalVideoLinkProvider = originalVideoLinkProvider;
        _desiredBandwidthFunc = desiredBandwidthFunc;
        _refreshPolicy = refreshPolicy ?? new HyperAssetLocatorRefreshPolicy();
    }

    private bool Permanent { get; }

    public override Task ProcessAsync(IEnumerable<IAssetLookup> assetsInfo, CancellationToken cancellationToken = default)
    {
        // Processing never invalidates and uses the process interval, so an in-flight asset is
        // re-probed after 3 seconds rather than 120.
        return Parallel.ForEachAsync(assetsInfo, CreateParallelOptions(cancellationToken), async (asset, ct) =>
        {
            await UpdateLocalAsync(asset, false, true, ct);
        });
    }

    public override async Task<IReadOnlyList<HyperAssetMap>> ResolveAsync(IEnumerable<IAssetLookup> assetLocs, bool invalidate = false, CancellationToken token = default)
    {
        // Null lookups are dropped, and a null or empty sequence returns an empty list without
        // touching the map.
        var lookups = assetLocs?.Where(a => a != null).ToList() ?? [];
        if (lookups.Count == 0)
        {
            return [];
        }

        await Parallel.ForEachAsync(lookups, CreateParallelOptions(token), async (asset, ct) =>
        {
            await UpdateLocalAsync(asset, invalidate, false, ct).ConfigureAwait(false);
        }).ConfigureAwait(false);

        // Results follow the filtered request order, repeating an entry for duplicate ids; an
        // asset whose refresh was skipped or failed is returned with its existing state.
        return lookups.Select(a => (HyperAssetMap)HyperAssetsMap.GetOrAdd(a.AssetID, HyperAssetMapEx.CreateInstance)).ToList();
    }

    private static ParallelOptions CreateParallelOptions(CancellationToken token) => new()
    {
        MaxDegreeOfParallelism = 8,
        CancellationToken = token
    };

    private async Task UpdateLocalAsync(IAssetLookup assetLoc, bool invalidate, bool onProcess, CancellationToken token)
    {
        var assetId = assetLoc.AssetID;
        var hyperAssetMap = HyperAssetsMap.GetOrAdd(assetId, HyperAssetMapEx.CreateInstance);

        // When TryLock yields false the asset is skipped, with no refresh or notification; the
        // unlock in finally runs only after a successful lock.
        if (await hyperAssetMap.LocalTryLockAsync(Permanent))
        {
            try
            {
                // The locator's mode decides which local slot is read, and the policy judges that
                // slot's freshness.
                var currentLocal = Permanent ? hyperAssetMap.LocalPermanentValue : hyperAssetMap.LocalCacheValue;
                var shouldRefresh = onProcess
                    ? _refreshPolicy.ShouldRefreshLocalOnProcess(currentLocal, invalidate)
                    : _refreshPolicy.ShouldRefreshLocalOnResolve(currentLocal, invalidate);

                if (shouldRefresh)
                {
                    var newLocalState = await FindLocalAssetStateAsync(assetId, token);
                    hyperAssetMap.SetLocal(newLocalState);

                    // Always emit on refresh, even if the snapshot compares equal to the previous one.
                    lock (_assetProcessedGate)
                    {
                        AssetProcessedSubject.OnNext(hyperAssetMap);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed so one failing asset does not fault the whole
                // Parallel.ForEachAsync run.
                Log.Warning(ex, "Unable to get the asset {AssetId} local state ", assetId);
            }
            finally
            {
                hyperAssetMap.LocalUnlockAsync(Permanent);
            }
        }
    }

    private async Task<HyperAssetMapItem> FindLocalAssetStateAsync(string assetId, CancellationToken token = default)
    {
        // LastUpdated is stamped before probing, so an item whose later steps fall back to
        // defaults still counts as fresh for the policy's intervals.
        var newValue = new HyperAssetMapItem(assetId)
        {
            Permanent = Permanent,
            LastUpdated = _refreshPolicy.UtcNow
        };

        #region checks if master.m3u8 file is present
        var masterFile = _localStoragePathBuilder.GetMasterPlaylistPath(assetId);
        try
        {
            if (File.Exists(masterFile))
            {
                const string notFound = "fileName not found";
                var content = await File.ReadAllTextAsync(masterFile, token);
                // A missing playlist leaves HasInstance false; an existing one counts unless its
                // whole text equals the not-found marker exactly, by ordinal comparison.
                newValue.HasInstance = string.CompareOrdinal(notFound, content) != 0;
            }
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Failed to read master playlist");
            throw;
        }
        #endregion

        #region original video cache
        try
        {
            // Only permanent locators read the original video link; its Duration is replaced below
            // when an instance is present and presence data is read.
            if (Permanent)
            {
                if (_originalVideoLinkProvider?.LinkVideoExists(assetId) is true)
                {
                    var linkData = _originalVideoLinkProvider.ReadLink(assetId);
                    if (linkData != null)
                    {
                        newValue.OriginalVideoPath = linkData.OriginalVideoPath;
                        newValue.Length = linkData.Duration;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Failed to read original video link");
        }
        #endregion

        #region set state to instance
        try
        {
            if (newValue.HasInstance)
            {
                // Presence is only measured when the playlist showed an instance, so items without
                // one keep Presence 0 and all instance flags false.
                var videoPresenceResult = await new AssetDownloader(_localStoragePathBuilder.GetRootPath()).GetLocalAssetPresencePercent(null, assetId, true, null, _desiredBandwidthFunc());
                newValue.Presence = videoPresenceResult.Item1;
                // With Item1 = 100 and Item3 false the item is a full instance but not complete,
                // which IsStable still treats as stable; with Item1 = 60 neither flag is set and
                // the asset stays in flight.
                newValue.IsFullInstance = videoPresenceResult.Item1 == 100;
                newValue.IsComplete = videoPresenceResult.Item1 == 100 && videoPresenceResult.Item3;
                if (newValue.IsComplete)
                {
                    // Disk size is only measured for complete assets; other items keep 0.
                    newValue.SizeOnDisk = _localStoragePathBuilder.GetAssetSizeOnDisk(assetId);
                }
                newValue.Length = videoPresenceResult.Item2.GetMaxLength();
            }
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Failed to get video presence");
        }
        #endregion
        // A failed master playlist read is rethrown so the stored state is kept. The other
        // sections catch their own errors, so a failed step leaves its fields at their
        // defaults while the others still apply.
        return newValue;
    }
}
