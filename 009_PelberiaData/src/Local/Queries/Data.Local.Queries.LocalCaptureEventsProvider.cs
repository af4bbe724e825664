/*
 * Loads the local capture event stored under an edit id and wraps it in a LocalCaptureEventState.
 */
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Data.OfflineSupport;
using Pelberia.Data.Queries;
using LanvaLix.Editor;

namespace Pelberia.Data.Local.Queries;

public class LocalLocalCaptureEventsProvider : IDataLocalCaptureEventsProvider
{
    private readonly IPermanentStore<LocalCaptureEvent> _localCaptureEventsStore;

    public LocalLocalCaptureEventsProvider(IPermanentStoreFactory permanentStoreFactory)
    {
        _localCaptureEventsStore = permanentStoreFactory.CreateLocalCaptureEventStore();
    }

    public async Task<LocalCaptureEventState> Get(string editId, CancellationToken cancellation = default)
    {
        cancellation.ThrowIfCancellationRequested();
        // The store is keyed by edit id. Whatever GetAsync returns, found or not, is handed
        // unchanged to the state constructor.
        var entity = await _localCaptureEventsStore.GetAsync(editId, cancellation).ConfigureAwait(false);
        return new LocalCaptureEventState(entity);
    }
}
