/*
 * Reads one local capture event state through IFlow, refreshing a permanent store with the online
 * state's Data and then layering any pending offline changes for that id on top. Changes are
 * fetched via IOffline.TryQuery from a changes filter over the local capture event changes store.
 * A failed fetch is logged and the unmerged state is returned.
 */
using System.Linq;

using Pelberia.Asset.ExternalAssetService.Models;
using Pelberia.Client.Data.Composition.OfflineSupport.Helpers;
using Pelberia.Data.Local;
using Pelberia.Data.Local.Storage;
using Pelberia.Data.OfflineSupport;
using Pelberia.Data.Queries;

namespace Pelberia.Data.Composition.OfflineSupport
{
  internal class LocalCaptureEventsProvider : IDataLocalCaptureEventsProvider
  {
    private readonly IDataLocalCaptureEventsProvider _localLocalCaptureEvents;
    private readonly IDataLocalCaptureEventsProvider _webLocalCaptureEvents;
    private readonly IPermanentStore<LanvaLix.Editor.LocalCaptureEvent> _editsStore;
    private readonly IChangesFilter<LanvaLix.Editor.LocalCaptureEvent> _changesFilter;
    private readonly IFlow _flow;
    private readonly IOffline _offline;

    public LocalCaptureEventsProvider(
      IDataLocalCaptureEventsProvider localEdits,
      IDataLocalCaptureEventsProvider webEdits,
      IPermanentStoreFactory permanentStoreFactory,
      IChangesStoreFactory changesStoreFactory,
      IFlow flow,
      IOffline offline)
    {
      _localLocalCaptureEvents = localEdits;
      _webLocalCaptureEvents = webEdits;
      _editsStore = permanentStoreFactory.CreateLocalCaptureEventStore();

      var editChangesStore = changesStoreFactory.CreateLocalCaptureEventChangesStore();
      _changesFilter = ChangesFilterFactory.CreateLocalCaptureEventChangesFilter(editChangesStore);

      // Only flow and offline are null-checked; the two providers and both factories are used as
      // given.
      _flow = flow ?? throw new System.ArgumentNullException(nameof(flow));
      _offline = offline ?? throw new System.ArgumentNullException(nameof(offline));
    }

    public Task<LocalCaptureEventState> Get(string localCaptureEventId, CancellationToken cancellation = default)
    {
      return _flow.ProcessQuery(
          offlineTsk: async cancel => await _localLocalCaptureEvents.Get(localCaptureEventId, cancel).ConfigureAwait(false),
          onlineTsk: async cancel => await _webLocalCaptureEvents.Get(localCaptureEventId, cancel).ConfigureAwait(false),
          offlineUpdate: localCaptureEvent => _editsStore.Refresh(localCaptureEvent.OnlineResult.Result.Data, cancellation),
          mergeOfflineChanges: async context => {
            var result = context.Result;

            var localCaptureEventChangeQuery = await _offline.TryQuery(
              async () => {
                return await _changesFilter.Get(localCaptureEventId);
              });

            if (!localCaptureEventChangeQuery.Success)
            {
              Logger.Warning(localCaptureEventChangeQuery.Error, "Failed to apply Local Capture Event changes");
            }

            // A merge happens only when the fetch succeeded and yielded at least one change; an
            // empty change list keeps the original state object.
            if(localCaptureEventChangeQuery.Success && 
              localCaptureEventChangeQuery.Result != null &&
              localCaptureEventChangeQuery.Result.Any())
            {
              // The merged event is wrapped in a new LocalCaptureEventState, which replaces the
              // flow's result for the return.
              var mergedCaptureEvent = MergingStrategies.ApplyChanges(result.Data, localCaptureEventChangeQuery.Result);
              result = new LocalCaptureEventState(mergedCaptureEvent);
            }

            return result;
            
          },
        publishChanges: null,
        cancellation: cancellation);
    }
  }
}
