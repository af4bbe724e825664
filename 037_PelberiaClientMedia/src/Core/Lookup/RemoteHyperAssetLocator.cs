/*
 * Keeps the remote half of a shared per-asset map cache current. ProcessAsync and ResolveAsync
 * both ask the refresh policy which entries are stale, fetch those IDs in one call to the remote
 * assets service, then write each returned item, or an empty placeholder for IDs the service
 * omitted, into the entry under its remote lock and publish the entry. ResolveAsync then returns
 * the cached entry for each lookup.
 */
using System.Collections.Concurrent;
using Serilog;
using Pelberia.Client.Media.Primitives;

namespace Pelberia.Client.Media.Core.Lookup
{
  public class RemoteHyperAssetLocator : HyperAssetLocatorBase<HyperAssetMapEx>
  {
    private readonly IRemoteAssetsService _remoteAssetsService;
    private readonly HyperAssetLocatorRefreshPolicy _refreshPolicy;

    public RemoteHyperAssetLocator(
      ConcurrentDictionary<string, HyperAssetMapEx> hyperAssetsMap,
      IRemoteAssetsService remoteAssetsService,
      HyperAssetLocatorRefreshPolicy? refreshPolicy = null)
      : base(hyperAssetsMap)
    {
      _remoteAssetsService = remoteAssetsService;
      // Without a supplied policy a default one is used, which also provides the clock for
      // placeholder timestamps.
      _refreshPolicy = refreshPolicy ?? new HyperAssetLocatorRefreshPolicy();
    }
    
    public override async Task ProcessAsync(IEnumerable<IAssetLookup> assetsInfo,
      CancellationToken cancellationToken = default)
    {
      if (assetsInfo is null || !assetsInfo.Any())
      {
        return;
      }

      var remoteRefreshSet = CollectAssetIdsNeedingRefresh(assetsInfo, invalidate: false, onProcess: true);
      await RefreshRemoteBatchAsync(remoteRefreshSet, cancellationToken).ConfigureAwait(false);
    }

    public override async Task<IReadOnlyList<HyperAssetMap>> ResolveAsync(IEnumerable<IAssetLookup>? assetLocs,
      bool invalidate = false,
      CancellationToken token = default)
    {
      var lookups = assetLocs?
        .Where(a => a is not null)
        .ToList() ?? new List<IAssetLookup>();

      if (lookups.Count == 0)
      {
        return Array.Empty<HyperAssetMap>();
      }

      var remoteRefreshSet = CollectAssetIdsNeedingRefresh(lookups, invalidate, onProcess: false);
      await RefreshRemoteBatchAsync(remoteRefreshSet, token).ConfigureAwait(false);

      // Entries come back in input order, and a repeated ID yields the same entry twice; null
      // lookups were filtered out above.
      return lookups
        .Select(a => HyperAssetsMap.GetOrAdd(a.AssetID, HyperAssetMapEx.CreateInstance))
        .ToList();
    }

    private HashSet<string> CollectAssetIdsNeedingRefresh(
      IEnumerable<IAssetLookup> assets, bool invalidate, bool onProcess)
    {
      var refreshSet = new HashSet<string>();

      foreach (var assetId in assets.Select(asset => asset.AssetID))
      {
        // GetOrAdd creates an empty entry for any unseen ID, so every looked-up asset gets an
        // entry whether or not it is refreshed; the set removes duplicate IDs.
        var hyperAssetMap = HyperAssetsMap.GetOrAdd(assetId, HyperAssetMapEx.CreateInstance);
        var isExpired = onProcess
          ? _refreshPolicy.ShouldRefreshRemoteOnProcess(hyperAssetMap.RemoteValue, invalidate)
          : _refreshPolicy.ShouldRefreshRemoteOnResolve(hyperAssetMap.RemoteValue, invalidate);

        if (isExpired)
        {
          refreshSet.Add(assetId);
        }
      }

      return refreshSet;
    }

    private async Task RefreshRemoteBatchAsync(HashSet<string> refreshSet, CancellationToken cancellationToken)
    {
      if (refreshSet.Count == 0)
      {
        return;
      }

      IReadOnlyList<HyperAssetMapItem> remoteState;
      try
      {
        remoteState = (await _remoteAssetsService.GetAvailableAssets(refreshSet, cancellationToken)
          .ConfigureAwait(false)).ToList();
      }
      catch (Exception ex)
      {
        // A failed fetch leaves every cached remote value untouched and is not rethrown.
        Log.Logger.Warning(ex, "Unable to get remote assets state for batch");
        return;
      }

      // Tracks requested IDs the service did not return: requesting {A,B} and getting only A
      // leaves B, which then gets an empty item stamped with the policy clock.
      var remaining = new HashSet<string>(refreshSet);

      foreach (var state in remoteState)
      {
        remaining.Remove(state.AssetId);
        await ApplyRemoteStateUnderLockAsync(state.AssetId, state, cancellationToken).ConfigureAwait(false);
      }

      foreach (var assetId in remaining)
      {
        await ApplyRemoteStateUnderLockAsync(assetId,
          new HyperAssetMapItem(assetId)
          {
            LastUpdated = _refreshPolicy.UtcNow
          },
          cancellationToken).ConfigureAwait(false);
      }
    }

    private async Task ApplyRemoteStateUnderLockAsync(string assetId, IHyperAssetMapItem state,
      CancellationToken token)
    {
      // Checked per asset, so cancelling midway leaves earlier entries updated and later ones
      // stale.
      token.ThrowIfCancellationRequested();

      var hyperAssetMap = HyperAssetsMap.GetOrAdd(assetId, HyperAssetMapEx.CreateInstance);
      // If the lock isn't acquired, both the update and its notification are skipped.
      if (!await hyperAssetMap.RemoteTryLock().ConfigureAwait(false))
      {
        Log.Logger.Warning("Skipping remote cache update for {AssetId} because the remote lock was not acquired",
          assetId);
        return;
      }

      try
      {
        ApplyRemoteState(hyperAssetMap, state);
      }
      finally
      {
        hyperAssetMap.RemoteUnlock();
      }
    }

    private void ApplyRemoteState(HyperAssetMap hyperAssetMap, IHyperAssetMapItem state)
    {
      hyperAssetMap.SetRemote(state);
      // OnNext is called before the caller releases the remote lock.
      AssetProcessedSubject.OnNext(hyperAssetMap);
    }
  }
}
