/*
 * A separate event type that uses the same BulkTextOverlaysEventArgs payload as
 * BulkTextOverlaysChangedEvent.
 */
using Pelberia.Editor.Infrastructure.Events;

namespace Pelberia.Editor.Model.TextOverlay
{
    public class LoadBulkTextOverlaysEvent : PubSubEvent<BulkTextOverlaysEventArgs>
    {
    }
}
