/*
 * Pub-sub event carrying rows of media content to append to a sequencer row.
 */
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model.Content.Interfaces;

namespace Pelberia.Editor.Model.Events;
public class AppendContentRowsToSequencerRowEvent : PubSubEvent<AppendContentRowsToSequencerRowEventArgs>
{
}
