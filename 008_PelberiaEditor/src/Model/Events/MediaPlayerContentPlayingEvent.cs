/*
 * Pub-sub event announcing that the media player is playing content.
 */
using Pelberia.Editor.Infrastructure.Events;

namespace Pelberia.Editor.Model.Events;

public class MediaPlayerContentPlayingEvent : PubSubEvent<MediaPlayerContentEventArgs>
{
}
