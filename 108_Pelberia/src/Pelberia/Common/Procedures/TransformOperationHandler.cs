/*
 * Drives a single procedure step in which the user must move or rotate a target object along one
 * axis by a set distance or angle. Start resolves the target, adds the constraint components, and
 * computes the goal pose. On platforms other than VR it hands the step to a press handler. On VR
 * it adds highlighting, a hand pose and grab callbacks, and progress from the constraint or
 * listener flows into OnProgressUpdated and the progress action handlers. Finish removes what
 * Start added, then animates the object to the goal pose unless only cleaning up.
 * SilentExecuteMainBody jumps straight to that pose and records a rollback.
 */
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.Utilities;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Common.Highlighting;
using Pelberia.Common.Multiplayer.Avatars;
using Pelberia.Common.Procedures;
using Pelberia.Common.Setup;
using Synergy.SynergyAppState;
using UnityEngine;
using BelvoTo.Synergy.Common.MRTKIntegration;

namespace Pelberia.Common.Procedures
{
    public class TransformOperationHandler : BaseOperationHandler
    {
        public TransformOperation Operation;

        /// <summary>
        /// Resolved from Operation.Target in Start or SilentExecuteMainBody; every component this
        /// handler adds is attached to this object.
        /// </summary>
        private GameObject _objectToGrab;
        private ObjectInteractionHelper _objectInteractionHelper;
        private Highlighter _highlighter;
        private HighlightSettings _highlightSettings;
        private ProcedurePlayer _procedurePlayer;
        /// <summary>
        /// Only created in Move mode; in rotate mode the pointer rotation constraint reports
        /// progress instead.
        /// </summary>
        private TransformOperationListener _transformOperationListener;

        /// <summary>
        /// Goal pose computed by GetPositionAndRotation as the start local position and euler
        /// angles plus Operation.Distance along the chosen axis; AnimateTransform and
        /// SilentExecuteMainBody both move the object to it.
        /// </summary>
        private Vector3 _desiredPosition;
        private Vector3 _desiredRotation;
        /// <summary>
        /// Same value as Operation.Distance in rotate mode, read as degrees by the pointer rotation
        /// constraint; it is left unset in Move mode.
        /// </summary>
        private float _desiredRotationAngle;

        /// <summary>
        /// Last progress reported by the user's interaction, so the finishing animation can
        /// continue from that point instead of restarting at 0.
        /// </summary>
        private float _latestProgress;
        /// <summary>
        /// Non-null only on platforms other than VR, where a simple press stands in for the
        /// grab-and-move interaction.
        /// </summary>
        private PressOperationHandler _fallbackPressOperationHandler;

        private MRTK_SimplifiedMoveAxisConstraint _moveAxisConstraint;
        private RotationAxisConstraint _rotationAxisConstraint;
        private MRTK_PointerRotationAxisConstraint _pointerRotationAxisConstraint;
        private MRTK_HandPoseOverrider _handPoseOverrider;
        private InteractivePlacementIndicator _placementIndicator;
        private bool _isShortestDistanceRotation;

        /// <summary>
        /// True when the step requires the grabbable parent to be held before highlighting and
        /// near-grab interaction are enabled.
        /// </summary>
        private bool _mustHoldGrabbable;
        private GrabbableController _grabbableController;
        /// <summary>
        /// Tracks pointer hover so OnGrabbableUpdated can drop the placement indicator's hover look
        /// when the grabbable is picked up while not hovering.
        /// </summary>
        private bool _hoveringTarget;

        /// <summary>
        /// Set when the target itself carries a GrabbableController; Finish then calls ForceDestroy
        /// on that controller instead of destroying the VR-only components.
        /// </summary>
        private bool _destroyGrabbable;

        /// <summary>
        /// Filled by SetupProgressActions; every progress report from the interaction and the
        /// finishing animation is pushed to each handler in this list.
        /// </summary>
        private List<BaseConfigurationActionHandler> _progressActionHandlers = new List<BaseConfigurationActionHandler>();

        public TransformOperationHandler(TransformOperation operation) : base(operation)
        {
            Operation = operation;
        }

