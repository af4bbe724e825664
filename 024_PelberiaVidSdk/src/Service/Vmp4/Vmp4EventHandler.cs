/*
 * Defines the delegate signatures for Vmp4 events, each receiving the raising object as sender and
 * a matching event model from the Vmp4 model namespace.
 */
using Pelberia.Vid.Sdk.Model.Vmp4;

namespace Pelberia.Vid.Sdk.Service.Vmp4
{
    public delegate void EventCompletedHandler(object sender, EventCompleted e);

    public delegate void EventTracedHandler(object sender, EventTraced e);

    public delegate void EventErroredHandler(object sender, EventErrored e);

    public delegate void EventFileCreatedHandler(object sender, EventFileCreated e);

    public delegate void EventVmp4InfoEmittedHandler(object sender, EventVmp4Info e);
}
