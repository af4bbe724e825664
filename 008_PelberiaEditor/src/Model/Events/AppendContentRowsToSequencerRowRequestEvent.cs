/*
 * Pub-sub event carrying a request to append content rows to a sequencer row.
 */
using Pelberia.Editor.Infrastructure.Events;

namespace Pelberia.Editor.Model.Events;

public class AppendContentRowsToSequencerRowRequestEvent : PubSubEvent<AppendContentRowsToSequencerRowRequestEventArgs>
{
}