        public override async Task Start(ProcedurePlayer procedurePlayer, CancellationToken finishQuickly)
        {
            await base.Start(procedurePlayer, finishQuickly);
            _procedurePlayer = procedurePlayer;
            // A missing target ends the step unsuccessfully before any component is added, so
            // Finish has no component of its own to remove.
            _objectToGrab = procedurePlayer.ReferenceManager.GetGameObject(Operation.Target);
            if (_objectToGrab == null)
            {
                Debug.LogError($"Could not find object to grab {Operation.Target ?? "NULL"}");
                RequestFinish(false);
                return;
            }

            // The move constraint is added in both modes: it limits movement to one axis in Move
            // mode and locks all three axes in rotate mode.
            _moveAxisConstraint = _objectToGrab.AddComponent<MRTK_SimplifiedMoveAxisConstraint>();
            _moveAxisConstraint.Setup();

            // Read Operation
            GetPositionAndRotation(out var startPosition, out var startRotation, out var axis, out AxisFlags constrainedAxes, out var moveTransformMode);
            var deadZone = Operation.DeadZone ?? 0.05f;
            var maxAngle = Operation.DeadZone ?? 5f;

            // Progress handlers must exist before the listener or rotation constraint is set up,
            // because those call OnProgressUpdated, which walks _progressActionHandlers.
            SetupProgressActions(finishQuickly);

            if (moveTransformMode)
            {
                _moveAxisConstraint.ConstraintOnMovement = constrainedAxes;

                // We still need to setup the rotation constraint in this case, since the original script is
                // still on the object (as we only changed its position componenet), and we need to prevent 
                // the object from rotating
                _rotationAxisConstraint = _objectToGrab.AddComponent<RotationAxisConstraint>();
                _rotationAxisConstraint.ConstraintOnRotation = AxisFlags.XAxis | AxisFlags.YAxis | AxisFlags.ZAxis;

                _transformOperationListener = _objectToGrab.AddComponent<TransformOperationListener>();
                // The listener compares the object's movement from startPosition toward
                // _desiredPosition, with deadZone as tolerance, and reports progress through
                // OnProgressUpdated.
                _transformOperationListener.StartListen(startPosition, _desiredPosition, Operation.Distance,
                    deadZone, Operation.Axis, OnProgressUpdated);
            }
            else
            {
                _moveAxisConstraint.ConstraintOnMovement = AxisFlags.XAxis | AxisFlags.YAxis | AxisFlags.ZAxis;
                _pointerRotationAxisConstraint = _objectToGrab.AddComponent<MRTK_PointerRotationAxisConstraint>();
                // GetValueOrDefault gives the enum's default value when RotateMode is not set.
                var ownerType = Operation.RotateMode.GetValueOrDefault();
                _pointerRotationAxisConstraint.SetupConstraints(startRotation, _desiredRotationAngle, maxAngle, Operation.Axis, ownerType, OnProgressUpdated);
            }

            // GetComponentInParent also checks the target itself, so this finds a controller on
            // the target or on any ancestor.
            _grabbableController = _objectToGrab.GetComponentInParent<GrabbableController>();

            // A grabbable on the target itself, not on an ancestor, ends the step at once as a
            // success; Finish then force-destroys that grabbable.
            if (_objectToGrab.GetComponent<GrabbableController>())
            {
                _destroyGrabbable = true;
                Debug.LogError("[TransformOperationHandler] Target is marked as grabbable. This does not work with the need for constraints of the TransformOperationHandler.");
                RequestFinish(true);
                return;
            }

            // Platforms other than VR get a press interaction with the same target, highlight
            // offset and guidance settings; pressing finishes this step successfully, and the
            // VR-only setup below is skipped.
            if (PlatformSpecificSetup.Instance.PlatformType != PlatformState.Type.VR)
            {
                var pressOperation = new PressOperation()
                {
                    UID = Operation.UID,
                    Target = Operation.Target,
                    HighlightOffset = Operation.HighlightOffset,
                    GuidanceOverrideSettings = Operation.GuidanceOverrideSettings,
                    Context = Operation.Context,
                };
                _fallbackPressOperationHandler = new PressOperationHandler(pressOperation, (() => RequestFinish(true)), null);
                await _fallbackPressOperationHandler.ExecuteStart(procedurePlayer, finishQuickly, AutoFinish);
                return;
            }

            _mustHoldGrabbable = Operation.MustHoldGrabbable == true;
            if (_mustHoldGrabbable && _grabbableController != null)
            {
                // Unsubscribed in Finish under the same condition, so the subscribe and
                // unsubscribe stay paired.
                _grabbableController.GrabbableUpdated += OnGrabbableUpdated;
            }
            // Blocks drawing on any highlighter already on the target, so the Highlighter added
            // below is the only one drawn during the step.
            GrabbableHighlighter = _objectToGrab.GetComponent<Highlighter>();
            if (GrabbableHighlighter != null)
            {
                GrabbableHighlighter.UpdateBlockDrawing(true);
            }

            _handPoseOverrider = _objectToGrab.AddComponent<MRTK_HandPoseOverrider>();
            _handPoseOverrider.Setup(HandPose.RightHandPointing, Operation.HandPoseType, new List<HandPose>() { HandPose.RightHandPointing });

            _highlightSettings = procedurePlayer.HighlightSettings;

            _highlighter = _objectToGrab.AddComponent<Highlighter>();
            var overridenSettings = Operation.GetOverridenSettings(_procedurePlayer.State.Procedure);
            // The socket highlight is switched off for this step, whatever the operation's
            // overrides say.
            overridenSettings.ShowHighlightSocket = false;
            _highlighter.SetupSettings(overridenSettings, Operation.HighlightOffset,
                ProcedureVersioningUtils.SupportsBehaviour(ProcedureVersioningUtils.ProcedureBehaviourType
                    .UseBoundsCenterAsHighlightPosition, procedurePlayer));
            _placementIndicator = _highlighter.SetupHighlightPlacementIndicator(_highlightSettings, true) as InteractivePlacementIndicator;
            // The last argument is true when Distance is negative, i.e. the goal lies in the
            // negative direction of the axis.
            _placementIndicator?.CompleteSetup(!moveTransformMode, _objectToGrab.transform, axis, Operation.Distance < 0);

            _objectInteractionHelper = _objectToGrab.EnsureComponent<ObjectInteractionHelper>();
            // The grab callback passes the active pointer to the rotation constraint (when it
            // exists) and asks the network registry to track the target; release stops the
            // rotation interaction; hover enter and exit update _hoveringTarget and the placement
            // indicator.
            _objectInteractionHelper.Setup(_procedurePlayer, _objectToGrab, _highlighter, _highlightSettings,
                true, false, PressOperation.PressInteractionType.Grab, (pointer =>
                {
                    _pointerRotationAxisConstraint?.SetActivePointer(pointer);
                    NetworkRegistry.Instance.RequestTracking(procedurePlayer.ProcedureId, Operation.Target);  // Track any grab
                }), _ =>
                {
                    _pointerRotationAxisConstraint?.InteractionStopped();
                }, () =>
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
                });
            
