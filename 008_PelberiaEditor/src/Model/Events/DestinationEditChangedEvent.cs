/*
 * Pub-sub event announcing a destination edit change by edit id.
 */
using Pelberia.Editor.Infrastructure.Events;

namespace Pelberia.Editor.Model.Events;
public class DestinationEditChangedEvent : PubSubEvent<EditIdEventArgs>
{
}
