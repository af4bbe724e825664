/*
 * Pub-sub event carrying a mouse wheel delta as its payload.
 */
using Pelberia.Editor.Infrastructure.Events;

namespace Pelberia.Editor.Model.Events;

public class InvokeMouseWheelEvent : PubSubEvent<PossitionOffsetEventArgs>
{
}