            _highlighter.EnableRegular(_highlightSettings);
            
            // When the step requires holding a grabbable that is not yet held, highlighting and
            // near-grab stay off until OnGrabbableUpdated reports it as held.
            if (_grabbableController != null && !_grabbableController.IsGrabbed && _mustHoldGrabbable)
            {
                _highlighter.UpdateBlockDrawing(true);
                _objectInteractionHelper.UpdateNearGrabbablesState(false);
            }
        }

        /// <summary>
        /// Reads the current local pose as the start and adds Operation.Distance along one axis to
        /// get the goal. Example: axis Y, Move mode, Distance 0.2, start (1, 0, 0) gives a goal of
        /// (1, 0.2, 0) and constrains X and Z. In rotate mode, Distance 90 adds 90 to the Y euler
        /// angle and sets _desiredRotationAngle to 90.
        /// </summary>
        private void GetPositionAndRotation(out Vector3 startPosition, out Quaternion startRotation, out Vector3 axis, out AxisFlags constrainedAxes, out bool moveTransformMode)
        {
            startPosition = _objectToGrab.transform.localPosition;
            startRotation = _objectToGrab.transform.localRotation;
            moveTransformMode = Operation.Mode == TransformOperation.TransformMode.Move;

            // Defaults to true when the operation does not set it; AnimateTransform passes it on
            // to the transform animation.
            _isShortestDistanceRotation = Operation.IsShortestDistanceRotation ?? true;

            _desiredPosition = startPosition;
            _desiredRotation = startRotation.eulerAngles;

            switch (Operation.Axis)
            {
                case TransformOperation.TransformAxis.X:
                    constrainedAxes = AxisFlags.YAxis | AxisFlags.ZAxis;
                    axis = Vector3.right;
                    if (moveTransformMode)
                    {
                        _desiredPosition += Vector3.right * Operation.Distance;
                    }
                    else
                    {
                        _desiredRotation += Vector3.right * Operation.Distance;
                        _desiredRotationAngle = Operation.Distance;
                    }
                    break;
                case TransformOperation.TransformAxis.Y:
                    constrainedAxes = AxisFlags.XAxis | AxisFlags.ZAxis;
                    axis = Vector3.up;
                    if (moveTransformMode)
                    {
                        _desiredPosition += Vector3.up * Operation.Distance;
                    }
                    else
                    {
                        _desiredRotation += Vector3.up * Operation.Distance;
                        _desiredRotationAngle = Operation.Distance;
                    }
                    break;
                case TransformOperation.TransformAxis.Z:
                // Any axis value other than X or Y is treated as Z.
                default:
                    constrainedAxes = AxisFlags.XAxis | AxisFlags.YAxis;
                    axis = Vector3.forward;
                    if (moveTransformMode)
                    {
                        _desiredPosition += Vector3.forward * Operation.Distance;
                    }
                    else
                    {
                        _desiredRotation += Vector3.forward * Operation.Distance;
                        _desiredRotationAngle = Operation.Distance;
                    }
                    break;
            }
        }

