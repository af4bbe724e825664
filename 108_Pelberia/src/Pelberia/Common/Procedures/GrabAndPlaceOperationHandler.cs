/*
 * Drives a grab-and-place step. Start resolves the target object, builds a socket placeholder
 * under the destination parent, and adds highlighting, a rigidbody if none exists, a grab
 * constraint and an interaction helper, then wires their callbacks back into this handler. Grab,
 * hover and release events update the hover flags and the ready state. UpdateHighlight then
 * recomputes which highlight modes show. Socket hovers that arrive before the interaction helper
 * exists are remembered and replayed once it does. Finish removes what Start added and, unless
 * only cleaning up, animates the object into place; SilentExecuteMainBody moves it directly and
 * records a rollback.
 */
using Photon.Pun;
using Pelberia.Common.Highlighting;
using Pelberia.Common.Procedures.HandEmulation;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Input;
using UnityEngine;
using static UnityEngine.Object;
using BelvoTo.Synergy.Common.MRTKIntegration;
using Pelberia.Common.Setup;
using static Pelberia.Common.Procedures.PressOperation;

namespace Pelberia.Common.Procedures
{
    public class GrabAndPlaceOperationHandler : BaseOperationHandler
    {
        /// <summary>
        /// Layer given to the created socket object; NameToLayer resolves it by name at runtime.
        /// </summary>
        private const string SocketLayer = "ProcedureSocket";

        public GrabAndPlaceOperation Operation;

        private ObjectInteractionHelper _objectInteractionHelper;

        private Highlighter _highlighter;
        private Rigidbody _rigidbody;
        /// <summary>
        /// True only when Start added the Rigidbody, so Finish destroys that body and leaves one
        /// the object already had.
        /// </summary>
        private bool _addedRigidbody;
        private Socket _socket;
        private HighlightSettings _highlightSettings;
        /// <summary>
        /// Set by the socket's own hover callbacks, unlike _hoveringTarget below, which follows the
        /// interaction helper's hover enter and exit; the two come from different sources.
        /// </summary>
        private bool _hoveringSocket;
        private GameObject _socketObject;
        /// <summary>
        /// Empty transform under the socket parent that holds the target pose; the socket object is
        /// its child and the grabbed object homes toward it.
        /// </summary>
        private Transform _socketPlaceHolder;
        private GameObject _objectToGrab;
        private BelvoTo.Synergy.Common.MRTKIntegration.OffsetTransformConstraint _offsetTransformConstraint;
        private HandEmulator _handEmulator;

        /// <summary>
        /// Cached ReleaseAnywhere: socket hovers are ignored, and any normal release marks the step
        /// ready.
        /// </summary>
        private bool _releaseAny;
        /// <summary>
        /// Set when the socket reports a hover before _objectInteractionHelper exists; Start
        /// replays that hover after the helper is set up.
        /// </summary>
        private bool _rememberEnterEvent = false;
        /// <summary>
        /// Can only be true on Quest, and only when the operation asks for it; a release then
        /// counts only while the grabbable controller is still grabbed.
        /// </summary>
        private bool _mustHoldGrabbable;
        private GrabbableController _grabbableController;
        private InteractivePlacementIndicator _placementIndicator;
        private bool _hoveringTarget;

        public GrabAndPlaceOperationHandler(GrabAndPlaceOperation operation) : base(operation)
        {
            this.Operation = operation;
        }

