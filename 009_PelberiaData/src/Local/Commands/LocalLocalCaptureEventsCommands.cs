/*
 * Writes local capture events to a local permanent store. Create and Update both call Refresh, so
 * the store sees no difference between them. The batch Create passes the enumerable to the store
 * unchanged, without copying it to an array first.
 */
using Pelberia.Data.Commands;
using Pelberia.Data.OfflineSupport;
using LanvaLix.Editor;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Pelberia.Data.Local.Commands;

public class LocalLocalCaptureEventsCommands : IDataLocalCaptureEventsCommands
{
    private readonly IPermanentStore<LocalCaptureEvent> _localCaptureEventsStore;

    public LocalLocalCaptureEventsCommands(IPermanentStoreFactory permanentStoreFactory)
    {
        _localCaptureEventsStore = permanentStoreFactory.CreateLocalCaptureEventStore();
    }

    public Task Create(LocalCaptureEvent localCaptureEvent)
    {
        return _localCaptureEventsStore.Refresh(localCaptureEvent);
    }

    public Task Create(IEnumerable<LocalCaptureEvent> localCaptureEvents)
    {
        return _localCaptureEventsStore.Refresh(localCaptureEvents);
    }

    public Task Update(LocalCaptureEvent localCaptureEvent)
    {
        return _localCaptureEventsStore.Refresh(localCaptureEvent);
    }
}