        /// <summary>
        /// Creates one handler per configured progress action, passing the action to the handler's
        /// constructor. An action is skipped, with a logged error, when no handler can be created
        /// or when the action neither supports progress nor has an OnProgressFireValue. Each
        /// accepted handler is put in progress mode and invoked before it is stored.
        /// </summary>
        private void SetupProgressActions(CancellationToken finishQuickly)
        {
            if (Operation.OnProgressActions == null)
            {
                return;
            }

            foreach (var action in Operation.OnProgressActions)
            {
                var handler = Activator.CreateInstance(action.GetHandler(), action) as BaseConfigurationActionHandler;
                if (handler == null)
                {
                    Debug.LogError($"[{nameof(TransformOperation)}] Failed to create {nameof(BaseConfigurationActionHandler)} instance for {action.Type}");
                    continue;
                }
                if (!action.CanProgress && !action.OnProgressFireValue.HasValue)
                {
                    Debug.LogError($"[{nameof(TransformOperation)}] Operation contains {nameof(Operation.OnProgressActions)} that do not support progress and does not have a {nameof(ConfigurationAction.OnProgressFireValue)} property");
                    continue;
                }

                handler.UseProgress = true;
                handler.Invoke(_procedurePlayer, finishQuickly);
                _progressActionHandlers.Add(handler);
            }
        }

        /// <summary>
        /// While the grabbable is not held, highlight drawing stays blocked and near-grab is off.
        /// Picking it up enables both and shows the indicator, and drops the hover state unless the
        /// pointer is already over the target.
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

        public override async Task Finish(PlatformState.Type platform, bool onlyCleanup, CancellationToken cancellationToken)
        {
            // The fallback press handler, the highlighter and the tracking release are all handled
            // here. The components this handler added are removed before the finishing animation
            // below runs.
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

            // A target that carries its own grabbable is force-destroyed through that controller.
            // The interaction helper, highlighter and hand pose overrider exist only on VR,
            // because Start returns before adding them elsewhere.
            if (_destroyGrabbable)
            {
                _grabbableController.ForceDestroy();
            }
            else if (PlatformSpecificSetup.Instance.PlatformType == PlatformState.Type.VR)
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

            if (!onlyCleanup)
            {
                // onlyCleanup skips the animation, so the object stays wherever the user left it.
                await AnimateTransform(platform, cancellationToken);
            }

            Debug.Log(" Operation Target " + Operation.Target + " Transform Destroy " + cancellationToken.IsCancellationRequested);

            await base.Finish(platform, onlyCleanup, cancellationToken);
        }

