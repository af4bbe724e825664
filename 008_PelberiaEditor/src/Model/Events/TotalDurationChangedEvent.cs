/*
 * Pub-sub event announcing a change in total duration.
 */
using Pelberia.Editor.Infrastructure.Events;

namespace Pelberia.Editor.Model.Events;

public class TotalDurationChangedEvent : PubSubEvent<TotalDurationChangedEventArgs>
{
}
