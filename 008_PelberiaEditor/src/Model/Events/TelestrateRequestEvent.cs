/*
 * An event type derived from PubSubEvent with plain EventArgs, so it carries no payload data.
 */
using System;
using Pelberia.Editor.Infrastructure.Events;

namespace Pelberia.Editor.Model.Events
{
    public class TelestrateRequestEvent : PubSubEvent<EventArgs>
    {
    }
}
