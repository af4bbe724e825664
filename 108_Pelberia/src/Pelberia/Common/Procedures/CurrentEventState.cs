/*
 * Serializable snapshot of event progress keyed by string: enabled event states, each event's step
 * index and error flags. Copy builds an independent snapshot, copying each state against its
 * looked-up configuration.
 */
using System;
using System.Collections.Generic;

namespace Pelberia.Common.Procedures
{
[Serializable]
public class CurrentEventState
{
    public Dictionary<string, EventState> EnabledEventStates = new Dictionary<string, EventState>();
    public Dictionary<string, int> EventStepIndices = new Dictionary<string, int>();
    public Dictionary<string, bool> EventPerformedError = new Dictionary<string, bool>();
    
    public CurrentEventState Copy(Func<string, EventConfiguration> getEventConfiguration)
    {
        var copy = new CurrentEventState
        {
            EnabledEventStates = new Dictionary<string, EventState>(),
            EventStepIndices = new Dictionary<string, int>(EventStepIndices),
            EventPerformedError = new Dictionary<string, bool>(EventPerformedError)
        };
        // Copied states are re-keyed by their own EventConfigurationId rather than by the source
        // dictionary's key.
        foreach (var state in EnabledEventStates.Values)
        {
            var eC = getEventConfiguration(state.EventConfigurationId);
            copy.EnabledEventStates.Add(state.EventConfigurationId, state.Copy(eC));
        }

        return copy;
    }
}
}
