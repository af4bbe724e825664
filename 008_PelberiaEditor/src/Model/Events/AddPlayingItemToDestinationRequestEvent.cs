/*
 * Pub-sub event asking that the playing item be added to a destination.
 */
using Pelberia.Editor.Infrastructure.Events;

namespace Pelberia.Editor.Model.Events;
public class AddPlayingItemToDestinationRequestEvent : PubSubEvent<AddPlayingItemToDestinationRequestEventArgs>
{
}
