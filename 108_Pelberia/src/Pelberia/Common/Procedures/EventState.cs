/*
 * Tracks the runtime progress of one event configuration: the step it is on, whether it has
 * already raised its error, and the operation handlers live for the current step. GotoStep drives
 * a step change. It finishes the live handlers, runs the old step's after-actions, wraps the index
 * by modulo and starts the new step's operations, or disables the event once it has run out of
 * steps. All handler work goes through ExecuteWithLock, which runs one body at a time behind a
 * single-slot semaphore. A call that asks for a token first cancels the linked token source of the
 * previous such call.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Synergy.SynergyAppState;
using UnityEngine;
using BelvoTo.Utilities;

namespace Pelberia.Common.Procedures
{
    [Serializable]
    public class EventState
    {
        public string EventConfigurationId;
        public int StepIndex;
        /// <summary>
        /// TriggerErrorIfEnabled sets this flag, so each instance reports its error at most once.
        /// </summary>
        public bool DidTriggerError = false;

        /// <summary>
        /// Once set, GotoStep returns early, ExecuteWithLock stops taking the lock, and finish
        /// tasks are started but not awaited.
        /// </summary>
        public bool IsStopped = false;

        /// <summary>
        /// This field is not serialized, so it must be assigned (for example through Copy) before
        /// GotoStep, which dereferences it.
        /// </summary>
        [JsonIgnore]
        public EventConfiguration EventConfiguration;
        [JsonIgnore]
        public List<BaseOperationHandler> OperationHandlers => _operationHandlers;
        [JsonIgnore]
        public EventStep CurrentStep;

        private readonly List<BaseOperationHandler> _operationHandlers = new List<BaseOperationHandler>();
        /// <summary>
        /// Allows one action body at a time. Waiters give up after 30 seconds.
        /// </summary>
        private readonly SemaphoreSlim _playActionLock = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Each ExecuteWithLock call made with useCancellationToken replaces this source, so one
        /// action run can cancel the previous one.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        public void ForceStop()
        {
            IsStopped = true;
        }

        /// <summary>
        /// Clears the list without calling the handlers' finish code. Because a token is requested,
        /// it also cancels any actions still running from ExecuteActions.
        /// </summary>
        public async Task ClearAllHandlers(ProcedurePlayer player)
        {
            await ExecuteWithLock(async () =>
            {
                _operationHandlers.Clear();
            }, player, useCancellationToken: true, useLock: true);
        }

        /// <summary>
        /// The copy keeps only the ID and the step position. The error and stop flags start false,
        /// and CurrentStep and the handler list start empty.
        /// </summary>
        public EventState Copy(EventConfiguration eventConfiguration)
        {
            return new EventState
            {
                EventConfiguration = eventConfiguration,
                EventConfigurationId = EventConfigurationId,
                StepIndex = StepIndex
            };
        }

        public async Task GotoStep(ProcedurePlayer player, int stepIndex, PlatformState.Type platform, ProcedureTransitionType transitionType, bool addToPlaybackHistory = false)
        {
            if(IsStopped)
            {
                return;
            }

            if (EventConfiguration.Steps.Count <= 0)
            {
                Debug.Log($"[Events][{EventConfigurationId}] No steps defined for event. Disabling event.");
                TriggerErrorIfEnabled(player);
                await player.DisableEventConfiguration(EventConfigurationId);
                return;
            }

            // The index wraps by modulo. With 3 steps, stepIndex 4 gives target 1 and stepIndex 3
            // gives target 0.
            var targetStep = stepIndex % EventConfiguration.Steps.Count;

            Debug.Log($"[Events][{EventConfigurationId}] Go to step {stepIndex} ({targetStep})");
            if (addToPlaybackHistory)
            {
                // The history records the unwrapped stepIndex, not the wrapped target.
                player.AddPlaybackStep(player.State.IndexTarget, EventConfigurationId, stepIndex);
            }

            // Live handlers are finished before the previous step's after-actions run.
            await DisableActiveOperations(player, platform, transitionType);

            // We need to wait here for two frames because there might be some video event in the before actions
            // We have to wait for it to settle (when images or other things are in front of the cameara)
            await CoroutineRunner.Instance.WaitForEndOfFrameAsync();
            await CoroutineRunner.Instance.WaitForEndOfFrameAsync();

            if(CurrentStep != null)
            {
                Debug.Log($"[Events][{EventConfigurationId}] Executing after actions for step {StepIndex}");
                // At this point StepIndex still holds the old step, so the log names the step
                // being left.
                await ExecuteActions(player, CurrentStep.AfterActions);
            }

            StepIndex = targetStep;

            // The first step isn't an error, we automatically en with the first step
            if (stepIndex > 0)
            {
                TriggerErrorIfEnabled(player);
            }

            // This check uses the unwrapped index. With 3 steps and stepIndex 3, a non-repeating
            // event is disabled, while a repeating one continues at step 0.
            if (stepIndex >= EventConfiguration.Steps.Count && !EventConfiguration.Repeat)
            {
                Debug.Log($"[Events][{EventConfigurationId}] Completed last step");
                await player.DisableEventConfiguration(EventConfigurationId);
                return;
            }

            CurrentStep = EventConfiguration.Steps[StepIndex];
            // Publishes the new position into the player's shared state, keyed by this event's ID.
            player.State.CurrentEventState.Value.EventStepIndices[EventConfigurationId] = StepIndex;

            // Checked again because ForceStop may have been called during the awaits above.
            if (IsStopped)
            {
                return;
            }

            // A step without operations counts as completed at once, and the player decides what
            // follows.
            if (CurrentStep.Operations == null || CurrentStep.Operations.Count == 0)
            {
                Debug.Log($"[Events][{EventConfigurationId}] No operations defined for step {StepIndex}. Continuing to next step.");
                player.OnPlayerCompletedEventOperation(EventConfigurationId);
                return;
            }

            await EnableOperationsForCurrentStep(player);
        }

        /// <summary>
        /// Builds one handler per operation of the current step by calling the handler type's
        /// constructor with the operation. Each operation is forced to go to the next event step
        /// when it finishes and is tagged with this event's UID, then every handler's start action
        /// runs.
        /// </summary>
        private async Task EnableOperationsForCurrentStep(ProcedurePlayer player, bool useCancellationToken = false, bool useLock = true)
        {
            await ExecuteWithLock(async () =>
            {
                if (StepIndex >= EventConfiguration.Steps.Count)
                {
                    return;
                }

                Debug.Log($"[Events][{EventConfigurationId}] Enabling operations for step {StepIndex}");

                _operationHandlers.Clear();

                foreach (var operationConfig in EventConfiguration.Steps[StepIndex].Operations ?? new List<Operation>())
                {
                    var handler = Activator.CreateInstance(operationConfig.GetHandler(), operationConfig) as BaseOperationHandler;
                    handler.Operation.FinishAction = Operation.OperationFinishAction.GoToNextEventStep;
                    handler.Operation.EventConfigurationId = EventConfiguration.UID;

                    _operationHandlers.Add(handler);
                }

                // The loop walks a snapshot, so changes that start actions make to
                // _operationHandlers do not disturb the enumeration.
                var cachedOperationHandlers = new List<BaseOperationHandler>(_operationHandlers);

                foreach (var entry in cachedOperationHandlers)
                {
                    Debug.Log($"[Events][{EventConfigurationId}] Executing start action for event operation {entry.Operation.GetType().Name} with UID {entry.Operation.UID}");

                    // Start actions receive the player's hard-reset token, not this state's linked
                    // source, so a later ExecuteActions call does not cancel them.
                    entry.ExecuteStart(player, player.GetHardResetCancellationToken(), false);
                }
            }, player, useCancellationToken, useLock);
        }

        /// <summary>
        /// Drains the handlers from the front, running each one's finish action before the next one
        /// is taken.
        /// </summary>
        public async Task DisableActiveOperations(
            ProcedurePlayer player, PlatformState.Type platform, ProcedureTransitionType transitionType,
            bool useCancellationToken = false, bool useLock = true
        )
        {
            await ExecuteWithLock(async () =>
            {
                Debug.Log($"[Events][{EventConfigurationId}] Disabling active operations");

                // We iterate using a while loop because executing the finish code of the operation can add new handlers if the on complete conditiosn are fulfilled
                while(_operationHandlers.Count > 0)
                {
                    var currentOperationHandler = _operationHandlers[0];
                    Debug.Log($"[Events][{EventConfigurationId}] Executing finish action for operation {currentOperationHandler.Operation.GetType().Name} with UID {currentOperationHandler.Operation.UID}");
                    _operationHandlers.RemoveAt(0);

                    // We have to always call the operation even when the operation is stopped because some operations such as video are still stopping (reducing the volume of the background music)
                    var executeFinishTask = currentOperationHandler.ExecuteFinish(platform, IsStopped, transitionType, player.GetHardResetCancellationToken());

                    // While stopped, the finish work is started but not awaited, so stopping never
                    // waits on it.
                    if(!IsStopped)
                    {
                        await executeFinishTask;
                    }
                }

                _operationHandlers.Clear();
            }, player, useCancellationToken, useLock);
        }

        /// <summary>
        /// Builds a handler for each action, invokes them all, then waits only for those that must
        /// complete and do not loop. A null list does nothing.
        /// </summary>
        public async Task ExecuteActions(ProcedurePlayer player, List<ConfigurationAction> actions)
        {
            await ExecuteWithLock(async () =>
            {
                if (actions == null)
                {
                    return;
                }

                var cachedHandlers = actions.Select((configurationAction) => Activator.CreateInstance(configurationAction.GetHandler(), configurationAction) as BaseConfigurationActionHandler)
                    .ToArray();

                foreach (var handler in cachedHandlers)
                {
                    // If the procedure does not support this behaviour, every handler gets the
                    // linked token. If it does, only waited-for handlers get it, and the rest get
                    // the hard-reset token, so they keep running past the next cancelling call.
                    var continueInEvents = ProcedureVersioningUtils.SupportsBehaviour(ProcedureVersioningUtils.ProcedureBehaviourType.ContinueNonCompletingAndLoopingActionsInEvents, player);
                    handler.Invoke(player, (!continueInEvents || ShouldWaitForHandler(handler))
                        ? _cancellationTokenSource.Token
                        : player.GetHardResetCancellationToken());
                }

                var waitHandlers = cachedHandlers.Where(ShouldWaitForHandler);
                Debug.Log($"[Events][{EventConfigurationId}] Waiting for {waitHandlers.Count()} event handlers");
                await Task.WhenAll(waitHandlers.Select(handler => handler.CompletedTask).ToArray());
                Debug.Log($"[Events][{EventConfigurationId}]Done with waiting for the event handlers");
            }, player, useCancellationToken: true, useLock: true);
        }

        /// <summary>
        /// The previous linked source is cancelled and disposed before waiting. The new one is
        /// created only after the wait and is linked to the hard-reset token, so a hard reset also
        /// cancels it.
        /// </summary>
        private async Task ExecuteWithLock(Func<Task> action, ProcedurePlayer player, bool useCancellationToken = false, bool useLock = true)
        {
            if(useCancellationToken && _cancellationTokenSource != null)
            {
                _cancellationTokenSource.Cancel();
                _cancellationTokenSource.Dispose();
                _cancellationTokenSource = null;
            }

            bool didAcquireLock = false;
            try
            {
                // The lock is skipped when stopped or when useLock is false. If the 30-second wait
                // times out, the action still runs without the lock and nothing is released.
                if(!IsStopped & useLock)
                {
                    didAcquireLock = await _playActionLock.WaitAsync(30000);
                }
                // We might have been waiting for quite a while
                if(useCancellationToken)
                {
                    _cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(player.GetHardResetCancellationToken());
                }
                await action.Invoke();
            }
            finally
            {
                if(didAcquireLock)
                {
                    _playActionLock.Release();
                }
            }
        }

        private void TriggerErrorIfEnabled(ProcedurePlayer player)
        {
            // IsError is nullable, so only an explicit true counts.
            if (EventConfiguration.IsError != true || DidTriggerError)
            {
                return;
            }

            Debug.Log($"[Events][{EventConfigurationId}] Triggered error");
            DidTriggerError = true;

            player.OnErrorTriggered(EventConfiguration);
        }

        /// <summary>
        /// A handler is waited for unless CompleteBeforeFinishingOperation is explicitly false or
        /// the action loops. For example, null with no loop means wait, while true with a loop
        /// means do not wait.
        /// </summary>
        private bool ShouldWaitForHandler(BaseConfigurationActionHandler handler)
        {
            return (handler.Configuration.CompleteBeforeFinishingOperation ?? true) && !handler.Configuration.HasLoop();
        }
    }
}