        public override async Task Start(ProcedurePlayer procedurePlayer, CancellationToken finishQuickly)
        {
            await base.Start(procedurePlayer, finishQuickly);

            bool isQuest = PlatformSpecificSetup.Instance.PlatformType == Synergy.SynergyAppState.PlatformState.Type.Quest;

            _releaseAny = Operation?.ReleaseAnywhere ?? false;
            // A missing target ends the step as failed before any component is added.
            _objectToGrab = procedurePlayer.ReferenceManager.GetGameObject(Operation.Target);

            if (_objectToGrab == null)
            {
                Debug.LogError("[GrabAndPlaceOperationHandler] Failed to find target " + (Operation.Target ?? "NULL"));
                RequestFinish(false);
                return;
            }

            _mustHoldGrabbable = isQuest && (Operation.MustHoldGrabbable ?? false);
            // Captures a Highlighter already on the target before this handler adds its own below;
            // DisplaySystemInfoIfRequired blocks drawing on this earlier one.
            GrabbableHighlighter = _objectToGrab.GetComponent<Highlighter>();

            Vector3? position = Operation.Position;
            Vector3? rotation = Operation.Rotation;
            bool isSocketParentNew = false;
            GameObject socketParent;
            // Original-position mode takes parent, position and rotation from the recorded start
            // pose. Both values are then set, so the fill-in from the object's current pose
            // further down does nothing.
            if (Operation.PlaceAtOriginalPosition ?? false)
            {
                var startPosition = procedurePlayer.ReferenceManager.GetStartPosition(Operation.Target);
                if (startPosition == null)
                {
                    Debug.LogError("[GrabAndPlaceOperationHandler] Failed to find original position");
                    RequestFinish(false);
                    return;
                }

                socketParent = startPosition.Parent.gameObject;
                position = startPosition.Position;
                rotation = startPosition.Rotation.eulerAngles;

                // Here the controller may sit on the object or on any ancestor, so
                // GetComponentInParent is used directly.
                _grabbableController = _objectToGrab.GetComponentInParent<GrabbableController>();
            } else {
                // The controller is looked up on the object itself first, then on the socket
                // parent and its ancestors; socketParent may be null, hence the null-conditional.
                socketParent = GetSocketParent(procedurePlayer, _objectToGrab.transform, out isSocketParentNew);
                _grabbableController = _objectToGrab.GetComponent<GrabbableController>();
                if (_grabbableController == null)
                {
                    _grabbableController = socketParent?.GetComponentInParent<GrabbableController>();
                }
            }

            // The subscription needs both conditions; Finish removes it under the same pair of
            // conditions.
            if (_mustHoldGrabbable && _grabbableController != null)
            {
                _grabbableController.GrabbableUpdated += OnGrabbableUpdated;
            }

            _highlightSettings = procedurePlayer.HighlightSettings;
            _highlighter = _objectToGrab.AddComponent<Highlighter>();
            bool updateOnBoundsCenter = ProcedureVersioningUtils.SupportsBehaviour(ProcedureVersioningUtils.ProcedureBehaviourType.UseBoundsCenterAsHighlightPosition, procedurePlayer);
            _highlighter.SetupSettings(Operation.GetOverridenSettings(procedurePlayer.State.Procedure), Operation.HighlightOffset, updateOnBoundsCenter);

            // ActionOnHoverStart is handed to Socket.Setup below, and any hover it reports before
            // the interaction helper exists sets this flag for the replay further down.
            _rememberEnterEvent = false;

            // When no socket parent resolves, no placeholder or socket is created, and _socket
            // stays null for the rest of the handler.
            if (socketParent != null)
            {
                _socketPlaceHolder = new GameObject(_objectToGrab.name + "-socket-Parent").transform;
                _socketPlaceHolder.SetParent(socketParent.transform, false);
                // localScale is computed by Div from the object's lossyScale and the socket
                // parent's lossyScale as they are at this moment.
                _socketPlaceHolder.localScale = _objectToGrab.transform.lossyScale.Div(socketParent.transform.lossyScale);

                // If the parent is not a newly resolved Destination, a missing position or
                // rotation comes from the object's current world pose. The placeholder is moved
                // there and its local values are read back, which expresses that pose in the
                // parent's space. With a resolved Destination, missing values stay null.
                if (!isSocketParentNew)
                {
                    if (!position.HasValue)
                    {
                        _socketPlaceHolder.position = _objectToGrab.transform.position;
                        position = _socketPlaceHolder.localPosition;
                    }

                    if (!rotation.HasValue)
                    {
                        _socketPlaceHolder.rotation = _objectToGrab.transform.rotation;
                        rotation = _socketPlaceHolder.localEulerAngles;
                    }
                }

                _socketObject = new GameObject(_objectToGrab.name + "-socket"); 
                _socketObject.transform.SetParent(_socketPlaceHolder, false);
                _socketObject.layer = LayerMask.NameToLayer(SocketLayer);

                _socket = _socketObject.AddComponent<Socket>();

                // The socket receives the target pose, offsets and size, plus ActionOnHoverStart
                // and OnHoverStop as its hover callbacks.
                _socket.Setup(_objectToGrab, position, rotation, _socketPlaceHolder, Operation.SocketOffsetPosition,
                    Operation.SocketOffsetRotation, Operation.SocketSize, ActionOnHoverStart, OnHoverStop, procedurePlayer);
            }

            _rigidbody = _objectToGrab.GetComponent<Rigidbody>();
            _addedRigidbody = _rigidbody == null;
            if (_rigidbody == null)
            {
                // Added bodies start kinematic so the object doesn't fall before it is grabbed;
                // Finish destroys only a body added here, keeping one that was already present.
                _rigidbody = _objectToGrab.AddComponent<Rigidbody>();
                _rigidbody.useGravity = true;
                _rigidbody.isKinematic = true;
            }

            // EnsureComponent reuses a constraint already on the object; it is enabled here
            // because Finish calls DisableConstraint rather than destroying it.
            _offsetTransformConstraint = _objectToGrab.EnsureComponent<OffsetTransformConstraint>();
            _offsetTransformConstraint.enabled = true;

            _offsetTransformConstraint.SetGrabPointData(Operation.RightGrabPoints, Operation.LeftGrabPoints, null, ProcedureVersioningUtils.SupportsBehaviour(ProcedureVersioningUtils.ProcedureBehaviourType.ScaleGrabPointPositionsWithObject, procedurePlayer), false);

            // An explicit NonVrRotation is added to the viewer root's current Euler angles, e.g. a
            // viewer at (0,90,0) plus (0,30,0) gives (0,120,0). Otherwise the placeholder's world
            // rotation is used, or zero when no placeholder exists. The second argument below says
            // whether the explicit offset was given.
            Vector3? rotationSettingTarget = Operation.NonVrRotation != null ? 
                Player.GetViewerRootTransform().eulerAngles + Operation.NonVrRotation.Value 
              : _socketPlaceHolder ? _socketPlaceHolder.transform.eulerAngles : Vector3.zero;

            _offsetTransformConstraint.SetOperationNonVrRotation(rotationSettingTarget.Value, Operation.NonVrRotation != null);

            _objectInteractionHelper = _objectToGrab.EnsureComponent<ObjectInteractionHelper>();
            // The as-cast leaves _placementIndicator null when the highlighter returns another
            // indicator type; the hover and grabbable handlers allow for that.
            _placementIndicator = (_highlighter.SetupHighlightPlacementIndicator(_highlightSettings, false) as InteractivePlacementIndicator);

            // Editor-only hand emulation: an emulator already under the object is reused,
            // otherwise the prefab is instantiated as its child. Finish destroys whichever one is
            // used.
            if (Application.isEditor)
            {
                _handEmulator = _objectToGrab.GetComponentInChildren<HandEmulator>();
                if (_handEmulator == null)
                {
                    _handEmulator = Instantiate(procedurePlayer.HandEmulatorPrefab, _objectToGrab.transform);
                }

                _handEmulator.SetActiveObject(_objectToGrab.transform);
                var grabPoints = _offsetTransformConstraint.GetGrabPoints();
                _handEmulator.SetupGrabPoints(grabPoints.Item1, grabPoints.Item2, ProcedureVersioningUtils.SupportsBehaviour(ProcedureVersioningUtils.ProcedureBehaviourType.ScaleGrabPointPositionsWithObject, procedurePlayer));
            }

            // The grab callback requests network tracking of the target and points the constraint
            // at the grabbing interactor. It then treats an object already inside the socket
            // collider as a socket hover, or else clears readiness. Releases go to
            // CheckIfPlacedOnRelease. The final flag is true when releasing anywhere, or when the
            // controller sits on the object itself and ends kinematic.
            _objectInteractionHelper.Setup(procedurePlayer, _objectToGrab, _highlighter, _highlightSettings, true, false, PressInteractionType.Grab, interactor =>
            {
                Debug.Log(" Operation Target Grab " + Operation.Target);
                NetworkRegistry.Instance.RequestTracking(Player.ProcedureId, Operation.Target);
                _offsetTransformConstraint.SetActivePointer(interactor);
                if (_socket != null && _socket.IsAlreadyInsideCollider())
                {
                    ActionOnHoverStart();
                }
                else
                {
                    RequestReadyToFinish(false);
                }
                UpdateHighlight();
            }, CheckIfPlacedOnRelease, OnHoverEnter, OnHoverExit, null, _releaseAny || (_grabbableController != null && _grabbableController.gameObject == _objectToGrab && _grabbableController.EndAsKinematic));

            // Replays a socket hover that arrived before the interaction helper existed;
            // ActionOnHoverStart clears the flag.
            if (_rememberEnterEvent)
            {
                ActionOnHoverStart();
            }

            // Homing toward the placeholder applies only to socket placement; with
            // release-anywhere or no placeholder the target is null.
            _objectInteractionHelper.ObjectManipulator.SetHomingTarget(!_releaseAny && _socketPlaceHolder != null ? _socketPlaceHolder : null);

            // Release-anywhere has no socket visuals, so the line renderer, the socket highlight
            // and this initial highlight refresh are skipped.
            if (_releaseAny)
            {
                DisplaySystemInfoIfRequired();

                return;
            }

            var isInteracting = _objectInteractionHelper.Interacting;
            // The line renderer joins the object and the placeholder, and starts from whether the
            // object is already being interacted with.
            _highlighter.SetupLineRenderer(_highlightSettings, _objectToGrab.transform, _socketPlaceHolder, isInteracting);
            _highlighter.SetupSocket(_highlightSettings, _socketPlaceHolder);

            UpdateHighlight();

            DisplaySystemInfoIfRequired();
        }