        /// <summary>
        /// Moves the object to the goal pose with TransformController and meanwhile raises progress
        /// from _latestProgress to 1 over the duration. Example: latest progress 0.4 and a duration
        /// of 2 give 0.7 after 1 second. Lerp clamps its factor, so a zero duration goes straight
        /// to 1. Handlers always get a final (1, true) call, even when the animation is cancelled.
        /// </summary>
        private async Task AnimateTransform(PlatformState.Type platform, CancellationToken cancellationToken)
        {
            // The autoplay speed is the duration by default. Outside VR with autoplay off,
            // NonVRCompletionDuration is used instead, or 1 if it is not set.
            var duration = _procedurePlayer.CurrentAutoPlaySpeed;
            if (_procedurePlayer.IsAutoPlaying == ProcedurePlayer.AutoPlayMode.Off && platform != PlatformState.Type.VR)
            {
                duration = Operation.NonVRCompletionDuration ?? 1;
            }

            TransformConfigurationAction configurationAction = new TransformConfigurationAction()
            {
                Position = _desiredPosition,
                Rotation = _desiredRotation,
                IsShortestDistanceRotation = _isShortestDistanceRotation,
                Duration = duration
            };

            var done = false;
            var time = 0f;

            if (_objectToGrab == null)
            {
                return;
            }

            var parent = _objectToGrab.transform.parent.gameObject;
            // The last callback sets done, which ends the loop below; cancellation also ends it.
            TransformController.Setup(_objectToGrab, parent, configurationAction, _procedurePlayer, cancellationToken, false, (() => done = true));

            while (!done && !cancellationToken.IsCancellationRequested)
            {
                time += Time.deltaTime;
                var progress = Mathf.Lerp(_latestProgress, 1f, time / duration);

                foreach (var actionHandler in _progressActionHandlers)
                {
                    actionHandler.UpdateProgress(progress, false);
                }
                // Yields once per loop pass so the loop keeps pace with Time.deltaTime instead of
                // blocking the frame.
                await Task.Yield();
            }

            foreach (var actionHandler in _progressActionHandlers)
            {
                actionHandler.UpdateProgress(1, true);
            }
        }

        /// <summary>
        /// Called by the move listener or the rotation constraint. It records the latest progress
        /// and forwards it to every progress handler. When the goal is reached it hides the circle
        /// indicator, releases ownership through the interaction helper and asks for a successful
        /// finish.
        /// </summary>
        private void OnProgressUpdated(float progress, bool destinationReached)
        {
            _latestProgress = progress;
            foreach (var actionHandler in _progressActionHandlers)
            {
                actionHandler.UpdateProgress(progress, false);
            }

            if (destinationReached)
            {
                if (_placementIndicator != null)
                {
                    _placementIndicator.ShowCircleIndicator = false;
                }

                _objectInteractionHelper?.ChangedOwner(false);
                RequestFinish(true);
            }
        }

        /// <summary>
        /// Applies the step's result without any interaction, e.g. when skipping through a
        /// procedure. It records a RevertTransform before changing the transform, so a rollback
        /// restores the previous pose. The target is then set directly to the computed goal local
        /// position and euler angles.
        /// </summary>
        public override void SilentExecuteMainBody(ProcedurePlayer player)
        {
            var record = player.History.GetOperationRecord(Operation);

            _objectToGrab = player.ReferenceManager.GetGameObject(Operation.Target, true);
            if (_objectToGrab == null)
            {
                return;
            }

            record.RollbackActions.Add(new RevertTransform(_objectToGrab.transform));

            // Tells the player that transforms were changed outside normal interaction.
            player.TransformsChanged = true;

            GetPositionAndRotation(out _, out _, out _, out _, out bool moveTransformMode);
            Transform grabbedTransform = _objectToGrab.transform;
            grabbedTransform.localPosition = _desiredPosition;
            grabbedTransform.localEulerAngles = _desiredRotation;
        }
    }
}
