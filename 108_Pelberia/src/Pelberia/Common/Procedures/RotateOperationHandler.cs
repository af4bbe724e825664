/*
 * Drives a procedure step that asks the user to turn a target object by a set number of degrees
 * about one local axis, then settles it at the exact end rotation. Start looks up the target,
 * locks its movement and computes the goal rotation. On VR it attaches pointer, highlight and
 * interaction components whose callbacks feed progress to the step's progress actions and set its
 * ready-to-finish state; on other platforms it hands the step to a press handler instead. Finish
 * removes what Start added and, unless only cleaning up, animates the rest of the turn.
 * SilentExecuteMainBody skips all interaction and snaps the target to the goal rotation.
 */
using System.Threading;
using Synergy.SynergyAppState;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using BelvoTo.Synergy.Common.MRTKIntegration;
using DG.Tweening;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.UI;
using Pelberia.Common;
using Pelberia.Common.Highlighting;
using PlatformType = Synergy.SynergyAppState.PlatformState.Type;
using Pelberia.Common.Multiplayer;
using Pelberia.Common.Multiplayer.Avatars;
using Pelberia.Common.Procedures;
using Pelberia.Common.Setup;
using TMPro;

namespace Pelberia.Common.Procedures
{
    public class RotateOperationHandler : BaseOperationHandler
    {
        public RotateObjectOperation Operation;

        private GameObject _objectToGrab = null;

        private ObjectInteractionHelper _objectInteractionHelper;
        private Highlighter _highlighter = null;
        private HighlightSettings _highlightSettings = null;
        private ProcedurePlayer _procedurePlayer = null;

        private Vector3 _axis = Vector3.zero;

        private Quaternion _startRotation = Quaternion.identity;

        private Quaternion _desiredRotation = Quaternion.identity;

        private float _totalDegrees = default;

        private bool _hoveringTarget = false;

        // If we should delete the grabbable component when this operation ends
        private bool _destroyGrabbable = false;
        /// <summary>
        /// Last fraction reported by the pointer constraint. It is only written by
        /// OnProgressUpdated, which is wired only on VR, so on other platforms it stays 0 and the
        /// finish animation covers the whole turn.
        /// </summary>
        private float _latestProgress;
        private bool _isShortestDistanceRotation;

        /// <summary>
        /// Read from the operation only on the VR path, so it stays false elsewhere; it controls
        /// both the GrabbableUpdated subscription in Start and its removal in Finish.
        /// </summary>
        private bool _mustHoldGrabbable;

        private TransformOperationListener _transformOperationListener = null;

        private InteractivePlacementIndicator _placementIndicator = null;

        /// <summary>
        /// Set only on non-VR; when present, ready-to-finish changes go to it instead of this
        /// handler's own logic.
        /// </summary>
        private PressOperationHandler _fallbackPressOperationHandler;

        private GrabbableController _grabbableController;
        /// <summary>
        /// Filled by SetupProgressActions; each handler gets UpdateProgress calls during
        /// interaction and the finish animation, then a final (1, true).
        /// </summary>
        private List<BaseConfigurationActionHandler> _progressActionHandlers = new List<BaseConfigurationActionHandler>();

        private MRTK_HandPoseOverrider _handPoseOverrider;
        private RotationAxisConstraint _rotationAxisConstraint;
        private MRTK_SimplifiedMoveAxisConstraint _moveAxisConstraint;
        private MRTK_PointerRotationAxisConstraint _pointerRotationAxisConstraint;
        /// <summary>
        /// True between OnInteractionStarted and OnInterActionEnded; progress only counts as
        /// complete while this is set.
        /// </summary>
        private bool _grabbed;

        public RotateOperationHandler(RotateObjectOperation operation) : base(operation)
        {
            Operation = operation;
        }