        /// <summary>
        /// Coordinated highlighting shows only when ready or complete. Otherwise exactly one of
        /// three modes is enabled and the others disabled: outline when held over the socket,
        /// socket when held elsewhere, regular when not held. When ready or complete, all three are
        /// off.
        /// </summary>
        private void UpdateHighlight()
        {
            // Lets callbacks that run before Start has created these, or after an early failed
            // return, pass harmlessly.
            if (_objectInteractionHelper == null || _highlighter == null) return;

            bool isInteracting = _objectInteractionHelper.Interacting;

            if (ReadyOrComplete)
            {
                // Anchors on the object itself in release-anywhere mode, where no socket applies,
                // and on the placeholder otherwise.
                _highlighter.EnableCoordinated(_highlightSettings, _releaseAny ? _objectToGrab.transform : _socketPlaceHolder);
            }
            else
            {
                _highlighter.DisableCoordinated();
            }

            if (!ReadyOrComplete && isInteracting && _hoveringSocket)
            {
                _highlighter.EnableOutline(_highlightSettings, _socketPlaceHolder);
            }
            else
            {
                _highlighter.DisableOutline();
            }

            if (!ReadyOrComplete && isInteracting && !_hoveringSocket)
            {
                _highlighter.EnableSocket();
            }
            else
            {
                _highlighter.DisableSocket();
            }

            if (!ReadyOrComplete && !isInteracting)
            {
                _highlighter.EnableRegular(_highlightSettings);
            } else {
                _highlighter.DisableRegular();
            }


        }

