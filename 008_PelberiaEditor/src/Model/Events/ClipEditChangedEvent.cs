/*
 * Pub-sub event signalling a clip edit change with a plain EventArgs payload.
 */
using Pelberia.Editor.Infrastructure.Events;
using System;

namespace Pelberia.Editor.Model.Events;
public class ClipEditChangedEvent : PubSubEvent<EventArgs>
{
}