        public override async Task Start(ProcedurePlayer procedurePlayer, CancellationToken finishQuickly)
        {
            await base.Start(procedurePlayer, finishQuickly);

            // The platform decides the path: VR gets full pointer interaction, anything else falls
            // back to a press.
            var isVR = PlatformSpecificSetup.Instance.PlatformType == PlatformType.VR;

            _procedurePlayer = procedurePlayer;

            // Find which object we should transform.
            _objectToGrab = procedurePlayer.ReferenceManager.GetGameObject(Operation.Target);

            // Without a target nothing can be constrained, so the step logs the target name, or
            // NULL, and requests finish at once.
            if (_objectToGrab == null)
            {
                Debug.LogError("Could not find object to grab " + (Operation.Target ?? "NULL"));
                RequestFinish();
                return;
            }

            // The move constraint is added before any platform split, so it exists on every path
            // that gets past the target lookup and is destroyed in Finish.
            _moveAxisConstraint = _objectToGrab.AddComponent<MRTK_SimplifiedMoveAxisConstraint>();
            _moveAxisConstraint.Setup();

            // Must run before the pointer constraint is set up, because it fills _startRotation
            // and _totalDegrees, which are passed to it.
            CalculateDesiredRotation();

            const float defaultDeadzone = 5;
            // The operation's value wins; a null DeadZone falls back to 5.
            var deadzone = Operation.DeadZone ?? defaultDeadzone;
            
            // Progress handlers are created and invoked here on every platform, before the non-VR
            // branch returns.
            SetupProgressActions(finishQuickly);

            _moveAxisConstraint.ConstraintOnMovement = Microsoft.MixedReality.Toolkit.Utilities.AxisFlags.XAxis
                | Microsoft.MixedReality.Toolkit.Utilities.AxisFlags.YAxis
                | Microsoft.MixedReality.Toolkit.Utilities.AxisFlags.ZAxis;
            _pointerRotationAxisConstraint = _objectToGrab.AddComponent<MRTK_PointerRotationAxisConstraint>();
            // The progress callback is passed only on VR, so elsewhere progress handlers move only
            // during the finish animation; a null RotateMode falls back to Wrist.
            _pointerRotationAxisConstraint.SetupConstraints(
                _startRotation,
                _totalDegrees,
                deadzone,
                Operation.Axis,
                Operation.RotateMode ?? TransformOperation.TransformRotateMode.Wrist,
                isVR ? OnProgressUpdated : null
            );

            // GetComponentInParent also checks the target itself. The check below rejects a
            // controller on the target, while one on a parent is kept for the must-hold logic.
            _grabbableController = _objectToGrab.GetComponentInParent<GrabbableController>();

            if (_objectToGrab.GetComponent<GrabbableController>() != null)
            {
                // This flag makes Finish call ForceDestroy on the controller instead of destroying
                // the VR components.
                _destroyGrabbable = true;
                Debug.LogError("[TransformOperationHandler] Target is marked as grabbable. This does not work with the need for constraints of the TransformOperationHandler.");
                RequestFinish();
                return;
            }

            if (!isVR)
            {
                // The press operation copies UID, target, highlight offset, guidance and context,
                // so the user only presses the target. Its completion callback releases ownership
                // on any interaction helper and requests finish.
                var pressOperation = new PressOperation
                {
                    UID = Operation.UID,
                    Target = Operation.Target,
                    HighlightOffset = Operation.HighlightOffset,
                    GuidanceOverrideSettings = Operation.GuidanceOverrideSettings,
                    Context = Operation.Context
                };
                _fallbackPressOperationHandler = new PressOperationHandler(pressOperation, () =>
                    {
                        _objectInteractionHelper = _objectToGrab.GetComponent<ObjectInteractionHelper>();
                        if (_objectInteractionHelper != null)
                        {
                            _objectInteractionHelper.ChangedOwner(false);
                        }
                        RequestFinish(true);
                    }
                );
                // AutoFinish is passed on to the press handler, and returning here skips all the
                // VR setup below.
                await _fallbackPressOperationHandler.ExecuteStart(procedurePlayer, finishQuickly, AutoFinish);
                return;
            }

            _mustHoldGrabbable = Operation.MustHoldGrabbable ?? false;

            // Subscribes only when holding is required; Finish unsubscribes under the same
            // condition.
            if (_mustHoldGrabbable && _grabbableController != null)
            {
                _grabbableController.GrabbableUpdated += OnGrabbableUpdated;
            }

            // Any Highlighter already on the target is set to block drawing; a separate
            // Highlighter for this step is added below.
            GrabbableHighlighter = _objectToGrab.GetComponent<Highlighter>();

            if (GrabbableHighlighter != null)
            {
                GrabbableHighlighter.UpdateBlockDrawing(true);
            }

            _handPoseOverrider = _objectToGrab.AddComponent<MRTK_HandPoseOverrider>();
            _handPoseOverrider.Setup(HandPose.PushButton, Operation.HandPoseType, new List<HandPose> { HandPose.PushButton });
            
            _highlightSettings = procedurePlayer.HighlightSettings;

            _highlighter = _objectToGrab.AddComponent<Highlighter>();
            var overridenSettings = Operation.GetOverridenSettings(_procedurePlayer.State.Procedure);
            // Socket highlighting is switched off in the settings used for this step's
            // highlighter.
            overridenSettings.ShowHighlightSocket = false;
            _highlighter.SetupSettings(overridenSettings, Operation.HighlightOffset, ProcedureVersioningUtils.SupportsBehaviour(
                ProcedureVersioningUtils.ProcedureBehaviourType.UseBoundsCenterAsHighlightPosition, procedurePlayer));
            
            _placementIndicator = _highlighter.SetupHighlightPlacementIndicator(_highlightSettings, true) as
                InteractivePlacementIndicator;
            // The indicator gets the target transform, the rotation axis and whether Degrees is
            // negative. The `as` cast gives null for any other indicator type, which is why every
            // later use is null-conditional.
            _placementIndicator?.CompleteSetup(true, _objectToGrab.transform, _axis, Operation.Degrees < 0);

            _objectInteractionHelper = _objectToGrab.EnsureComponent<ObjectInteractionHelper>();
            // The grab callbacks drive _grabbed and the pointer constraint, and the hover
            // callbacks set _hoveringTarget and the indicator's hover state.
            _objectInteractionHelper.Setup(procedurePlayer,_objectToGrab, _highlighter,
                _highlightSettings,
                true, false, PressOperation.PressInteractionType.Grab, OnInteractionStarted, OnInterActionEnded,
                () =>
                {
                    _hoveringTarget = true;
                    if (_placementIndicator != null)
                    {
                        _placementIndicator.OnHoverEnter();
                    }
                }, () =>
                {
                    _hoveringTarget = false;
                    if (_placementIndicator != null)
                    {
                        _placementIndicator.OnHoverExit();
                    }
                }
            );

            _highlighter.EnableRegular(_highlightSettings);

            // When holding is required and the grabbable is not yet held, the highlight and near
            // grabbables stay blocked until OnGrabbableUpdated reports a hold.
            if (_grabbableController != null)
            {
                if (!_grabbableController.IsGrabbed)
                {
                    if (_mustHoldGrabbable)
                    {
                        _highlighter.UpdateBlockDrawing(true);
                        _objectInteractionHelper.UpdateNearGrabbablesState(false);
                    }
                }
            }
        }

