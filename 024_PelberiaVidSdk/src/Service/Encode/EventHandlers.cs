/*
 * Delegate types for encoder events. Each takes the sender and its model event, and the Vmp4 info
 * event is brought in from its own namespace through an alias.
 */
using Pelberia.Vid.Sdk.Model.Encode;
using EventVmp4Info = Pelberia.Vid.Sdk.Model.Vmp4.EventVmp4Info;

namespace Pelberia.Vid.Sdk.Service.Encode
{
    public delegate void EventStartedHandler(object sender, EventStarted e);
    public delegate void EventTracedHandler(object sender, EventTraced e);
    public delegate void EventProgressedHandler(object sender, EventProgressed e);
    public delegate void EventCompletedHandler(object sender, EventCompleted e);
    /// <summary>
    /// Carries an EventCompleted, like EventCompletedHandler, but under a separate delegate type.
    /// </summary>
    public delegate void EventGotResultHandler(object sender, EventCompleted e);
    public delegate void EventErroredHandler(object sender, EventErrored e);
    public delegate void EventFileCreatedHandler(object sender, EventFileCreated e);
    public delegate void EventFileModifiedHandler(object sender, EventFileModified e);
    public delegate void EventPreviewCreatedHandler(object sender, EventPreviewCreated e);
    public delegate void EventVmp4InfoEmittedHandler(object sender, EventVmp4Info e);
}
