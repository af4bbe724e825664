/*
 * Pub-sub event announcing a change of content edit mode.
 */
using Pelberia.Editor.Infrastructure.Events;

namespace Pelberia.Editor.Model.Events;

public class ContentEditModeChangedEvent : PubSubEvent<ContentEditModeChangedEventArgs>
{
}