        /// <summary>
        /// Letting go always withdraws readiness, even if the goal had been reached; the ended
        /// argument is not read.
        /// </summary>
        private void OnInterActionEnded(bool ended)
        {
            _pointerRotationAxisConstraint?.InteractionStopped();
            _grabbed = false;
            
            RequestReadyToFinish(false);
        }

        /// <summary>
        /// Marks the object held, gives the pointer to the rotation constraint and requests network
        /// tracking of the target, which Finish releases.
        /// </summary>
        private void OnInteractionStarted(IMixedRealityPointer pointer)
        {
            _grabbed = true;
            _pointerRotationAxisConstraint?.SetActivePointer(pointer);
            NetworkRegistry.Instance.RequestTracking(_procedurePlayer.ProcedureId, Operation.Target);
        }

        /// <summary>
        /// Starts from the current local rotation on every call, so calling it after the object has
        /// moved shifts the goal.
        /// </summary>
        private void CalculateDesiredRotation()
        {
            _startRotation = _objectToGrab.transform.localRotation;
            _isShortestDistanceRotation = Operation.IsShortestDistanceRotation ?? true;

            _desiredRotation = _startRotation;

            var degrees = Operation.Degrees;

            // Any axis value other than X, Y or Z throws.
            _axis = Operation.Axis switch
            {
                TransformOperation.TransformAxis.X => Vector3.right,
                TransformOperation.TransformAxis.Y => Vector3.up,
                TransformOperation.TransformAxis.Z => Vector3.forward,
                _ => throw new ArgumentOutOfRangeException()
            };

            // Right-multiplying applies the turn about the object's own local axis. Example: Axis
            // Y and Degrees 90 give the start rotation plus a quarter turn about local up, and
            // _totalDegrees holds 90 with its sign.
            _desiredRotation = _startRotation * Quaternion.AngleAxis(degrees, _axis);
            _totalDegrees = degrees;
        }

