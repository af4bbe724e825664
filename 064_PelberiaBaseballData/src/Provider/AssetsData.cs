/*
 * Holds helpers that strip placeholder events from a content group, and a provider that serves
 * assets from web and local sources. The provider sends reads and writes through its base class
 * with a web and a local asset provider. After web reads by aggregate root, it copies the fetched
 * assets whose roots are marked for offline sync into a permanent store. Deletes by game or
 * practice session first look up the matching assets on the web, so that their ids can be removed
 * per parent before the bulk delete runs.
 */
using Pelberia.Baseball.Model;
using Pelberia.Data.OfflineSupport;
using LanvaLix;
using LanvaLix.Assets;

namespace Pelberia.Baseball.Data.Provider;

using Asset = LanvaLix.Assets.Asset;

public static class ContentGroupExtensions
{
   /// <summary>
   /// Id that marks an event reference as a placeholder rather than a real event.
   /// </summary>
   public const string TempEventId = "TEMP_EVENT_ID";

   /// <summary>
   /// Null-safe at every level: a null group, map, entry list or event id counts as no match, so
   /// the result is false unless some entry's event id equals the placeholder id.
   /// </summary>
   public static bool HasTemporaryEvents(this ContentGroup? contentGroup) => contentGroup?.EventTimeMap?.Any(group => group?.Entries?.Any(entry => ((DocumentRef?)entry.Event)?.Id == TempEventId) == true) == true;

   /// <summary>
   /// Removes any EventTimeEntries whose event is a temp event with id "TEMP_EVENT_ID".
   /// </summary>
   public static void RemoveTemporaryEvents(this ContentGroup? contentGroup)
   {
      if (contentGroup?.EventTimeMap == null)
         return;

      foreach (EventTimeGroup? group in contentGroup.EventTimeMap)
      {
         if (group?.Entries == null)
            continue;

         // Replaces each group's list with a new filtered list rather than editing the old one, so
         // any other reference to the old list still holds the placeholder entries.
         group.Entries = group.Entries.Where(entry => ((DocumentRef)entry.Event)?.Id != TempEventId) .ToList();
      }
   }

   public static void RemoveTemporaryEventsBeforePersist(this ContentGroup? contentGroup)
   {
      // The check means group lists are only replaced when at least one placeholder exists;
      // otherwise the content group is left untouched.
      if (contentGroup is null || !contentGroup.HasTemporaryEvents())
         return;

      contentGroup.RemoveTemporaryEvents();
   }
}

internal sealed class AssetsDataProvider : AggRootChildDataProviderBase<Asset, IAssetDataProvider>, IAssetDataProvider
{
   /// <summary>
   /// Offline store that UpdateLocal refreshes with web assets belonging to roots marked for
   /// offline sync.
   /// </summary>
   readonly IPermanentStore<Asset> _store;

   internal AssetsDataProvider(IOfflineSupportDataProviderContext context, IAssetDataProvider webAssets, IAssetDataProvider localAssets, IPermanentStore<Asset> store, IChangesStore<Asset> changeStore) : base(context, webAssets, localAssets, changeStore)
   {
      this._store = store;
   }

   protected override (string, AggregateRootType) GetParentId(Asset child) => child.GetAggRoot();

   Task UpdateLocal(IEnumerable<Asset> webAssets)
   {
      var result = from asset in webAssets
                   let aggRoot = asset.GetAggRoot()
                   select (asset, aggRoot);
      // Materialized once because the pairs are enumerated twice below, which keeps GetAggRoot
      // from running again for each pass.
      var tuples = result.ToArray();
      // Distinct roots of the fetched assets that the context marks for offline sync; for example,
      // assets from games G1 and G2 with only G1 marked give a set holding G1 alone.
      var offlineRoots = (
         from x in tuples
         select x.aggRoot)
         .Distinct()
         .Where(aggRoot => _context.ShoudSyncToOffline(aggRoot.Item1, aggRoot.Item2))
         .ToHashSet();

      // No marked roots means nothing is written to the store.
      if (offlineRoots.IsEmpty())
         return Task.CompletedTask;

      // Lazy filter that keeps only assets whose root is in the marked set, so the G2 assets above
      // are dropped.
      var assetsToStore = from x in tuples
                          where offlineRoots.Contains(x.aggRoot)
                          select x.asset;

      // The callback reads the local assets for exactly the marked roots and is handed to the
      // store together with the assets to write.
      return this._store.RefreshWithDelete(assetsToStore, () => this.Local.GetByAggRoot(offlineRoots));
   }

