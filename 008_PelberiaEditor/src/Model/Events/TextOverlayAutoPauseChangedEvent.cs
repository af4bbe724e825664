/*
 * Pub-sub event announcing a change of text overlay auto-pause.
 */
using Pelberia.Editor.Infrastructure.Events;

namespace Pelberia.Editor.Model.Events;

public class TextOverlayAutoPauseChangedEvent : PubSubEvent<TextOverlayAutoPauseChangedEventArgs>
{
}