        /// <summary>
        /// Picks where the socket lives from Destination. Null keeps the grabbed object's current
        /// parent, or null if it has none. A name is looked up through the ReferenceManager, and
        /// hasNewParent is true only if it is found. Only that found case reports a new parent,
        /// which keeps missing values unset in Start and defaults them to zero in
        /// GetPositionAndParent.
        /// </summary>
        private GameObject GetSocketParent(ProcedurePlayer player, Transform toGrab, out bool hasNewParent)
        {
            switch (Operation.Destination)
            {
                case "":
                    hasNewParent = false;
                    return player.ElementsParent.gameObject;
                case null:
                    hasNewParent = false;
                    var parent = toGrab.parent;
                    return parent ? parent.gameObject : null;
            }

            var obj = player.ReferenceManager.GetGameObject(Operation.Destination);
            hasNewParent = obj != null;
            return obj;
        }

        /// <summary>
        /// Called when the controller's held state changes, and subscribed only in must-hold mode.
        /// While not held, highlighter drawing and the socket are blocked. On gaining hold without
        /// an interaction-helper hover, the placement indicator is told its hover ended.
        /// </summary>
        private void OnGrabbableUpdated(bool held, IMixedRealityPointer obj)
        {
            _highlighter.UpdateBlockDrawing(!held, true);
            _socket.SetBlock(!held);

            if (held && !_hoveringTarget)
            {
                _placementIndicator?.OnHoverExit();
            }
        }

