/*
 * Pub-sub event for loading extra content, sharing the load-content payload type.
 */
using Pelberia.Editor.Infrastructure.Events;

namespace Pelberia.Editor.Model.Events;

public class MediaPlayerLoadExtraContentEvent : PubSubEvent<MediaPlayerLoadContentEventArgs>
{
}
