/*
 * Serves generic items by passing paired local and web readers to an IFlow query, with a callback
 * that writes online results into a permanent store and, for the list queries, one that overlays
 * pending offline changes. Those changes come from a ChangesFilter built over a generic-item
 * changes store. ApplyGenericItemChanges keys the items by Id and lets
 * MergingStrategies.ApplyChanges fold the matching changes in. Changes are read through
 * IOffline.TryQuery, so a failed read is logged and the items come back without them.
 */
using System;

using Pelberia.Data.OfflineSupport;
using Pelberia.Data.Queries;
using Pelberia.Data.Utils;
using Pelberia.Client.Data.Composition.OfflineSupport.Helpers;
using Pelberia.Data.Local;
using Pelberia.Data.Local.Storage;
using LanvaLix;

namespace Pelberia.Data.Composition.OfflineSupport
{
  class GenericItemsProvider : IDataGenericItemsProvider
  {
    private readonly IDataGenericItemsProvider _localProvider;
    private readonly IDataGenericItemsProvider _webProvider;
    private readonly IPermanentStore<LanvaLix.Editor.GenericItem> _genericItemsStore;
    private readonly ChangesFilter<LanvaLix.Editor.GenericItem> _changesFilter;
    private readonly IFlow _flow;
    private readonly IOffline _offline;

    public GenericItemsProvider(
      IDataGenericItemsProvider localProvider,
      IDataGenericItemsProvider webProvider,
      IChangesStoreFactory changesStoreFactory,
      IPermanentStoreFactory permanentStoreFactory,
      IFlow flow,
      IOffline offline
    )
    {
      _localProvider = localProvider;
      _webProvider = webProvider;
      _flow = flow;
      _offline = offline;

      _genericItemsStore = permanentStoreFactory.CreateGenericItemsStore();
      _changesFilter = ChangesFilterFactory.CreateGenericItemChangesFilter(
        changesStoreFactory.CreateGenericItemChangesStore());
    }

    public Task<IEnumerable<LanvaLix.Editor.GenericItem>> GetAll(CancellationToken cancellation = default)
    {
      // The offlineUpdate callback uses the method's own cancellation token, not the one the flow
      // hands to the read lambdas.
      return _flow.ProcessQuery(
        offlineTsk: async cancel => await _localProvider.GetAll(cancel).ConfigureAwait(false),
        onlineTsk: async cancel => await _webProvider.GetAll(cancel).ConfigureAwait(false),
        offlineUpdate: genericItems => _genericItemsStore.OfflineUpdate(genericItems, cancellation),
        mergeOfflineChanges: async context => await ApplyGenericItemChanges(context.Result),
        publishChanges: null,
        cancellation: cancellation);
    }

    public Task<IEnumerable<LanvaLix.Editor.GenericItem>> GetAllByType(
      LanvaLix.Editor.GenericItemType type,
      CancellationToken cancellation = default)
    {
      return _flow.ProcessQuery(
        offlineTsk: async cancel => await _localProvider.GetAllByType(type, cancel).ConfigureAwait(false),
        onlineTsk: async cancel => await _webProvider.GetAllByType(type, cancel).ConfigureAwait(false),
        offlineUpdate: genericItem => _genericItemsStore.OfflineUpdate(genericItem, cancellation),
        mergeOfflineChanges: async context => await ApplyGenericItemChanges(context.Result, type),
        publishChanges: null,
        cancellation: cancellation);
    }

    public Task<LanvaLix.Editor.GenericItem> GetById(string id, CancellationToken cancellation = default)
    {
      // Unlike the list queries, no mergeOfflineChanges callback is supplied, and the store is
      // refreshed with the single item from OnlineResult.Result.
      return _flow.ProcessQuery(
        offlineTsk: async cancel => await _localProvider.GetById(id, cancel).ConfigureAwait(false),
        onlineTsk: async cancel => await _webProvider.GetById(id, cancel).ConfigureAwait(false),
        offlineUpdate: genericItem => _genericItemsStore.Refresh(genericItem.OnlineResult.Result, cancellation),
        publishChanges: null,
        cancellation: cancellation);
    }

    private async Task<List<LanvaLix.Editor.GenericItem>> ApplyGenericItemChanges(IEnumerable<LanvaLix.Editor.GenericItem> genericItems
      , LanvaLix.Editor.GenericItemType? type = null
      )
    {
      // ToDictionary throws if two items share an Id or an Id is null, so the input must have
      // unique, non-null Ids.
      IDictionary<string, LanvaLix.Editor.GenericItem> genericItemsDictionary = genericItems.ToDictionary(e => e.Id, e => e);

      var changedGenericItemsQuery = await _offline.TryQuery(
        async () => await _changesFilter.GetAll(cs => {

          // With no type, every change group passes. With a type, only the first change of each
          // group is checked. An empty group is rejected, since type == null is false at that
          // point. A change whose Entity is null never matches. For example, with type T a group
          // is kept only if its first change has Entity.Type equal to T.
          if(type == null)
            return true;

          var change = cs.FirstOrDefault();

          if(change == null)
            return type == null;

          return change.Entity?.Type == type;
          }
        ))
        ;
      // A null query result skips both branches and the items are returned unmerged, as they are
      // after the warning for a failed query.
      if(changedGenericItemsQuery?.Success == false)
      {
        Logger.Warning(changedGenericItemsQuery.Error, "Failed to apply changes to GenericItems");
      }

      if(changedGenericItemsQuery?.Success == true && changedGenericItemsQuery.Result != null)
      {
        genericItemsDictionary = MergingStrategies.ApplyChanges(genericItemsDictionary, changedGenericItemsQuery.Result);
      }

      return genericItemsDictionary.Values.ToList();
    }
  }
}