        /// <summary>
        /// A normal release of an object that is its own grabbable controller first clears the
        /// network holder id to -1. After a finish request nothing else changes; otherwise
        /// readiness is decided per mode below.
        /// </summary>
        private void CheckIfPlacedOnRelease(bool wasForceEnded)
        {
            Debug.Log("CheckIfPlaced " + wasForceEnded);

            if (!wasForceEnded && _grabbableController != null && _grabbableController.gameObject == _objectToGrab)
            {
                var tracker = NetworkRegistry.Instance.GetTracker(Player.ProcedureId, Operation.Target);
                if (tracker != null)
                {
                    tracker.PhotonTransformController.HolderClientIDControl.SetHolderClientID(-1);
                }
            }

            if (_finishRequested)
            {
                return;
            }

            UpdateHighlight();
            // Release-anywhere: a normal release is ready; a forced end leaves readiness
            // unchanged.
            if (Operation?.ReleaseAnywhere ?? false)
            {
                if(!wasForceEnded)
                {
                    RequestReadyToFinish(true);
                    return;
                }
            } else if (_hoveringSocket && !wasForceEnded)
            {
                // Over the socket with a normal release: in must-hold mode the step is ready only
                // if the controller is still grabbed, and is otherwise left unchanged; without
                // must-hold it is ready.
                if (_mustHoldGrabbable && _grabbableController != null)
                {
                    if (_grabbableController.IsGrabbed)
                    {
                        RequestReadyToFinish(true);
                        return;
                    }
                }
                else
                {
                    RequestReadyToFinish(true);
                    return;
                }
            }
            else
            {
                // Not hovering, or a forced end: still ready if the object already lies inside the
                // socket collider and the release was normal. Otherwise it is not ready, so a
                // forced end while hovering clears readiness.
                if (_socket != null && _socket.IsAlreadyInsideCollider() && !wasForceEnded)
                {
                    RequestReadyToFinish(true);
                    return;
                }

                RequestReadyToFinish(false);
            }
        }

        /// <summary>
        /// UpdateHighlight depends on ReadyOrComplete, so every readiness change refreshes the
        /// highlights.
        /// </summary>
        public override void OnReadyToFinishChanged(bool ready, bool allReady)
        {
            base.OnReadyToFinishChanged(ready, allReady);

            UpdateHighlight();
        }

