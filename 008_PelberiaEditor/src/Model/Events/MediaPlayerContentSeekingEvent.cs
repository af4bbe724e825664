/*
 * Pub-sub event announcing that the media player is seeking within content.
 */
using Pelberia.Editor.Infrastructure.Events;

namespace Pelberia.Editor.Model.Events;

public class MediaPlayerContentSeekingEvent : PubSubEvent<MediaPlayerContentSeekingEventArgs>
{
}
