/*
 * An event type whose payload wraps a CustomerEditState in BulkTextOverlaysEventArgs.
 */
using Pelberia.Editor.Infrastructure.Events;

namespace Pelberia.Editor.Model.TextOverlay
{
    public class BulkTextOverlaysChangedEvent : PubSubEvent<BulkTextOverlaysEventArgs>
    {
    }
}
