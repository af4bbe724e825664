/*
 * Holds a flag reason and free-text notes attached to an event.
 */
using System;
using ReactiveUI;

namespace Pelberia.Baseball.Model.Games
{
    internal sealed class EventAnnotation : ReactiveObject, IEventAnnotation
    {
        public FlagReason FlagReason { get; set; }
        public String Notes { get; set; }
    }
}