        private void SetupProgressActions(CancellationToken finishQuickly)
        {
            if (Operation.OnProgressActions == null)
                return;

            foreach (var action in Operation.OnProgressActions)
            {
                // Each handler is built by reflection from the action's handler type, with the
                // action passed as the constructor argument.
                var handler =
                    Activator.CreateInstance(action.GetHandler(), action) as BaseConfigurationActionHandler;

                if (handler == null)
                {
                    Debug.LogError($"[{nameof(TransformOperation)}] Failed to create BaseConfigurationActionHandler instance for {action.Type}");
                    continue;
                }

                // An action that cannot progress is kept only if it defines OnProgressFireValue;
                // otherwise it is logged and skipped.
                if (!action.CanProgress && !action.OnProgressFireValue.HasValue)
                {
                    Debug.LogError(
                        $"[TransformOperation] Operation contains OnProgressActions that do not support progress and does not have a OnProgressFireValue property");
                    continue;
                }

                handler.UseProgress = true;
                // Each handler is invoked once here with UseProgress set, and is then driven
                // through UpdateProgress.
                handler.Invoke(_procedurePlayer, finishQuickly);
                _progressActionHandlers.Add(handler);
            }
        }

        public override void OnReadyToFinishChanged(bool ready, bool allReady)
        {
            // On non-VR the press handler owns the finish state, so the change is forwarded and
            // nothing else runs.
            if (_fallbackPressOperationHandler != null)
            {
                _fallbackPressOperationHandler.OnReadyToFinishChanged(ready, allReady);
                return;
            }

            base.OnReadyToFinishChanged(ready, allReady);

            // A null highlighter means the VR setup never reached it, so there is no indicator to
            // update.
            if (_highlighter == null)
            {
                return;
            }
			
            _placementIndicator?.SetCompletion(ready);
        }

        /// <summary>
        /// Highlight drawing is blocked while the grabbable is not held. When it is held but the
        /// pointer is not hovering the target, the indicator is put into its hover-exit state.
        /// </summary>
        private void OnGrabbableUpdated(bool held, IMixedRealityPointer pointer)
        {
            _highlighter.UpdateBlockDrawing(!held);
            _placementIndicator?.Show();
            _objectInteractionHelper?.UpdateNearGrabbablesState(held);

            if (held && !_hoveringTarget)
            {
                _placementIndicator?.OnHoverExit();
            }
        }

        /// <summary>
        /// Tears down in order: the indicator circle, ownership, fallback cleanup, highlight,
        /// constraints, event and tracking. Then it either force-destroys the grabbable or, on VR,
        /// removes the interaction components, and finally the move constraint before the settle
        /// animation.
        /// </summary>
        public override async Task Finish(PlatformType platform, bool onlyCleanup, CancellationToken cancellationToken)
        {
            if (_placementIndicator != null)
            {
                _placementIndicator.ShowCircleIndicator = false;
            }

            _objectInteractionHelper?.ChangedOwner(false);
            _fallbackPressOperationHandler?.CleanUp(onlyCleanup);
            _highlighter?.DisableAll();

            Debug.Log(" Operation Target Transform Release " + Operation.Target);

            if (_pointerRotationAxisConstraint != null)
            {
                UnityEngine.Object.Destroy(_pointerRotationAxisConstraint);
            }

            if (_transformOperationListener != null)
            {
                UnityEngine.Object.Destroy(_transformOperationListener);
            }

            if (_mustHoldGrabbable && _grabbableController != null)
            {
                _grabbableController.GrabbableUpdated -= OnGrabbableUpdated;
            }

            NetworkRegistry.Instance.ReleaseTracking(_procedurePlayer.ProcedureId, Operation.Target);
            if (_destroyGrabbable)
            {
                _grabbableController.ForceDestroy();
            }
            else if (PlatformSpecificSetup.Instance.PlatformType == PlatformType.VR)
            {
                UnityEngine.Object.Destroy(_objectInteractionHelper);
                UnityEngine.Object.Destroy(_highlighter);
                UnityEngine.Object.Destroy(_handPoseOverrider);
            }

            UnityEngine.Object.Destroy(_moveAxisConstraint);
            
            if (_rotationAxisConstraint != null)
            {
                UnityEngine.Object.Destroy(_rotationAxisConstraint);
            }

            // Cleanup-only finishes skip the settle animation and leave the object at its current
            // rotation.
            if (!onlyCleanup)
            {
                await AnimateTransform(platform, cancellationToken);
            }

            Debug.Log(" Operation Target " + Operation.Target + " Transform Destroy " + cancellationToken.IsCancellationRequested);

            await base.Finish(platform, onlyCleanup, cancellationToken);
        }

