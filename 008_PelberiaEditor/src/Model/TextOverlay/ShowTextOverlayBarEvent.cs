/*
 * Parameterless event class for showing the text overlay bar, with a plain EventArgs payload.
 */
using Pelberia.Editor.Infrastructure.Events;
using System;

namespace Pelberia.Editor.Model.TextOverlay;

public class ShowTextOverlayBarEvent : PubSubEvent<EventArgs>
{
}
