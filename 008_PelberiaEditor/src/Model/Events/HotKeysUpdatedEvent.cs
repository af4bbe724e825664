/*
 * Pub-sub event with a plain EventArgs payload announcing updated hot keys.
 */
using Pelberia.Editor.Infrastructure.Events;
using System;

namespace Pelberia.Editor.Model.Events;
public class HotKeysUpdatedEvent : PubSubEvent<EventArgs>
{
}
