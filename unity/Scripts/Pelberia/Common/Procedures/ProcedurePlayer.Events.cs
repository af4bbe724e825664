/*
 * Turns events on and off for the player and moves their steps on. Every method works on the one
 * object in State.CurrentEventState, whose EnabledEventStates and EventStepIndices are keyed by
 * event id; after a change, that same object is set again. Enabling registers the event before its
 * enter actions run and its first step starts. Disabling removes it first, then stops its
 * operations and runs its exit actions. Step moves are decided only on the master and, with
 * network sync, sent to every player.
 */
using System.Linq;
using System.Threading.Tasks;
using Photon.Pun;
using Synergy.SynergyAppState;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    public partial class ProcedurePlayer
    {
        /// <summary>
        /// Turns an event on: its enable actions run and it waits at its first step for the
        /// operations there. An event already on stays as it is.
        /// </summary>
        public async Task EnableEventConfiguration(string eventConfigurationId)
        {
            var eventConfiguration = GetEventConfigurationById(eventConfigurationId);
            var eventStates = State.CurrentEventState.Value;
            // Nothing happens when the id matches no event, no event state exists yet, or the
            // event is already enabled, so enabling twice does not rerun its actions.
            if (eventConfiguration == null || eventStates == null || eventStates.EnabledEventStates.ContainsKey(eventConfiguration.UID))
            {
                return;
            }
            Debug.Log($"[Events][{eventConfiguration.UID}] Enabled");
            var eventState = new EventState { EventConfigurationId = eventConfiguration.UID, EventConfiguration = eventConfiguration };
            // The event is registered at step 0 before any of its actions run.
            eventStates.EnabledEventStates[eventConfiguration.UID] = eventState;
            eventStates.EventStepIndices[eventConfiguration.UID] = 0;
            State.CurrentEventState.Set(eventStates, true);
            // Enter actions finish before the event goes to its first step.
            await eventState.ExecuteActions(this, eventConfiguration.OnEnterActions);
            await eventState.GotoStep(this, 0, CurrentPlatform, CurrentTransitionType);
        }

        /// <summary>Turns an event off: its running operations end and its disable actions run.</summary>
        public async Task DisableEventConfiguration(string eventConfigurationId)
        {
            var eventStates = State.CurrentEventState.Value;
            // An id that is not enabled is ignored.
            if (eventStates == null || !eventStates.EnabledEventStates.TryGetValue(eventConfigurationId, out var eventState))
            {
                return;
            }
            Debug.Log($"[Events][{eventConfigurationId}] Disabled");
            // Removed from the state before its operations are stopped and its exit actions run.
            eventStates.EnabledEventStates.Remove(eventConfigurationId);
            eventStates.EventStepIndices.Remove(eventConfigurationId);
            State.CurrentEventState.Set(eventStates, true);
            eventState.ForceStop();
            await eventState.DisableActiveOperations(this, CurrentPlatform, CurrentTransitionType);
            await eventState.ExecuteActions(this, eventState.EventConfiguration?.OnExitActions);
        }

        /// <summary>An operation of an event's current step is done: the master moves every player's
        /// event to its next step.</summary>
        public void OnPlayerCompletedEventOperation(string eventConfigurationId)
        {
            var eventStates = State.CurrentEventState.Value;
            // A null id is looked up as an empty string, since a Dictionary lookup with a null key
            // throws.
            if (eventStates == null || !eventStates.EnabledEventStates.TryGetValue(eventConfigurationId ?? "", out var eventState))
            {
                return;
            }
            // On any player but the master this does nothing.
            if (!PhotonNetwork.IsMasterClient)
            {
                return;
            }
            // The next step counts from the event's current step: at step 2, it is 3.
            var nextStep = eventState.StepIndex + 1;
            // With network sync the step goes to every player; without it, the step is applied
            // only here.
            if (_networkSync != null)
            {
                _networkSync.RequestAllPlayersGotoEventStep(eventConfigurationId, nextStep, CurrentPlatform);
            }
            else
            {
                GotoEventStep(eventConfigurationId, nextStep, CurrentPlatform);
            }
        }

        public void GotoEventStep(string eventConfigurationId, int stepIndex, PlatformState.Type platform)
        {
            var eventStates = State.CurrentEventState.Value;
            if (eventStates == null || !eventStates.EnabledEventStates.TryGetValue(eventConfigurationId ?? "", out var eventState))
            {
                return;
            }
            // Not awaited; the step is entered with no transition type.
            _ = eventState.GotoStep(this, stepIndex, platform, ProcedureTransitionType.None, true);
        }

        /// <summary>A tracked event's operation was performed (the user did what the event watches for).</summary>
        public void OnErrorTriggered(EventConfiguration eventConfiguration)
        {
            var eventStates = State.CurrentEventState.Value;
            if (eventStates != null && eventConfiguration?.UID != null)
            {
                // The flag is set only when an event state exists and the event has a UID.
                eventStates.EventPerformedError[eventConfiguration.UID] = true;
                State.CurrentEventState.Set(eventStates, true);
            }
            // The analytics event is created whether or not the flag could be set, and it carries
            // the event's ID rather than its UID.
            new BelvoTo.InternalBackend.Analytics.CustomAnalyticsEvent("ProcedureEventTriggered", new System.Collections.Generic.Dictionary<string, object>
            {
                { "Procedure", State.Procedure.Value?.Title },
                { "Event", eventConfiguration?.ID },
            });
        }
    }
}
