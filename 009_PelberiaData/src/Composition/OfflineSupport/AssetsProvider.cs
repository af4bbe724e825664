/*
 * Serves assets through IFlow.ProcessQuery, which pairs a local and a web provider with a step
 * that stores online results in the asset permanent store and a merge step that overlays offline
 * changes not yet synced. Both queries share ApplyAssetChanges. It keys the assets by Id, fetches
 * every change set that has changes and narrows them to the requested ids when given. It then
 * merges them in with MergingStrategies.ApplyChanges and rebuilds the event history of assets that
 * have a change set.
 */
using Pelberia.Client.Data.Composition.OfflineSupport.Helpers;
using Pelberia.Data.Entities;
using Pelberia.Data.Queries;
using Pelberia.Data.OfflineSupport;
using Pelberia.Data.Local.Storage;
using Pelberia.Data.Local;
using LanvaLix.Assets;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Threading;
using System.Threading.Tasks;



namespace Pelberia.Data.Composition.OfflineSupport;

using Asset = LanvaLix.Assets.Asset;

internal class AssetsProvider : IDataAssetsProvider
{
    private readonly IDataAssetsProvider _localAssets;
    private readonly IDataAssetsProvider _webAssets;
    private readonly IPermanentStore<Asset> _assetsStore;
    private readonly IChangesFilter<Asset> _assetsChangesFilter;
    private readonly IFlow _flow;
    private readonly IOffline _offline;

    /// <param name="permanentStoreFactory">
    /// Permanent store to cache and read data from
    /// </param>
    /// <param name="changesStoreFactory">
    /// Changes store to get the locally changed data from
    /// </param>
    public AssetsProvider(IDataAssetsProvider localAssets, IDataAssetsProvider webAssets,
                          IPermanentStoreFactory permanentStoreFactory, IChangesStoreFactory changesStoreFactory, IFlow flow, IOffline offline)
    {
        _localAssets = localAssets;
        _webAssets = webAssets;
        _flow = flow ?? throw new ArgumentNullException(nameof(flow));
        _offline = offline ?? throw new ArgumentNullException(nameof(offline));

        _assetsStore = permanentStoreFactory.CreateAssetStore();
        var changesStore = changesStoreFactory.CreateAssetChangesStore();
        _assetsChangesFilter = ChangesFilterFactory.CreateAssetChangesFilter(changesStore);
    }

    public Task<IEnumerable<Asset>> GetAll(string[] assetIds = null, bool excludeEventHistory = false, bool includeUploadedOnly = false, CancellationToken cancellation = default)
    {
        return _flow.ProcessQuery(async cancel => await _localAssets.GetAll(assetIds, excludeEventHistory, includeUploadedOnly, cancel).ConfigureAwait(false),
            async cancel => await _webAssets.GetAll(assetIds, excludeEventHistory, includeUploadedOnly, cancel).ConfigureAwait(false),
            offlineUpdate: assets => _assetsStore.Refresh(assets.OnlineResult.Result, cancellation),
            mergeOfflineChanges: async context => { return await ApplyAssetChanges(context.Result, assetIds); },
            publishChanges: null, cancellation: cancellation, callerName: "GetAll");
    }

    private async Task<IEnumerable<Asset>> ApplyAssetChanges(IEnumerable<Asset> assets, string[] assetIds = null)
    {
        // ToDictionary throws on a duplicate or null Id, so the asset list must have unique,
        // non-null ids.
        var assetsDictionary = assets.ToDictionary(a => a.Id);
        // Fetches every change set with HasChanges, not just those for the requested ids. On
        // failure the assets are returned unmerged.
        var changesResult = await _offline.TryQuery(() => _assetsChangesFilter.GetAll(g => g.HasChanges));
        if (!changesResult.Success)
        {
            Logger.Warning(changesResult.Error, "Failed to apply asset changes");
        }

        if (changesResult.Success && changesResult.Result != null)
        {
            var assetChanges = changesResult.Result;
            // Without ids, or with an empty array, all change sets apply, including offline
            // inserts and deletes. With ids, change sets marked IsDeleted are dropped and the rest
            // are kept only if their last state's AssetId was requested, so an asset deleted
            // offline stays in the result.
            if (assetIds != null && assetIds.Any())
            {
                assetChanges = assetChanges.Where(a => !a.Value.IsDeleted && assetIds.Contains(a.Value.GetEntityLastState().AssetId))
                                           .ToDictionary(a => a.Key, a => a.Value);
            }

            // ApplyChanges updates assetsDictionary in place and returns it. For example, with
            // assets {a1, a2} and change sets {a2: Delete, a3: Add}, a2 is removed and a3
            // inserted, giving {a1, a3}.
            var merged = assetsDictionary.ApplyChanges(assetChanges);

            // add back any events from the local copy to the merged set of events, we only have to do this for stale (i.e. a previously fully synced asset) assets
            foreach (var mergedAsset in merged.Values)
            {
                // An asset that only exists as a pending insert is not in assetsDictionary,
                // so it has no local copy to merge events from and is skipped.
                if (assetsDictionary.TryGetValue(mergedAsset.Id, out var localAsset))
                {
                    // Receives the unfiltered change sets. Assets without a change set are left
                    // alone; the others get the distinct union of both copies' histories and of
                    // every change entity's history.
                    mergedAsset.MergeEventHistory(localAsset, changesResult.Result);
                }
            }

            return merged.Values;
        }

        return assets;
    }

    public Task<IEnumerable<Asset>> GetByCurrentUserTeam(bool excludeEventHistory = false, bool includeUploadedOnly = false, CancellationToken cancellation = default)
    {
        // Unlike GetAll, this hands the whole online context to the store's OfflineUpdate instead
        // of passing OnlineResult.Result to Refresh. Merging uses no id filter, so every pending
        // change set applies.
        return _flow.ProcessQuery(async cancel => await _localAssets.GetByCurrentUserTeam(excludeEventHistory, includeUploadedOnly, cancel).ConfigureAwait(false),
            async cancel => await _webAssets.GetByCurrentUserTeam(excludeEventHistory, includeUploadedOnly, cancel).ConfigureAwait(false),
            offlineUpdate: assets => _assetsStore.OfflineUpdate(assets, cancellation),
            mergeOfflineChanges: async context => { return await ApplyAssetChanges(context.Result); },
            publishChanges: null, cancellation: cancellation, callerName: "GetByCurrentUserTeam");
    }
}
