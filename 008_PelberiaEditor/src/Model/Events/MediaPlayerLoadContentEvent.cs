/*
 * Pub-sub event for loading content into the media player.
 */
using Pelberia.Editor.Infrastructure.Events;

namespace Pelberia.Editor.Model.Events;

public class MediaPlayerLoadContentEvent : PubSubEvent<MediaPlayerLoadContentEventArgs>
{
}