        /// <summary>
        /// Order: visuals and tracking first, then components Start added, then the placement
        /// animation unless onlyCleanup, then the socket object, then base.Finish. A controller is
        /// destroyed only when it sits on the object itself, and the rigidbody only if it was
        /// added.
        /// </summary>
        public override async Task Finish(Synergy.SynergyAppState.PlatformState.Type platform, bool onlyCleanup, CancellationToken cancellationToken)
        {
            if (_highlighter != null)
            {
                _highlighter.DisableAll(false);
            }

            NetworkRegistry.Instance.ReleaseTracking(Player.ProcedureId, Operation.Target);
            if (_grabbableController != null)
            {
                if (_mustHoldGrabbable)
                {
                    _grabbableController.GrabbableUpdated -= OnGrabbableUpdated;
                }

                if (_grabbableController.gameObject == _objectToGrab)
                {
                    Destroy(_grabbableController);
                }
            }

            if (_rigidbody != null)
            {
                if (_addedRigidbody)
                {
                    Destroy(_rigidbody);
                }
                _rigidbody = null;
            }

            Destroy(_objectInteractionHelper);
            Destroy(_highlighter);

            if (_handEmulator != null)
            {
                Destroy(_handEmulator.gameObject);
            }

            if (_offsetTransformConstraint != null)
            {
                _offsetTransformConstraint.DisableConstraint();
            }

            if (!onlyCleanup)
            {
                // Release-anywhere: the object is reparented keeping its world pose, then animated
                // to the operation's explicit local pose. With none set, its current local values
                // are passed, so it stays where it was dropped. The animation still needs a
                // socket.
                if (_releaseAny)
                {
                    Transform objectTransform = _objectToGrab.transform;
                    UnityEngine.GameObject parent;
                    Vector3? pos;
                    Vector3? rot;
                    GetPositionAndParent(objectTransform, Player, out parent, out pos, out rot);
                    if (parent != null)
                    {
                        objectTransform.SetParent(parent.transform, true);
                    }

                    if (_socket != null)
                    {
                        await _socket.SetParentAndAnimateTransform(cancellationToken, Operation.SkipSmoothPlacement ?? false, pos ?? objectTransform.localPosition, rot ?? objectTransform.localEulerAngles);
                    }
                }
                else if (_socket != null)
                {
                    // Socket placement animates into the socket's configured pose, passing
                    // SkipSmoothPlacement through.
                    await _socket.SetParentAndAnimateTransform(cancellationToken, Operation.SkipSmoothPlacement ?? false);
                }
            }

            // Destroyed only after the awaited animation, which runs through _socket on this
            // object.
            Destroy(_socketObject);
            await base.Finish(platform, onlyCleanup, cancellationToken);
        }

