/*
 * Pub-sub event requesting a slide duration update, reusing the slide duration changed payload.
 */
using Pelberia.Editor.Infrastructure.Events;

namespace Pelberia.Editor.Model.Events;
public class UpdateSlideDurationEvent : PubSubEvent<SlideDurationChangedEventArgs>
{
}
