/*
 * Delegate types for the concatenation events; each receives the sender and the matching model
 * event.
 */
using Pelberia.Vid.Sdk.Model.Cut;

namespace Pelberia.Vid.Sdk.Service.Concat
{
    public delegate void EventTracedHandler(object sender, EventTraced e);
    public delegate void EventProgressedHandler(object sender, EventProgressed e);
    public delegate void EventCompletedHandler(object sender, EventCompleted e);
    public delegate void EventErroredHandler(object sender, EventErrored e);
    public delegate void EventFileCreatedHandler(object sender, EventFileCreated e);
}