   public Task<IEnumerable<Asset>> GetByAggRoot(IEnumerable<(string aggRootId, AggregateRootType aggRootType)> aggRoots, CancellationToken cancellation = default)
   {
      // Passes the web call, a check that every requested root is synced offline, and UpdateLocal
      // as the routine that writes fetched assets to the store.
      return this.Query(p => p.GetByAggRoot(aggRoots, cancellation),
                        () => _context.AllSyncedToOffline(aggRoots),
                        this.UpdateLocal,
                        cancellation);
   }

   public Task<IEnumerable<Asset>> GetById(IEnumerable<string> ids, CancellationToken cancellation = default)
   {
      // Uses a constant false where GetByAggRoot uses the offline-sync check, and passes no store
      // update.
      return this.Query(p => p.GetById(ids, cancellation),
                        () => false,
                        cancellation : cancellation);
   }

   public Task<IReadOnlyDictionary<string, IReadOnlyDictionary<string, bool>>> GetGamesAnglesUploadStatus(IEnumerable<string> gameIds, CancellationToken cancellation = default)
   {
      // Both upload-status queries pass a constant true as their check and no store update.
      return this.Query(p => p.GetGamesAnglesUploadStatus(gameIds, cancellation),
                        () => true,
                        cancellation : cancellation);
   }

   public Task<IReadOnlyDictionary<string, IReadOnlyDictionary<string, bool>>> GetPracticeSessionAnglesUploadStatus(IEnumerable<string> sessionIds, CancellationToken cancellation = default)
   {
      return this.Query(p => p.GetPracticeSessionAnglesUploadStatus(sessionIds, cancellation),
                        () => true,
                        cancellation : cancellation);
   }

   public Task Insert(IEnumerable<Asset> assets) => this.Insert(assets, this.Web.Insert, this.Local.Insert);
   public Task Update(IEnumerable<Asset> assets) => this.Update(assets, this.Web.Update, this.Local.Update);
   public Task UpdateAngleAndOrder(IEnumerable<Asset> assets) => this.Update(assets, this.Web.UpdateAngleAndOrder, this.Local.UpdateAngleAndOrder);
   Task IAssetDataProvider.DeleteById(IEnumerable<string> assetIds) => this.Execute(p => p.DeleteById(assetIds), null);

   public async Task DeleteByGame(IEnumerable<string> gameIds, bool cleanChangeStore)
   {
      Task deleteIds(IAssetDataProvider p) => p.DeleteByGame(gameIds, cleanChangeStore);

      // The web lookup has to come first: the asset ids it returns are needed to delete assets per
      // parent before the per-game delete runs.
      var assets = await this.Web.GetByAggRoot(gameIds.Select(id => (id, AggregateRootType.Game)));
      var assetsByParent = assets.GroupBy(asset => asset.GetAggRoot())
                                 .ToDictionary(group => group.Key, group => group.Select(asset => asset.Id));
      // Groups ids by parent root, then deletes them through the web and local DeleteById methods.
      await this.Delete(assetsByParent);
      await this.Execute(deleteIds, null);
   }

   public async Task DeleteBySession(IEnumerable<string> sessionIds, bool cleanChangeStore)
   {
      Task deleteIds(IAssetDataProvider p) => p.DeleteBySession(sessionIds, cleanChangeStore);

      var assets = await this.Web.GetByAggRoot(sessionIds.Select(id => (id, AggregateRootType.PracticeSession)));
      var assetsByParent = assets.GroupBy(asset => asset.GetAggRoot())
                                 .ToDictionary(group => group.Key, group => group.Select(asset => asset.Id));
      await this.Delete(assetsByParent);
      await this.Execute(deleteIds, null);
   }

   public Task Delete(IReadOnlyDictionary<(string parentId, AggregateRootType aggRootType), IEnumerable<string>> assetsByParent) => this.Delete(assetsByParent, this.Web.DeleteById, this.Local.DeleteById);
   /// <summary>
   /// Runs against the web provider only; the local provider is not called.
   /// </summary>
   public Task Undelete(IEnumerable<string> ids) => this.ExecuteOnlineOnly(() => this.Web.Undelete(ids));
}