        private async Task AnimateTransform(PlatformType platform, CancellationToken cancellationToken)
        {
            // Duration is 0 for Quick auto-play and otherwise DeadZoneDuration or 0.25. With no
            // auto-play on non-VR, NonVRCompletionDuration or 1 overrides both.
            float duration;
            bool isVR = platform == PlatformType.VR;

            // The animation plays out instantly when auto-playing quickly.
            if (_procedurePlayer.IsAutoPlaying != ProcedurePlayer.AutoPlayMode.Quick)
            {
                duration = Operation.DeadZoneDuration ?? 0.25f;
            }
            else
            {
                duration = 0f;
            }

            if (_procedurePlayer.IsAutoPlaying == ProcedurePlayer.AutoPlayMode.None && !isVR)
            {
                duration = Operation.NonVRCompletionDuration ?? 1f;
            }

            var finishConfiguration = new TransformConfigurationAction
            {
                Rotation = _desiredRotation.eulerAngles,
                IsShortestDistanceRotation = _isShortestDistanceRotation,
                Duration = duration
            };
            
            bool done = false;
            float time = 0;

            if (_objectToGrab == null)
            {
                return;
            }

            // Only the unreached share of the turn is animated. Example: _latestProgress 0.4 and
            // _totalDegrees 90 give (1 − 0.4) × 90 = 54 degrees; progress above 1 clamps to 0
            // degrees remaining.
            float remainingDegrees = Mathf.Clamp01(1 - _latestProgress) * _totalDegrees;
            // The parent serves as the reference object, and the completion callback sets done,
            // which ends the loop below.
            RotationController.Setup(_objectToGrab, _objectToGrab.transform.parent.gameObject, _desiredRotation, _axis, remainingDegrees, finishConfiguration, _procedurePlayer, cancellationToken, () =>
            {
                done = true;
            });

            while (!done && !cancellationToken.IsCancellationRequested)
            {
                time += Time.deltaTime;
                // Example: starting from 0.4 with duration 0.25, after 0.1 s t is 0.4, giving 0.4
                // + 0.6 × 0.4 = 0.64. Lerp clamps t, so once time passes duration the handlers
                // stay at 1.
                var progress = Mathf.Lerp(_latestProgress, 1, time / duration);
                foreach (var handler in _progressActionHandlers)
                {
                    handler.UpdateProgress(progress, false);
                }

                await Task.Yield();
            }

            // Handlers always get a final 1 with true once the loop exits, including when it
            // stopped on cancellation.
            foreach (var handler in _progressActionHandlers)
            {
                handler.UpdateProgress(1, true);
            }
        }
        
        /// <summary>
        /// Pointer constraint callback, VR only. It stores and forwards progress and reports ready
        /// only when the destination is reached while grabbed; any other update withdraws
        /// readiness.
        /// </summary>
        private void OnProgressUpdated(float progress, bool destinationReached)
        {
            _latestProgress = progress;
            foreach (var handler in _progressActionHandlers)
            {
                handler.UpdateProgress(progress, false);
            }
            
            if (destinationReached && _grabbed)
            {
                RequestReadyToFinish(true);
            }
            else
            {
                RequestReadyToFinish(false);
            }
        }

        /// <summary>
        /// Non-interactive path. It records a RevertTransform rollback before changing anything,
        /// flags transforms as changed, then snaps the local rotation to the goal computed from the
        /// current rotation.
        /// </summary>
        public override void SilentExecuteMainBody(ProcedurePlayer player)
        {
            var record = player.History.GetOperationRecord(Operation, true);
            _objectToGrab = player.ReferenceManager.GetGameObject(Operation.Target, true);
            
            if (_objectToGrab == null)
            {
                return;
            }

            record.RollbackActions.Add(new RevertTransform(_objectToGrab.transform));
            
            player.TransformsChanged = true;
            
            CalculateDesiredRotation();
            _objectToGrab.transform.localRotation = _desiredRotation;
        }
    }
}
