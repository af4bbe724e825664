/*
 * Rebuilds, for the editor, the scene at one point of a procedure's main or event timeline without
 * playing it. GoToDetailedEditorState takes the player's lock and stops playing, which rolls the
 * scene back. With IsAutoPlaying set to Simulate, it then walks either the main timeline's steps
 * or the flattened event list. Both walks end in SimulateOperations and SimulateActions, which
 * apply everything before the addressed point fully and the addressed item only up to its phase.
 * The state gathered on the way is applied from StateCache, and the address is published to the
 * player's detail fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Synergy.StateManager;
using Synergy.SynergyAppState;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    public partial class ProcedurePlayer
    {
        /// <summary>
        /// Shows the procedure, while it is edited, as it stands at a point of its timeline: the
        /// scene is rolled back to the start and everything before the point is applied at once
        /// (without animations or waiting), up to the given operation, action and phase.
        /// </summary>
        public async Task GoToDetailedEditorState(DetailedStateTarget address)
        {
            // Without a source back, the call returns at once: nothing is rolled back and the mode
            // is left as it is.
            var finishQuicklySource = await GetLock(true);
            if (finishQuicklySource == null)
            {
                return;
            }
            try
            {
                CurrentTransitionType = ProcedureTransitionType.DetailedEdit;
                // Cleans up the running step's handlers, destroys helpers and rolls every step's
                // changes back, so the simulation starts from the procedure's start.
                await StopPlaying(CurrentPlatform, ProcedureTransitionType.DetailedEdit);
                // Simulate stays on for the whole rebuild and is reset to Off in finally, also
                // when the simulation throws.
                IsAutoPlaying = AutoPlayMode.Simulate;
                address ??= new DetailedStateTarget();
                if (address.Timeline == TimelineType.Event)
                {
                    SimulateEvents(address);
                }
                else
                {
                    SimulateMainTimeline(address);
                }
                // The states gathered in StateCache during the walk, such as the guidance set by
                // SimulateMainTimeline, are applied here in one pass.
                await StateCache.ApplyAllStates(this);
                SetDetailState(address);
                TransformsChanged = true;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                IsAutoPlaying = AutoPlayMode.Off;
                await FreeLock(finishQuicklySource);
            }
            // Also reached after a logged exception, so the editor is in preview mode even if the
            // rebuild stopped partway; not reached when no lock source came back.
            State.Mode.Set(ProcedurePlayerMode.DetailedPreview);
        }

        /// <summary>Shows the current point again, after the procedure (or how it is simulated) changed.</summary>
        public void RefreshDetailedEditorState()
        {
            // The task is not awaited; GoToDetailedEditorState logs its own exceptions.
            _ = GoToDetailedEditorState(State.DetailedIndexTarget);
        }

        /// <summary>
        /// Walks the main timeline's steps in playing order, stopping at the first step past the
        /// address. For address group 1, step 2: all of group 0 and steps 0 and 1 of group 1 are
        /// applied fully, step 2 up to its phases, and the walk breaks at the next step. A negative
        /// group index breaks at the very first step, so nothing is applied.
        /// </summary>
        private void SimulateMainTimeline(DetailedStateTarget address)
        {
            foreach (var target in AllSteps())
            {
                var step = GetStep(target);
                if (target.StepGroup > address.StepGroupIndex || (target.StepGroup == address.StepGroupIndex && target.Step > address.StepIndex))
                {
                    break;
                }
                var isAddressedStep = target.StepGroup == address.StepGroupIndex && target.Step == address.StepIndex;
                if (!isAddressedStep)
                {
                    // int.MaxValue with Done applies every operation and all of its actions, so
                    // the action index -1 is never used.
                    SimulateOperations(step.Operations, int.MaxValue, OperationPhase.Done, -1, 1f);
                    continue;
                }
                // Only the addressed step publishes its indices; earlier steps are applied without
                // becoming current.
                SetStepIndices(target);
                // Guidance is shown once its phase is reached, and also whenever an operation is
                // addressed, whatever the step phase.
                if (address.StepPhase >= StepPhase.GuidanceShown || address.OperationIndex >= 0)
                {
                    StateCache.SetGuidance(this, ProcedureIDSet.RemovePrefix(step.UID), History.GetStepRecord(step));
                }
                SimulateOperations(step.Operations, address.OperationIndex, address.OperationPhase, address.ActionIndex, address.ActionPhase);
            }
        }

        /// <summary>
        /// The operations before the given index are applied fully; the one at it up to its phase
        /// (its enter actions up to the action index, its main body once it is finishing, its exit
        /// actions up to the action index).
        /// </summary>
        private void SimulateOperations(List<Operation> operations, int operationIndex, OperationPhase phase, int actionIndex, float actionPhase)
        {
            // Runs from 0 through operationIndex: -1 applies none, int.MaxValue applies all. A
            // null list counts as empty, and null operations are passed over.
            for (var index = 0; index < (operations?.Count ?? 0) && index <= operationIndex; index++)
            {
                var operation = operations[index];
                if (operation == null)
                {
                    continue;
                }
                // Only the operation at operationIndex is cut at the given phase; every earlier
                // one is treated as Done.
                var partial = index == operationIndex;
                var operationPhase = partial ? phase : OperationPhase.Done;
                if (operationPhase >= OperationPhase.OnEnterActions)
                {
                    // Phases compare by their order, so each stage applies once the phase reaches
                    // it, and the action index limits only the stage the phase names. For phase
                    // OnExitActions with action 1 at 0.5: all enter actions, the main body, exit
                    // action 0 at 1 and exit action 1 at 0.5.
                    SimulateActions(operation.OnEnterActions, operationPhase == OperationPhase.OnEnterActions ? actionIndex : int.MaxValue, actionPhase);
                }
                if (operationPhase >= OperationPhase.MainOperationFinishing)
                {
                    // A new handler of the operation's handler type is created, with the operation
                    // as its constructor argument, only to run the main body silently.
                    var handler = (BaseOperationHandler)Activator.CreateInstance(operation.GetHandler(), operation);
                    handler.SilentExecuteMainBody(this);
                }
                if (operationPhase >= OperationPhase.OnExitActions)
                {
                    SimulateActions(operation.OnExitActions, operationPhase == OperationPhase.OnExitActions ? actionIndex : int.MaxValue, actionPhase);
                }
            }
        }

        /// <summary>The actions up to the index are applied, the one at the index as far as its progress.</summary>
        private void SimulateActions(List<ConfigurationAction> actions, int actionIndex, float actionPhase)
        {
            // Applies actions 0 through actionIndex. With int.MaxValue no index matches, so each
            // action runs at full progress 1.
            for (var index = 0; index < (actions?.Count ?? 0) && index <= actionIndex; index++)
            {
                // A null action gives no error; an error is logged as a warning, and the remaining
                // actions still run.
                var error = actions[index]?.SilentExecute(this, index == actionIndex ? actionPhase : 1f);
                if (error != null)
                {
                    Debug.LogWarning($"[ProcedurePlayer] {actions[index].GetType().Name}: {error}");
                }
            }
        }

        /// <summary>
        /// On the events' timeline the address's index counts the flattened groups and events. The
        /// events simulated before the addressed one follow its group's simulate setting: none, the
        /// earlier ones of its group, or all earlier ones.
        /// </summary>
        private void SimulateEvents(DetailedStateTarget address)
        {
            // An index outside the flattened list applies no event at all.
            var flattened = GetFlattenedEventGroupsAndEvents(State.Procedure.Value?.EventGroups);
            if (address.StepGroupIndex < 0 || address.StepGroupIndex >= flattened.Count)
            {
                return;
            }
            var addressed = flattened[address.StepGroupIndex];
            // An entry without an event group uses SelectedEvent, which simulates none of the
            // earlier events.
            var setting = addressed.EventGroup?.EditorSimulateSetting ?? EventGroup.EditorSimulateSettings.SelectedEvent;
            for (var index = 0; index < address.StepGroupIndex; index++)
            {
                var earlier = flattened[index];
                // Entries without an event configuration have nothing to simulate.
                if (earlier.EventConfiguration == null)
                {
                    continue;
                }
                // AllPreviousEvents takes every earlier event, while SelectedEventGroup takes only
                // those in the addressed entry's group; each is applied through all its phases and
                // steps.
                var simulate = setting == EventGroup.EditorSimulateSettings.AllPreviousEvents ||
                               (setting == EventGroup.EditorSimulateSettings.SelectedEventGroup && earlier.EventGroup == addressed.EventGroup);
                if (simulate)
                {
                    SimulateEvent(earlier.EventConfiguration, EventPhase.Done, int.MaxValue, address);
                }
            }
            // The addressed entry is simulated only when it is an event; it is cut at its event
            // phase and at the address's step index.
            if (addressed.EventConfiguration != null)
            {
                SimulateEvent(addressed.EventConfiguration, address.EventPhase, address.StepIndex, address);
            }
        }

        /// <summary>
        /// Applies one event's enter actions, steps and exit actions as far as the phase reaches.
        /// For an earlier event (Done, int.MaxValue), all of it is applied. For the addressed
        /// event, the action index limits only the stage its phase names.
        /// </summary>
        private void SimulateEvent(EventConfiguration eventConfiguration, EventPhase phase, int stepIndex, DetailedStateTarget address)
        {
            var partial = phase != EventPhase.Done;
            if (phase >= EventPhase.OnEnterActions)
            {
                SimulateActions(eventConfiguration.OnEnterActions, partial && phase == EventPhase.OnEnterActions ? address.ActionIndex : int.MaxValue, address.ActionPhase);
            }
            if (phase >= EventPhase.Step)
            {
                // Steps past stepIndex are skipped, also when the phase is beyond Step.
                for (var index = 0; index < eventConfiguration.Steps.Count && index <= stepIndex; index++)
                {
                    var eventStep = eventConfiguration.Steps[index];
                    // Only the step at stepIndex is cut, and only while the event phase is Step;
                    // that step then follows the address's step phase.
                    var stepPartial = partial && phase == EventPhase.Step && index == stepIndex;
                    // A cut step runs its operations only from EventOperations on, limited to the
                    // address's operation index and phase.
                    if (!stepPartial || address.StepPhase >= StepPhase.EventOperations)
                    {
                        SimulateOperations(eventStep.Operations, stepPartial ? address.OperationIndex : int.MaxValue,
                            stepPartial ? address.OperationPhase : OperationPhase.Done, address.ActionIndex, address.ActionPhase);
                    }
                    // A cut step's after actions run only from EventAfterActions on, limited to
                    // the action index when that is the step phase.
                    if (!stepPartial || address.StepPhase >= StepPhase.EventAfterActions)
                    {
                        SimulateActions(eventStep.AfterActions, stepPartial && address.StepPhase == StepPhase.EventAfterActions ? address.ActionIndex : int.MaxValue, address.ActionPhase);
                    }
                }
            }
            if (phase >= EventPhase.OnExitActions)
            {
                SimulateActions(eventConfiguration.OnExitActions, partial && phase == EventPhase.OnExitActions ? address.ActionIndex : int.MaxValue, address.ActionPhase);
            }
        }

        /// <summary>
        /// Publishes the address to the detail fields of the player state, with all the sets made
        /// inside one CallbackAsOne call.
        /// </summary>
        private void SetDetailState(DetailedStateTarget address)
        {
            SynergyStateManager.CallbackAsOne(() =>
            {
                State.DetailTimeline.Set(address.Timeline);
                State.DetailStepPhase.Set(address.StepPhase);
                State.DetailEventPhase.Set(address.EventPhase);
                State.DetailOperationIndex.Set(address.OperationIndex);
                State.DetailOperationPhase.Set(address.OperationPhase);
                State.DetailActionIndex.Set(address.ActionIndex);
                State.DetailActionPhase.Set(address.ActionPhase);
                // The main step indices are set only for the main timeline with a group index of 0
                // or more; a step index below 0 is stored as 0.
                if (address.Timeline != TimelineType.Event && address.StepGroupIndex >= 0)
                {
                    State.StepGroupIndex.Set(address.StepGroupIndex);
                    State.StepIndex.Set(Math.Max(0, address.StepIndex));
                }
                // On the event timeline no step is looked up, so the detail operation, actions and
                // action are all set to null.
                var step = address.Timeline == TimelineType.Event ? null : GetStep(new StateTarget(address.StepGroupIndex, address.StepIndex));
                var operation = step != null && address.OperationIndex >= 0 && address.OperationIndex < step.Operations.Count ? step.Operations[address.OperationIndex] : null;
                State.DetailOperation.Set(operation);
                // Phases up to OnEnterActions show the enter actions; any later phase,
                // MainOperationFinishing included, shows the exit actions.
                State.DetailActions.Set(operation == null ? null :
                    address.OperationPhase <= OperationPhase.OnEnterActions ? operation.OnEnterActions : operation.OnExitActions);
                // Read back from the state just set; an action index outside that list leaves no
                // detail action.
                var actions = State.DetailActions.Value;
                State.DetailAction.Set(actions != null && address.ActionIndex >= 0 && address.ActionIndex < actions.Count ? actions[address.ActionIndex] : null);
            });
        }
    }
}
