/*
 * Pub-sub event with a plain EventArgs payload for refreshing full game edits.
 */
using Pelberia.Editor.Infrastructure.Events;

namespace Pelberia.Editor.Model.Events;
public class RefreshFullGameEditsEvent : PubSubEvent<EventArgs>
{
}