        /// <summary>
        /// Applies the step without interaction. It records a RevertTransform before moving so
        /// history can roll the move back, flags changed transforms, then applies the pose from
        /// GetPositionAndParent. If no start pose is found, the object is not moved, though the
        /// rollback entry is still added.
        /// </summary>
        public override void SilentExecuteMainBody(ProcedurePlayer player)
        {
            var record = player.History.GetOperationRecord(Operation, true);
            _objectToGrab = player.ReferenceManager.GetGameObject(Operation.Target, true);
            if (_objectToGrab != null)
            {
                Transform objectTransform = _objectToGrab.transform;
                record.RollbackActions.Add(new RevertTransform(objectTransform));
                player.TransformsChanged = true;

                GameObject parent;
                Vector3? pos;
                Vector3? rot;
                if (GetPositionAndParent(objectTransform, player, out parent, out pos, out rot))
                {
                    // SetParent keeps the world pose; the local values below then overwrite only
                    // what was computed.
                    if (parent != null)
                    {
                        objectTransform.SetParent(parent.transform, true);
                    }

                    if (pos.HasValue)
                    {
                        objectTransform.localPosition = pos.Value;
                    }

                    if (rot.HasValue)
                    {
                        objectTransform.localEulerAngles = rot.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Computes the final parent and local pose without touching the scene; it returns false
        /// only when original-position mode has no recorded start pose.
        /// </summary>
        private bool GetPositionAndParent(Transform movedObject, ProcedurePlayer player, out GameObject socketParent, out Vector3? position, out Vector3? eulerRotation)
        {
            if (Operation.PlaceAtOriginalPosition ?? false)
            {
                var startPosition = player.ReferenceManager.GetStartPosition(Operation.Target);
                if (startPosition == null)
                {
                    position = null;
                    eulerRotation = null;
                    socketParent = null;
                    return false;
                }

                socketParent = startPosition.Parent.gameObject;
                position = startPosition.Position;
                eulerRotation = startPosition.Rotation.eulerAngles;
            }
            else
            {
                bool hasNewParent;
                socketParent = GetSocketParent(player, movedObject, out hasNewParent);
                // A found Destination outside release-anywhere defaults missing values to zero,
                // e.g. an unset Position with a named destination places the object at that
                // destination's local origin. Otherwise null means keep the current value.
                bool useZeroDefault = hasNewParent && !(Operation.ReleaseAnywhere ?? false);

                position = Operation.Position ?? (useZeroDefault ? Vector3.zero : null);
                eulerRotation = Operation.Rotation ?? (useZeroDefault ? Vector3.zero : null);
            }

            return true;
        }

        /// <summary>
        /// Interaction-helper hover; _hoveringTarget is read by OnGrabbableUpdated.
        /// </summary>
        private void OnHoverEnter()
        {
            _hoveringTarget = true;
            if (_placementIndicator != null)
            {
                _placementIndicator.OnHoverEnter();
            }
        }

        private void OnHoverExit()
        {
            _hoveringTarget = false;
            if (_placementIndicator != null)
            {
                _placementIndicator.OnHoverExit();
            }
        }

        /// <summary>
        /// Socket hover start. Readiness is not requested here; a later release over the socket
        /// does that in CheckIfPlacedOnRelease. Before the helper exists, the event is only
        /// remembered.
        /// </summary>
        private void ActionOnHoverStart()
        {
            if (_objectInteractionHelper != null)
            {
                _rememberEnterEvent = false;
                if(_releaseAny)
                {
                    return;
                }

                _hoveringSocket = true;
                
                UpdateHighlight();
            }
            else
            {
                _rememberEnterEvent = true;
            }
        }

        /// <summary>
        /// Socket hover end. Outside release-anywhere it clears the hover state and withdraws
        /// readiness, so moving a placed object out of the socket undoes its placement.
        /// </summary>
        private void OnHoverStop()
        {
            _rememberEnterEvent = false;
            if (_releaseAny)
            {
                return;
            }

            _hoveringSocket = false;


            UpdateHighlight();

            RequestReadyToFinish(false);
        }

        /// <summary>
        /// Runs at the end of Start to apply the initial drawing block and the already-in-place
        /// check.
        /// </summary>
        private void DisplaySystemInfoIfRequired()
        {
            if (_grabbableController != null)
            {
                // Block drawing until the grabbable is held
                if (!_grabbableController.IsGrabbed && _mustHoldGrabbable)
                {
                    _highlighter.UpdateBlockDrawing(true, true);
                    _socket.SetBlock(true);
                }

                // Applies only when the object itself carries the controller and CheckIfHeld
                // reports it as not held.
                if (_grabbableController.gameObject == _objectToGrab && !_grabbableController.CheckIfHeld())
                {
                    // Skip when arriving through a previous or jump transition
                    if (Player.CurrentTransitionType != ProcedureTransitionType.Previous && Player.CurrentTransitionType != ProcedureTransitionType.Jump)
                    // The object already rests in its target position
                    if (_socket.transform.position == _objectToGrab.transform.position && !_releaseAny)
                    {
                        // Unity's Vector3 equality is approximate, so differences below its
                        // tolerance still count as in place.
                        RequestReadyToFinish(true);
                    }
                }
            }

            // Blocks the Highlighter found on the target at Start, leaving the one this handler
            // added to show guidance.
            if (GrabbableHighlighter != null)
            {
                GrabbableHighlighter.UpdateBlockDrawing(true, true);
            }
        }
    }
}
