/*
 * Pub-sub event requesting that the playing item be copied into a custom edit.
 */
using Pelberia.Editor.Infrastructure.Events;

namespace Pelberia.Editor.Model.Events;

public class CopyPlayingItemToCustomEditRequestEvent : PubSubEvent<CopyPlayingItemToCustomEditRequestEventArgs>
{
}
