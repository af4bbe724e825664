/*
 * Holds a procedure player's state as StateField values: the loaded procedure, the current step
 * group and step with their indices, the detailed position down to action phase, the active
 * operation handlers, and settings such as language, panel, guidance, jump and volume. IndexTarget
 * and DetailedIndexTarget build a new StateTarget or DetailedStateTarget from these fields on
 * every read, so a target already built does not follow later changes. ICallbackHandler lists the
 * navigation, operation and history actions the player performs, held in CallbackHandler.
 */
using Photon.Pun;
using Photon.Pun.UtilityScripts;
using Synergy.StateManager;
using Synergy.SynergyAppState;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Pelberia.Common.Procedures;
using UnityEngine;
using BelvoTo.ContentSystem.Viewers;

namespace Pelberia.Common.Procedures
{
    public class ProcedurePlayerState : ProcedureRuntimeState
    {
        /// <summary>
        /// UserPreviousStep and UserRestartKeepPlaying return a Task so callers can await them; the
        /// other actions return values directly or nothing.
        /// </summary>
        public interface ICallbackHandler
        {
            void UserPlayProcedure();
            void UserResetProcedure();
            void UserNextStep();
            Task UserPreviousStep();
            void UserSetAbsoluteStep(int absoluteStepIndex);
            void UserSetAbsoluteStep(Step step);
            void UserSetAbsoluteStepGroup(StepGroup stepGroup);
            (string, string) GetEncodedPlayerState();
            void GoToPlayerState(string transitionState, string playbackHistoryURL, bool locked, 
                PlatformState.Type platform, string stateToAddToPlaybackHistory = "");
            bool IsCurrentPlayerState(string state);
            string GetLockedPlayerState();
            bool IsLocked();
            string MergeStateIfNeeded(string state);
            void ChangeLanguage(string desiredLanguage);
            void ChangePanelState(bool visible);
            void ChangeGuidanceMode(bool guidanceEnabled);
            void ChangeJumpMode(bool jumpEnabled);
            void ChangeToggleLock(bool locked);
            void RepeatSpeak();
            void GotoEventStep(string eventConfigurationId, int stepIndex, PlatformState.Type platform);
            void RefreshPanel();
            void ApplyOperationChange(OperationNetworkMessage networkMessage, bool selfInit);
            void SetOperationState(OperationNetworkMessage networkMessage);
            string GetOperationStateList(OperationNetworkMessage networkMessage);
            // Multi-sub-proc: per-player restart, keepPlaying = true.
            Task UserRestartKeepPlaying();
            void SendHistoryAsync(int requestingPlayer, byte[] bytes, string transitionState);
            void ExpectHistoryAsFile();
        }

        public ICallbackHandler CallbackHandler;

        /// <summary>
        /// The StateTarget constructor keeps only the indices of handlers whose OperationHandler
        /// reports completed, and a null list gives an empty list. For example, handlers at 0, 1
        /// and 2 with only 1 completed give OperationsCompleted [1].
        /// </summary>
        public StateTarget IndexTarget => new(StepGroupIndex.Value, StepIndex.Value, CurrentOperationHandlers.Value);

        /// <summary>
        /// DetailedStateTarget compares the timeline first, then group, event phase, step, step
        /// phase, operation, operation phase, action and action phase, in that order.
        /// </summary>
        public DetailedStateTarget DetailedIndexTarget =>
            new(DetailTimeline, StepGroupIndex.Value, StepIndex.Value,
                DetailStepPhase.Value,
                DetailEventPhase.Value,
                DetailOperationIndex.Value,
                DetailOperationPhase.Value,
                DetailActionIndex,
                DetailActionPhase);

        /// <summary>
        /// Ties a handler to its operation's position; ToString prints only that index.
        /// </summary>
        public class OperationHandlerPointer
        {
            public BaseOperationHandler OperationHandler;
            public int OperationIndex;

            public override string ToString()
            {
                return OperationIndex.ToString() ?? "";
            }
        }
        /// <summary>
        /// Built anew on every read and keyed by OperationIndex. A null list gives an empty
        /// dictionary, and two pointers with the same index make ToDictionary throw.
        /// </summary>
        public Dictionary<int, OperationHandlerPointer> CurrentOperationHandlersDict =>
            CurrentOperationHandlers.Value?.ToDictionary(handler => handler.OperationIndex) ??
            new Dictionary<int, OperationHandlerPointer>();

        public StateField<bool> SetupOnce = new StateField<bool>(false);
        
        public StateField<Procedure> Procedure = new StateField<Procedure>();
        public StateField<EventConfiguration> DetailEvent = new StateField<EventConfiguration>(default, null);
        public StateField<StepGroup> StepGroup = new StateField<StepGroup>();
        public StateField<Step> Step = new StateField<Step>();

        public StateField<int> StepGroupIndex = new StateField<int>();
        public StateField<int> StepIndex = new StateField<int>();
        public StateField<List<Operation>> GroupedOperations = new StateField<List<Operation>>(default, null);
        
        public StateField<StepPhase> DetailStepPhase = new StateField<StepPhase>(StepPhase.None, null);
        public StateField<EventPhase> DetailEventPhase = new StateField<EventPhase>(EventPhase.None, null);
        public StateField<TimelineType> DetailTimeline = new StateField<TimelineType>(TimelineType.None, null);
        
        /// <summary>
        /// -1 sorts below every real index in DetailedStateTarget comparisons, so a fresh state can
        /// progress to operation 0 or action 0.
        /// </summary>
        public StateField<int> DetailOperationIndex = new StateField<int>(-1, null);
        public StateField<Operation> DetailOperation = new StateField<Operation>(default, null);
        public StateField<BaseOperationHandler> DetailOperationHandler = new StateField<BaseOperationHandler>(default, null);
        public StateField<OperationPhase> DetailOperationPhase = new StateField<OperationPhase>(OperationPhase.None, null);
        
        public StateField<int> DetailActionIndex = new StateField<int>(-1, null);
        public StateField<float> DetailActionPhase = new StateField<float>(0f, null);
        
        public StateField<List<ConfigurationAction>> DetailActions = new StateField<List<ConfigurationAction>>();
        public StateField<ConfigurationAction> DetailAction = new StateField<ConfigurationAction>();
        
        /// <summary>
        /// Read by IndexTarget and CurrentOperationHandlersDict, both of which accept a null list.
        /// </summary>
        public StateField<List<OperationHandlerPointer>> CurrentOperationHandlers = new StateField<List<OperationHandlerPointer>>(default, null);

        public StateField<bool> IsStarted = new StateField<bool>();
        public StateField<bool> IsCompleted = new StateField<bool>();
        public StateField<string> ActiveLanguage = new StateField<string>(null, "TrackActiveLanguage ");
        public StateField<bool> PanelVisible = new StateField<bool>(true);
        public StateField<bool> LanguageRequested = new StateField<bool>();
        public StateField<bool> GuidanceRequested = new StateField<bool>();
        public StateField<bool> JumpRequested = new StateField<bool>();
        public StateField<bool> GuidanceEnabled = new StateField<bool>(true);
        public StateField<bool> JumpEnabled = new StateField<bool>(true);
        public StateField<float> Volume = new StateField<float>(1);
        public StateField<bool> GuidanceSpeakPlaying = new StateField<bool>(false);

        public AggregatedLockedStateField GuidanceInterrupted = new AggregatedLockedStateField();
        
        /// <summary>
        /// Starts with its own CurrentEventState instance rather than null.
        /// </summary>
        public StateField<CurrentEventState> CurrentEventState = new StateField<CurrentEventState>(new CurrentEventState());
    }
}
