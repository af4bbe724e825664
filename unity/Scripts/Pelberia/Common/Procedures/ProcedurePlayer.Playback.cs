using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using BelvoTo.UnityUtil;
using Newtonsoft.Json;
using Photon.Pun;
using Synergy.StateManager;
using Synergy.SynergyAppState;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    public partial class ProcedurePlayer
    {
        /// <summary>A point of the playback an event reached, kept so a player joining later can catch up.</summary>
        private class PlaybackStep
        {
            public StateTarget Target;
            public string EventConfigurationId;
            public int EventStepIndex;
        }

        private readonly List<PlaybackStep> _playbackHistory = new List<PlaybackStep>();
        private readonly Dictionary<string, bool> _questionAnswers = new Dictionary<string, bool>();
        private readonly HashSet<string> _appliedTransitions = new HashSet<string>();
        private BaseOperationHandler.CoordinationInfo _coordination;
        private bool _expectHistoryAsFile;

        private static PlatformState.Type CurrentPlatform =>
            SynergyStateManager.GetSingleton<PlatformState>(false)?.PlatformType ?? PlatformState.Type.Pc;

        /// <summary>The mode of a procedure that is loaded but not playing.</summary>
        private ProcedurePlayerMode StoppedMode() => IsLocked() ? ProcedurePlayerMode.EditLocked : ProcedurePlayerMode.UnLocked;

        #region Steps

        private List<StepGroup> StepGroups => State.Procedure.Value?.StepGroups ?? new List<StepGroup>();

        private Step GetStep(StateTarget target)
        {
            if (target == null || target.StepGroup < 0 || target.StepGroup >= StepGroups.Count)
            {
                return null;
            }
            var steps = StepGroups[target.StepGroup].Steps;
            return target.Step >= 0 && target.Step < steps.Count ? steps[target.Step] : null;
        }

        /// <summary>Every step of the procedure in playing order, with its place.</summary>
        private IEnumerable<StateTarget> AllSteps()
        {
            for (var group = 0; group < StepGroups.Count; group++)
            {
                for (var step = 0; step < StepGroups[group].Steps.Count; step++)
                {
                    yield return new StateTarget(group, step);
                }
            }
        }

        private StateTarget FirstStep() => AllSteps().FirstOrDefault();

        /// <summary>The step after the given one, or null after the last.</summary>
        private StateTarget NextStep(StateTarget target) => AllSteps().FirstOrDefault(t => target.CanProgressToTarget(t, true) && t != target);

        /// <summary>The step before the given one, or null before the first.</summary>
        private StateTarget PreviousStep(StateTarget target) => AllSteps().LastOrDefault(t => t.CanProgressToTarget(target, true) && t != target);

        /// <summary>The target with every operation of its step completed.</summary>
        private StateTarget CompletedTarget(StateTarget target)
        {
            var completed = new StateTarget(target.StepGroup, target.Step);
            var step = GetStep(target);
            completed.OperationsCompleted = Enumerable.Range(0, step?.Operations.Count ?? 0).ToList();
            return completed;
        }

        private bool IsStepCompleted(StateTarget target)
        {
            var step = GetStep(target);
            return step == null || Enumerable.Range(0, step.Operations.Count).All(target.OperationsCompleted.Contains);
        }

        #endregion

        #region User commands (ProcedurePlayerState.ICallbackHandler)

        public void UserPlayProcedure()
        {
            var first = FirstStep();
            if (first == null)
            {
                Debug.LogWarning("[ProcedurePlayer] The procedure has no steps to play");
                return;
            }
            RequestTransition(ProcedurePlayerMode.STARTED, ProcedureTransitionType.Play, first, null);
        }

        public void UserResetProcedure()
        {
            RequestTransition(StoppedMode(), ProcedureTransitionType.Reset, null, null);
        }

        public async Task UserRestartKeepPlaying()
        {
            var first = FirstStep();
            if (first != null)
            {
                RequestTransition(ProcedurePlayerMode.STARTED, ProcedureTransitionType.Reset, first, null);
            }
            await Task.CompletedTask;
        }

        /// <summary>
        /// Moves on from the current step, whether or not its operations were done (those not done
        /// are completed as if the user had done them). After the last step the procedure is
        /// completed; before playing, it starts.
        /// </summary>
        public void UserNextStep()
        {
            if (!State.IsStarted.Value)
            {
                UserPlayProcedure();
                return;
            }
            if (State.IsCompleted.Value)
            {
                return;
            }
            var current = State.IndexTarget;
            var next = NextStep(current) ?? CompletedTarget(current);
            RequestTransition(ProcedurePlayerMode.STARTED, ProcedureTransitionType.Next, next, null);
        }

        public async Task UserPreviousStep()
        {
            if (!State.IsStarted.Value)
            {
                return;
            }
            var current = State.IndexTarget;
            // A completed procedure goes back to its last step; otherwise the step before this one.
            var previous = State.IsCompleted.Value ? new StateTarget(current.StepGroup, current.Step) : PreviousStep(current);
            if (previous != null)
            {
                RequestTransition(ProcedurePlayerMode.STARTED, ProcedureTransitionType.Previous, previous, null);
            }
            await Task.CompletedTask;
        }

        /// <summary>Jumps to a step by its number counted over all step groups (0 is the first).</summary>
        public void UserSetAbsoluteStep(int absoluteStepIndex)
        {
            var target = AllSteps().Skip(absoluteStepIndex).FirstOrDefault();
            if (target != null)
            {
                Jump(target);
            }
        }

        public void UserSetAbsoluteStep(Step step)
        {
            var target = AllSteps().FirstOrDefault(t => GetStep(t) == step);
            if (target != null)
            {
                Jump(target);
            }
        }

        public void UserSetAbsoluteStepGroup(StepGroup stepGroup)
        {
            var groupIndex = StepGroups.IndexOf(stepGroup);
            var target = AllSteps().FirstOrDefault(t => t.StepGroup == groupIndex);
            if (target != null)
            {
                Jump(target);
            }
        }

        /// <summary>Jumping is only allowed while jump mode is on (and the procedure is being edited).</summary>
        private void Jump(StateTarget target)
        {
            if (!State.JumpEnabled.Value && !IsEditing())
            {
                Debug.Log("[ProcedurePlayer] Jumping is turned off");
                return;
            }
            RequestTransition(ProcedurePlayerMode.STARTED, ProcedureTransitionType.Jump, target, null);
        }

        /// <summary>
        /// Goes to the procedure's start of play, or a target: quickly through the steps before the
        /// quick target, then playing the steps up to the slow target by itself. Requested for the
        /// whole room when the procedure is locked, unless forAll is false.
        /// </summary>
        public void RequestInitialPlayState(ProcedureTransitionType transitionType, bool forAll = true, StateTarget quickReplayTarget = null, StateTarget slowReplayTarget = null)
        {
            if (transitionType == ProcedureTransitionType.DetailedEdit)
            {
                RequestTransition(ProcedurePlayerMode.DetailedPreview, transitionType, null, null, false);
                return;
            }
            var valid = new Func<StateTarget, StateTarget>(t => t != null && GetStep(t) != null ? t : null);
            var quick = valid(quickReplayTarget) ?? FirstStep();
            var slow = valid(slowReplayTarget);
            if (quick == null)
            {
                return;
            }
            RequestTransition(ProcedurePlayerMode.STARTED, transitionType, quick, slow, forAll);
        }

        private void RequestTransition(ProcedurePlayerMode targetMode, ProcedureTransitionType transitionType, StateTarget quickTarget, StateTarget slowTarget, bool forAll = true)
        {
            var transition = new TransitionState
            {
                TargetMode = targetMode,
                TransitionType = transitionType,
                QuickReplayTarget = quickTarget,
                SlowReplayTarget = slowTarget,
                Identifier = Guid.NewGuid().ToString("N"),
            };
            var encoded = transition.SerializeTransitionState();
            if (forAll && IsLocked() && _networkSync != null)
            {
                _networkSync.RequestAllGoToState(encoded, CurrentPlatform);
            }
            else
            {
                GoToPlayerState(encoded, null, IsLocked(), CurrentPlatform);
            }
        }

        public void ChangeLanguage(string desiredLanguage)
        {
            _ = ChangeLanguageAsync(desiredLanguage);
        }

        private async Task ChangeLanguageAsync(string desiredLanguage)
        {
            if (string.IsNullOrEmpty(desiredLanguage) || LocalizedLoader == null)
            {
                return;
            }
            State.LanguageRequested.Set(true);
            LocalizedLoader.SetLanguage(desiredLanguage);
            await LocalizedLoader.LoadLocalizedModules(IsEditing(), GetHardResetCancellationToken());
            State.ActiveLanguage.Set(desiredLanguage);
            var step = GetStep(State.IndexTarget);
            if (State.IsStarted.Value && step != null)
            {
                await SpeakStepGuidance(step, GetHardResetCancellationToken());
            }
        }

        public void ChangePanelState(bool visible)
        {
            State.PanelVisible.Set(visible);
        }

        public void ChangeGuidanceMode(bool guidanceEnabled)
        {
            State.GuidanceEnabled.Set(guidanceEnabled);
            _voiceGuidancePlayer?.UpdateGuidance();
        }

        public void ChangeJumpMode(bool jumpEnabled)
        {
            State.JumpEnabled.Set(jumpEnabled);
        }

        /// <summary>The procedure is locked (all players follow the same step) or unlocked (each plays alone).</summary>
        public void ChangeToggleLock(bool locked)
        {
            SetViewerLocked(locked);
            if (!State.IsStarted.Value && State.Mode.Value >= ProcedurePlayerMode.EditLocked)
            {
                State.Mode.Set(StoppedMode());
            }
        }

        public void RepeatSpeak()
        {
            _voiceGuidancePlayer?.RepeatLast();
        }

        public void RefreshPanel()
        {
            State.StepIndex.Set(State.StepIndex.Value, true);
        }

        /// <summary>The transform of the viewer showing the procedure (the player itself before it has one).</summary>
        public Transform GetViewerRootTransform() => Viewer != null ? Viewer.GetViewerTransform() : transform;

        public bool IsLocked() => Viewer != null && Viewer.IsLocked;

        private void SetViewerLocked(bool locked)
        {
            var viewerRoot = Viewer != null ? Viewer.GetViewerRootTransform().GetComponent<BelvoTo.ContentSystem.Viewers.ViewerRoot>() : null;
            if (viewerRoot != null && viewerRoot.IsLocked != locked)
            {
                viewerRoot.SetToggleLock(locked);
            }
        }

        #endregion

        #region Encoded states

        /// <summary>Where this player is, as a transition another player can go to, and the playback
        /// history of the events (null when there is none).</summary>
        public (string, string) GetEncodedPlayerState()
        {
            var history = _playbackHistory.Count > 0 ? JsonHelper.ToJson(_playbackHistory) : null;
            return (EncodeCurrentState(ProcedureTransitionType.Jump), history);
        }

        public string GetLockedPlayerState() => EncodeCurrentState(IsLocked() ? ProcedureTransitionType.Lock : ProcedureTransitionType.Unlock);

        /// <summary>The place to return to after the procedure is set up again.</summary>
        public string GetPreviousStepEncoded() => State.SetupOnce.Value ? EncodeCurrentState(ProcedureTransitionType.Jump) : null;

        private string EncodeCurrentState(ProcedureTransitionType transitionType)
        {
            var started = State.IsStarted.Value;
            var target = started ? State.IndexTarget : null;
            if (started && State.IsCompleted.Value)
            {
                target = CompletedTarget(target);
            }
            return new TransitionState
            {
                TargetMode = started ? ProcedurePlayerMode.STARTED : StoppedMode(),
                TransitionType = transitionType,
                QuickReplayTarget = target,
                Identifier = Guid.NewGuid().ToString("N"),
            }.SerializeTransitionState();
        }

        public bool IsCurrentPlayerState(string state)
        {
            var transition = TransitionState.DeserializeTransitionState(state);
            if (transition == null)
            {
                return false;
            }
            if (transition.TargetMode != ProcedurePlayerMode.STARTED)
            {
                return !State.IsStarted.Value;
            }
            var target = transition.SlowReplayTarget ?? transition.QuickReplayTarget;
            return State.IsStarted.Value && target != null && target.ExactEquals(State.IndexTarget);
        }

        /// <summary>
        /// On the master, before a requested state goes to all: a completion of operations on the
        /// current step is added to those already completed there (two players may finish different
        /// ones at once), and moves on to the next step once all of the step's are. Null when there
        /// is nothing to change.
        /// </summary>
        public string MergeStateIfNeeded(string state)
        {
            var transition = TransitionState.DeserializeTransitionState(state);
            if (transition == null)
            {
                return null;
            }
            if (transition.TransitionType != ProcedureTransitionType.UserComplete || !State.IsStarted.Value)
            {
                return state;
            }
            var current = State.IndexTarget;
            var target = transition.QuickReplayTarget;
            if (target == null || target != current)
            {
                // A completion of a step the procedure has already left is dropped.
                return current.CanProgressToTarget(target ?? current, true) ? state : null;
            }
            var merged = new StateTarget(current);
            foreach (var operation in target.OperationsCompleted.Where(o => !merged.OperationsCompleted.Contains(o)))
            {
                merged.OperationsCompleted.Add(operation);
            }
            if (merged.ExactEquals(current))
            {
                return null;
            }
            transition.QuickReplayTarget = IsStepCompleted(merged) ? NextStep(merged) ?? merged : merged;
            return transition.SerializeTransitionState();
        }

        /// <summary>Continues playback from a state saved by GetPreviousStepEncoded.</summary>
        public async Task ProgressTo(string encodedState, CancellationToken finishQuickly, bool locked)
        {
            var transition = TransitionState.DeserializeTransitionState(encodedState);
            if (transition == null)
            {
                return;
            }
            transition.TransitionType = ProcedureTransitionType.Jump;
            await RunTransition(transition, CurrentPlatform, finishQuickly);
        }

        #endregion

        #region Going to a state

        /// <summary>
        /// Every player goes to the transition's state (sent by the master to all, or applied
        /// directly when unlocked). A transition already applied is not applied again. A history
        /// given by file is read first, so the events catch up too.
        /// </summary>
        public async void GoToPlayerState(string transitionState, string playbackHistoryURL, bool locked, PlatformState.Type platform, string stateToAddToPlaybackHistory = "")
        {
            var transition = TransitionState.DeserializeTransitionState(transitionState);
            if (transition == null)
            {
                return;
            }
            if (!string.IsNullOrEmpty(transition.Identifier) && !_appliedTransitions.Add(transition.Identifier))
            {
                return;
            }
            if (_expectHistoryAsFile && playbackHistoryURL != null)
            {
                _expectHistoryAsFile = false;
                ReadPlaybackHistory(playbackHistoryURL);
            }
            if (locked != IsLocked() && (transition.TransitionType == ProcedureTransitionType.Lock || transition.TransitionType == ProcedureTransitionType.Unlock))
            {
                SetViewerLocked(locked);
            }

            var finishQuicklySource = await GetLock(true);
            if (finishQuicklySource == null)
            {
                return;
            }
            try
            {
                await RunTransition(transition, platform, finishQuicklySource.Token);
            }
            catch (OperationCanceledException)
            {
                Debug.Log("[ProcedurePlayer] Transition cancelled");
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                await FreeLock(finishQuicklySource);
            }
        }

        /// <summary>
        /// Brings the procedure to the transition's state. Forward from where it is, the current
        /// step is finished (its operations completed) and the steps between are replayed quickly;
        /// anywhere else, the scene is first rolled back to the procedure's start and replayed up to
        /// the target. Steps before the slow target play by themselves; the target step is then
        /// started for the user. A target with all its operations completed finishes its step.
        /// </summary>
        private async Task RunTransition(TransitionState transition, PlatformState.Type platform, CancellationToken finishQuickly)
        {
            CurrentTransitionType = transition.TransitionType;
            var token = CancellationTokenSource.CreateLinkedTokenSource(finishQuickly, GetHardResetCancellationToken()).Token;

            if (transition.TargetMode == ProcedurePlayerMode.DetailedPreview)
            {
                await StopPlaying(platform, transition.TransitionType);
                State.Mode.Set(ProcedurePlayerMode.DetailedPreview);
                return;
            }

            if (transition.TargetMode != ProcedurePlayerMode.STARTED)
            {
                await StopPlaying(platform, transition.TransitionType);
                State.Mode.Set(transition.TargetMode);
                return;
            }

            var quickTarget = transition.QuickReplayTarget ?? FirstStep();
            var finalTarget = transition.SlowReplayTarget ?? quickTarget;
            if (quickTarget == null || GetStep(finalTarget) == null)
            {
                return;
            }

            var current = State.IsStarted.Value ? State.IndexTarget : null;
            var forward = current != null && transition.TransitionType != ProcedureTransitionType.Reset &&
                          current.CanProgressToTarget(finalTarget) && !State.IsCompleted.Value;

            if (forward && finalTarget == current)
            {
                // The same step, with more of its operations completed.
                await CompleteOperations(finalTarget, platform, transition.TransitionType, token);
                if (IsStepCompleted(finalTarget))
                {
                    await FinishCurrentStep(platform, transition.TransitionType, false);
                    CompleteProcedure();
                }
                return;
            }

            if (forward)
            {
                await FinishCurrentStep(platform, transition.TransitionType, false, token);
            }
            else
            {
                await StopPlaying(platform, transition.TransitionType);
                State.Mode.Set(ProcedurePlayerMode.Running);
                _ = _voiceGuidancePlayer?.Reset();
            }

            State.IsStarted.Set(true);
            State.IsCompleted.Set(false);
            State.Mode.Set(ProcedurePlayerMode.Running);

            // Quickly through every step before the quick target (from the next one, or the start).
            var from = forward ? NextStep(current) : FirstStep();
            await ReplaySteps(from, quickTarget, AutoPlayMode.Quick, platform, transition.TransitionType, token);
            QuickPlayingCompleted?.Invoke();
            if (quickTarget != finalTarget)
            {
                await ReplaySteps(quickTarget, finalTarget, AutoPlayMode.Slow, platform, transition.TransitionType, token);
            }

            if (IsStepCompleted(finalTarget) && finalTarget.OperationsCompleted.Count > 0)
            {
                // A completed last step: the procedure is at its end.
                await ReplaySteps(finalTarget, NextStep(finalTarget), AutoPlayMode.Quick, platform, transition.TransitionType, token);
                SetStepIndices(finalTarget);
                CompleteProcedure();
                return;
            }

            await StartStep(finalTarget, platform, token);
            State.Mode.Set(ProcedurePlayerMode.STARTED);
        }

        /// <summary>Plays the steps from one (included) up to another (excluded) by themselves.</summary>
        private async Task ReplaySteps(StateTarget from, StateTarget to, AutoPlayMode mode, PlatformState.Type platform, ProcedureTransitionType transitionType, CancellationToken token)
        {
            for (var target = from; target != null && (to == null || (target.CanProgressToTarget(to, true) && target != to)); target = NextStep(target))
            {
                SetStepIndices(target);
                var step = GetStep(target);
                IsAutoPlaying = mode;
                try
                {
                    if (mode == AutoPlayMode.Slow)
                    {
                        await SpeakStepGuidance(step, token);
                    }
                    var handlers = CreateHandlers(step);
                    using var quick = CancellationTokenSource.CreateLinkedTokenSource(token);
                    if (mode == AutoPlayMode.Quick)
                    {
                        quick.Cancel();
                    }
                    await Task.WhenAll(handlers.Select(handler => handler.ExecuteStart(this, quick.Token, true)));
                    if (mode == AutoPlayMode.Slow)
                    {
                        await Task.Delay(TimeSpan.FromSeconds(_autoPlaySpeed), token);
                    }
                    foreach (var handler in handlers)
                    {
                        await handler.ExecuteFinish(platform, false, transitionType, token);
                    }
                }
                finally
                {
                    IsAutoPlaying = AutoPlayMode.Off;
                }
                token.ThrowIfCancellationRequested();
            }
        }

        private List<BaseOperationHandler> CreateHandlers(Step step)
        {
            _coordination = new BaseOperationHandler.CoordinationInfo(step);
            var handlers = new List<BaseOperationHandler>();
            foreach (var operation in step?.Operations ?? new List<Operation>())
            {
                if (operation == null)
                {
                    continue;
                }
                operation.FinishAction = Operation.OperationFinishAction.Normal;
                operation.EventConfigurationId = null;
                var handler = (BaseOperationHandler)Activator.CreateInstance(operation.GetHandler(), operation);
                handler.SetCoordinationInfo(_coordination);
                handlers.Add(handler);
            }
            return handlers;
        }

        private void SetStepIndices(StateTarget target)
        {
            SynergyStateManager.CallbackAsOne(() =>
            {
                State.StepGroupIndex.Set(target.StepGroup);
                State.StepIndex.Set(target.Step);
                State.StepGroup.Set(StepGroups[target.StepGroup]);
                State.Step.Set(GetStep(target));
                State.GroupedOperations.Set(GetStep(target)?.Operations);
            });
        }

        /// <summary>Starts the step for the user: its guidance speaks and its operation handlers wait
        /// for what the user does.</summary>
        private async Task StartStep(StateTarget target, PlatformState.Type platform, CancellationToken token)
        {
            var step = GetStep(target);
            var handlers = CreateHandlers(step);
            SetStepIndices(target);
            State.CurrentOperationHandlers.Set(handlers.Select((handler, index) =>
                new ProcedurePlayerState.OperationHandlerPointer { OperationHandler = handler, OperationIndex = index }).ToList());
            _ = SpeakStepGuidance(step, token);
            foreach (var handler in handlers)
            {
                _ = StartHandler(handler, token);
            }
            // Operations already completed in the target (a player joining mid-step) finish now.
            await CompleteOperations(target, platform, CurrentTransitionType, token);
        }

        private async Task StartHandler(BaseOperationHandler handler, CancellationToken token)
        {
            try
            {
                await handler.ExecuteStart(this, token, false);
                handler.RequestStateIfNetworked();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        private async Task SpeakStepGuidance(Step step, CancellationToken token)
        {
            if (_voiceGuidancePlayer == null || step?.UID == null)
            {
                return;
            }
            var guidanceName = ProcedureIDSet.RemovePrefix(step.UID);
            var path = await _voiceGuidancePlayer.StopPreviousSpeak(guidanceName, IsAutoPlaying, token, false);
            if (!string.IsNullOrEmpty(path))
            {
                await _voiceGuidancePlayer.Play(path, guidanceName, token, false);
            }
        }

        /// <summary>Finishes the handlers of the operations the target has completed and are not yet;
        /// those still waiting for the user are completed by the player (quickly).</summary>
        private async Task CompleteOperations(StateTarget target, PlatformState.Type platform, ProcedureTransitionType transitionType, CancellationToken token)
        {
            foreach (var pointer in State.CurrentOperationHandlers.Value?.ToList() ?? new List<ProcedurePlayerState.OperationHandlerPointer>())
            {
                if (target.OperationsCompleted.Contains(pointer.OperationIndex) && !pointer.OperationHandler.IsCompleted)
                {
                    IsAutoPlaying = AutoPlayMode.Quick;
                    try
                    {
                        await pointer.OperationHandler.ExecuteFinish(platform, false, transitionType, token);
                    }
                    finally
                    {
                        IsAutoPlaying = AutoPlayMode.Off;
                    }
                }
            }
            State.CurrentOperationHandlers.Set(State.CurrentOperationHandlers.Value, true);
        }

        /// <summary>Finishes every operation of the current step; one the user did not do is completed
        /// by the player (quickly), unless only cleaning up.</summary>
        private async Task FinishCurrentStep(PlatformState.Type platform, ProcedureTransitionType transitionType, bool onlyCleanup, CancellationToken token = default)
        {
            var pointers = State.CurrentOperationHandlers.Value ?? new List<ProcedurePlayerState.OperationHandlerPointer>();
            // The step left is cut short, also when it is only cleaned up (going back), so its handlers'
            // start sequences (a timed wait) do not hold the transition.
            if (pointers.Count > 0)
            {
                IsAutoPlaying = AutoPlayMode.Quick;
            }
            try
            {
                foreach (var pointer in pointers)
                {
                    if (!pointer.OperationHandler.IsCompleted || onlyCleanup)
                    {
                        await pointer.OperationHandler.ExecuteFinish(platform, onlyCleanup, transitionType, token);
                    }
                }
            }
            finally
            {
                IsAutoPlaying = AutoPlayMode.Off;
            }
            State.CurrentOperationHandlers.Set(new List<ProcedurePlayerState.OperationHandlerPointer>());
        }

        /// <summary>Stops playing: the current step's handlers are cleaned up, the scene rolled back to
        /// the procedure's start, and the procedure is not started any more.</summary>
        private async Task StopPlaying(PlatformState.Type platform, ProcedureTransitionType transitionType)
        {
            await FinishCurrentStep(platform, transitionType, true);
            foreach (var helper in _procedureHelpersParent.Cast<Transform>().ToList())
            {
                Destroy(helper.gameObject);
            }
            RollbackAll();
            SynergyStateManager.CallbackAsOne(() =>
            {
                State.IsStarted.Set(false);
                State.IsCompleted.Set(false);
                State.StepGroupIndex.Set(0);
                State.StepIndex.Set(0);
            });
            if (_voiceGuidancePlayer != null)
            {
                await _voiceGuidancePlayer.Reset();
            }
        }

        private void CompleteProcedure()
        {
            State.CurrentOperationHandlers.Set(new List<ProcedurePlayerState.OperationHandlerPointer>());
            State.IsCompleted.Set(true);
            State.Mode.Set(ProcedurePlayerMode.STARTED);
            new BelvoTo.InternalBackend.Analytics.CustomAnalyticsEvent("ProcedureCompleted", new Dictionary<string, object>
            {
                { "Procedure", State.Procedure.Value?.Title },
                { "QuestionsCorrect", _questionAnswers.Count(answer => answer.Value) },
                { "Questions", _questionAnswers.Count },
            });
            Debug.Log($"[ProcedurePlayer] Procedure {State.Procedure.Value?.Title} completed");
        }

        /// <summary>Puts everything the steps changed back, latest change first, and the content at
        /// its starting places.</summary>
        private void RollbackAll()
        {
            foreach (var target in AllSteps().Reverse())
            {
                var step = GetStep(target);
                foreach (var operation in step.Operations.Where(o => o != null).Reverse())
                {
                    foreach (var action in operation.OnExitActions.Concat(operation.OnEnterActions).Where(a => a != null).Reverse())
                    {
                        History.GetActionRecord(action, false)?.Rollback();
                    }
                    History.GetOperationRecord(operation, false)?.Rollback();
                }
                History.GetStepRecord(step, false)?.Rollback();
            }
            History.Clear();
            StateCache.Clear();
            Cache?.ResetInstances(this);
            TransformsChanged = true;
        }

        #endregion

        #region Operations finishing

        /// <summary>
        /// Handlers (on the master) whose operations are done. When the procedure is locked, every
        /// player completes them; once all the step's operations are done, all move to the next step.
        /// </summary>
        public void RequestFinish(params BaseOperationHandler[] handlers)
        {
            var pointers = State.CurrentOperationHandlers.Value ?? new List<ProcedurePlayerState.OperationHandlerPointer>();
            var target = State.IndexTarget;
            foreach (var handler in handlers)
            {
                var pointer = pointers.FirstOrDefault(p => p.OperationHandler == handler);
                if (pointer != null && !target.OperationsCompleted.Contains(pointer.OperationIndex))
                {
                    target.OperationsCompleted.Add(pointer.OperationIndex);
                }
            }
            if (IsStepCompleted(target))
            {
                target = NextStep(target) ?? target;
            }
            RequestTransition(ProcedurePlayerMode.STARTED, ProcedureTransitionType.UserComplete, target, null);
        }

        /// <summary>A handler asks for its operation's state (a player joining): the master answers.</summary>
        public void RequestInitialOperationState(BaseOperationHandler handler, string infoJson)
        {
            var message = JsonHelper.ToJson(new OperationNetworkMessage(handler, infoJson));
            if (_networkSync != null)
            {
                _networkSync.RequestOperationState(message);
            }
        }

        /// <summary>A handler changes its operation's state: the master applies the change and gives
        /// the new state to all.</summary>
        public void RequestOperationStateChange(BaseOperationHandler handler, string infoJson)
        {
            var message = JsonHelper.ToJson(new OperationNetworkMessage(handler, infoJson));
            if (_networkSync != null)
            {
                _networkSync.RequestOperationChange(message);
            }
            else
            {
                ApplyOperationChange(JsonHelper.FromJson<OperationNetworkMessage>(message), true);
            }
        }

        private BaseOperationHandler FindHandler(OperationNetworkMessage message)
        {
            IEnumerable<BaseOperationHandler> handlers = string.IsNullOrEmpty(message.EventId)
                ? (State.CurrentOperationHandlers.Value ?? new List<ProcedurePlayerState.OperationHandlerPointer>()).Select(p => p.OperationHandler)
                : State.CurrentEventState.Value?.EnabledEventStates.TryGetValue(message.EventId, out var eventState) == true
                    ? eventState.OperationHandlers
                    : Enumerable.Empty<BaseOperationHandler>();
            return handlers.FirstOrDefault(h => h.Operation.UID == message.OperationUID);
        }

        /// <summary>On the master: applies the changes to the operation's states and sends the new
        /// states to every player.</summary>
        public void ApplyOperationChange(OperationNetworkMessage networkMessage, bool selfInit)
        {
            var handler = FindHandler(networkMessage);
            if (handler == null)
            {
                Debug.Log($"[ProcedurePlayer] No running operation {networkMessage.OperationUID} for a change");
                return;
            }
            var wrappers = JsonConvert.DeserializeObject<List<BaseOperationHandler.OperationInfoWrapper>>(networkMessage.MessageList ?? "[]")
                           ?? new List<BaseOperationHandler.OperationInfoWrapper>();
            var newStates = new List<BaseOperationHandler.OperationInfoWrapper>();
            var operationDone = false;
            foreach (var wrapper in wrappers)
            {
                var funcGroup = handler.GetFuncGroup(wrapper.ChangeType);
                if (funcGroup == null)
                {
                    continue;
                }
                var (newState, done) = funcGroup.ApplyChange(funcGroup.GetState(), wrapper.ChangeOrState, selfInit);
                operationDone |= done;
                newStates.Add(new BaseOperationHandler.OperationInfoWrapper(wrapper.ChangeType, newState));
            }
            networkMessage.MessageList = JsonHelper.ToJson(newStates, false, TypeNameHandling.Auto);
            var stateJson = JsonHelper.ToJson(networkMessage);
            if (_networkSync != null)
            {
                _networkSync.BroadcastAllSetOperationState(stateJson);
            }
            else
            {
                SetOperationState(networkMessage);
            }
            // A change that leaves the operation's state done (a question completed) finishes the operation.
            if (operationDone)
            {
                handler.RequestFinishExternal();
            }
        }

        public void SetOperationState(OperationNetworkMessage networkMessage)
        {
            FindHandler(networkMessage)?.SetAllState(networkMessage.MessageList);
        }

        /// <summary>On the master: the states of the operation a player asked for, or null when it does
        /// not run here.</summary>
        public string GetOperationStateList(OperationNetworkMessage networkMessage)
        {
            return FindHandler(networkMessage)?.GetAllState();
        }

        public void RegisterQuestionAnswer(QuizOperation quiz, bool correct)
        {
            _questionAnswers[quiz.UID ?? quiz.QuestionID ?? quiz.GetHashCode().ToString()] = correct;
            Debug.Log($"[ProcedurePlayer] Question {quiz.QuestionID} answered {(correct ? "correctly" : "wrongly")}");
        }

        #endregion

        #region Playback history

        public void AddPlaybackStep(StateTarget target, string eventConfigurationId, int eventStepIndex)
        {
            _playbackHistory.Add(new PlaybackStep { Target = new StateTarget(target), EventConfigurationId = eventConfigurationId, EventStepIndex = eventStepIndex });
        }

        /// <summary>The next history a player is given comes as a file, not in the message.</summary>
        public void ExpectHistoryAsFile()
        {
            _expectHistoryAsFile = true;
        }

        /// <summary>
        /// Hands the playback history to a player who asked for the procedure's state. It is kept in
        /// a file of the app's temporary storage, whose address goes with the state.
        /// </summary>
        public void SendHistoryAsync(int requestingPlayer, byte[] bytes, string transitionState)
        {
            var path = Path.Combine(Application.temporaryCachePath, "ProcedureHistory", $"{ProcedureId}_{requestingPlayer}_{Guid.NewGuid():N}.json");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, bytes);
            _networkSync?.SendHistoryToPlayer(requestingPlayer, path, transitionState);
        }

        private void ReadPlaybackHistory(string path)
        {
            try
            {
                var history = JsonHelper.FromJson<List<PlaybackStep>>(Encoding.UTF8.GetString(File.ReadAllBytes(path)));
                _playbackHistory.Clear();
                _playbackHistory.AddRange(history ?? new List<PlaybackStep>());
                foreach (var step in _playbackHistory)
                {
                    GotoEventStep(step.EventConfigurationId, step.EventStepIndex, CurrentPlatform);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("[ProcedurePlayer] Could not read the playback history: " + e.Message);
            }
        }

        #endregion
    }
}
