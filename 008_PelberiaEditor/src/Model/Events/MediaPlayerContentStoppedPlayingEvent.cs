/*
 * Pub-sub event announcing that the media player stopped playing content.
 */
using Pelberia.Editor.Infrastructure.Events;

namespace Pelberia.Editor.Model.Events;

public class MediaPlayerContentStoppedPlayingEvent : PubSubEvent<MediaPlayerContentEventArgs>
{
}
