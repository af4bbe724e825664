/*
 * Lets the learner carry this tool into sockets placed on target objects, and handles several
 * use-tool operations at once. SetupOperation stores per-operation state (highlighter, socket,
 * socket parent) in _operations. The first call also builds the shared pieces: the main
 * highlighter, the grab-point constraint, the placement indicator, and the interaction helper
 * whose callbacks drive StartDrag, EndDrag and the hover flags. While the tool is held, entering a
 * socket starts CheckDuration, which calls RequestFinish once the hold time passes, and leaving
 * calls RequestUnFinish. Update aims homing and the guide line at the nearest eligible socket.
 * FinishOperation removes one entry, and removing the last one destroys the shared pieces and this
 * component.
 */
using System.Collections;
using System.Collections.Generic;
using Pelberia.Common.Highlighting;
using Pelberia.Common.Procedures.HandEmulation;
using Pelberia.Common.Setup;
using Synergy.SynergyAppState;
using BelvoTo.Synergy.Common.MRTKIntegration;
using Microsoft.MixedReality.Toolkit;
using System;
using Photon.Pun;
using UnityEngine.Serialization;
using Microsoft.MixedReality.Toolkit.Input;
using BelvoTo.Utilities;
using System.Threading.Tasks;
using System.Threading;

using UnityEngine;
namespace Pelberia.Common.Procedures
{
    /// <summary>
    /// Handles tool usage. Where the transform is moved onto a target.
    /// </summary>
    public class UseToolController : MonoBehaviour
    {
        /// <summary>
        /// Holds everything one operation owns. SetupOperation creates it, code looks it up by
        /// operation in _operations, and FinishOperation tears it down.
        /// </summary>
        private class UseToolOperationState
        {
            public UseToolOperation Operation;
            /// <summary>
            /// CheckDuration calls this with true once the hold time has elapsed. SetupOperation
            /// calls the caller's delegate with false instead when the target is missing.
            /// </summary>
            public Action<bool> RequestFinish;
            public Action RequestUnFinish;
            public Highlighter Highlighter;
            public Socket Socket;
            /// <summary>
            /// Child of the target and parent of the socket object. This operation's highlighter
            /// and homing anchor on it, and its parent, the target, is passed to
            /// SetEndPositionAndRotation.
            /// </summary>
            public Transform SocketPlaceholder;
            public Coroutine Coroutine;
            public GrabbableController TargetGrabbableController;
            /// <summary>
            /// True only on XR when the operation asks for it. In that case the target's
            /// GrabbableController must be grabbed before the socket reacts.
            /// </summary>
            public bool MustHoldGrabbable;
            public bool IsHovered;
            public bool TargetHasGrabbableController;
            /// <summary>
            /// True only when the overrides explicitly turn the highlight line off. While this
            /// operation's socket is the nearest, Update then blocks the main line.
            /// </summary>
            public bool HideHighlightLine;
            public bool IsReady = false;
        }

        /// <summary>
        /// Holds one entry per active operation. An empty dictionary marks the first SetupOperation
        /// call, and in FinishOperation it marks the point where the component removes itself.
        /// </summary>
        private readonly Dictionary<UseToolOperation, UseToolOperationState> _operations = new Dictionary<UseToolOperation, UseToolOperationState>();

        private ObjectInteractionHelper _objectInteractionHelper;
        private Highlighter _mainHighlighter;
        private HighlightSettings _highlightSettings;
        private Rigidbody _rigidbody;
        private OffsetTransformConstraint _offsetTransformConstraint;
        private ProcedurePlayer _procedurePlayer;
        private HandEmulator _handEmulator;
        /// <summary>
        /// True while the tool is being dragged. It starts from the interaction helper's state, so
        /// a tool already in hand counts as held.
        /// </summary>
        private bool _holding;
        /// <summary>
        /// The socket Update last picked as nearest. Homing and the line target change only when
        /// the nearest socket changes.
        /// </summary>
        private Socket _closestSocket;
        private InteractivePlacementIndicator _placementIndicator;
        private bool _hoveringTarget;
        /// <summary>
        /// Set while FinishOperation runs. Hover handlers and Update return early while it is true.
        /// </summary>
        private bool _finishing;
        private bool _toolHasGrabbableController;
        /// <summary>
        /// Set when the highlighter of the tool's own GrabbableController was destroyed on first
        /// setup. The final teardown then calls ResetAfterUseTool.
        /// </summary>
        private bool _restoreGrabbableControllerHighlighter;
        private GrabbableController _toolGrabbableController;
        
        private const string SocketLayer = "ProcedureSocket";

        /// <summary>
        /// Shared by every instance and created at most once, on XR only. On other platforms it
        /// stays null when passed to the helper.
        /// </summary>
        private static PhysicsMaterial VRPhysicMaterial;

        /// <summary>
        /// Registers one operation on this tool. Call order matters: the first call, made while
        /// _operations is empty, builds the shared components that later calls reuse.
        /// </summary>
        public void SetupOperation(UseToolOperation operation, ProcedurePlayer procedurePlayer, Action<bool> requestFinish, Action requestUnFinish)
        {
            bool isFirst = _operations.Count == 0;
            _procedurePlayer = procedurePlayer;
            GameObject toolObject = gameObject;            

            GameObject targetObject = procedurePlayer.ReferenceManager.GetGameObject(operation.Target, false);
            // A missing target fails the operation at once. Nothing is stored for it.
            if (targetObject == null)
            {
                requestFinish?.Invoke(false);
                return;
            }

            bool mustHoldGrabbable = PlatformSpecificSetup.Instance.PlatformType == PlatformState.Type.XR && operation.MustHoldGrabbable.GetValueOrDefault();
            // Searches the target and its ancestors. It stays null off XR, or when the operation
            // does not require holding.
            GrabbableController targetGrabbableController = mustHoldGrabbable ? targetObject.GetComponentInParent<GrabbableController>() : null;
            bool targetHasGrabbableController = targetGrabbableController != null;
            if (targetHasGrabbableController)
            {
                targetGrabbableController.GrabbableUpdated += OnTargetGrabbableUpdated;
            }

            if (isFirst)
            {
                _toolGrabbableController = toolObject.GetComponent<GrabbableController>();
                _toolHasGrabbableController = _toolGrabbableController != null;
            }
            

            if (_toolHasGrabbableController)
            {
                // The tool's own highlighter is removed only once, on first setup. The flag lets
                // the last FinishOperation call ResetAfterUseTool.
                if (isFirst && _toolGrabbableController.Highlighter != null)
                {
                    _restoreGrabbableControllerHighlighter = true;
                    Destroy(_toolGrabbableController.Highlighter);
                }
            }
            else
            {
                // Without a GrabbableController the tool needs a Rigidbody. One added here is
                // kinematic, so gravity does not move it.
                _rigidbody = toolObject.GetComponent<Rigidbody>();
                if (_rigidbody == null)
                {
                    _rigidbody = toolObject.AddComponent<Rigidbody>();
                    _rigidbody.useGravity = true;
                    _rigidbody.isKinematic = true;
                }
            }

            _highlightSettings = procedurePlayer.HighlightSettings;
            
            // Highlighter
            
            HighlightOverrideSettings fullOverrides = operation.GetOverridenSettings(_procedurePlayer.State.Procedure);
            
            if (isFirst)
            {
                HighlightOverrideSettings targetOverrides = new HighlightOverrideSettings
                {
                    ShowHighlightSocket = false,
                    ShowHighlightLine = true,
                    ShowProgressIndicator = true
                };
                
                // Merges the operation's overrides with the fixed main-highlighter defaults:
                // socket hidden, line shown and progress indicator shown.
                targetOverrides = HighlightOverrideSettings.OvershadowFirstBySecond(fullOverrides, targetOverrides);
                
                // The main highlighter is shared by all operations and owns the guide line that
                // Update points at the nearest socket.
                _mainHighlighter = toolObject.AddComponent<Highlighter>();
                _mainHighlighter.SetupSettings(targetOverrides, operation.HighlightOffset, ProcedureVersioningUtils.SupportsBehaviour(ProcedureVersioningUtils.ProcedureBehaviourType.UseBoundsCenterAsHighlightPosition, procedurePlayer));
                _mainHighlighter.EnableRegular(_highlightSettings);
                _mainHighlighter.DisableSocket();
                _mainHighlighter.SetupLineRenderer(procedurePlayer.HighlightSettings, toolObject.transform, null, false);
            }

            // Placement indicator overshadow
            
            fullOverrides.ShowPlacementIndicator = false; // We still want the full placement indicator settings to show the HighlightBlockPrefab
            // Each operation adds its own Highlighter to the tool, so several of them can sit on
            // the same object next to the main one.
            Highlighter toolObjectHighlighter = toolObject.AddComponent<Highlighter>();
            toolObjectHighlighter.SetupSettings(fullOverrides, operation.HighlightOffset, ProcedureVersioningUtils.SupportsBehaviour(ProcedureVersioningUtils.ProcedureBehaviourType.UseBoundsCenterAsHighlightPosition, procedurePlayer));

            // Logic
            
            if (isFirst)
            {
                _offsetTransformConstraint = toolObject.EnsureComponent<OffsetTransformConstraint>();
                _offsetTransformConstraint.enabled = true;
                // The grab points come from whichever operation is set up first. Later operations
                // do not change them.
                _offsetTransformConstraint.SetGrabPointData(operation.RightGrabPoints, operation.LeftGrabPoints, null, ProcedureVersioningUtils.SupportsBehaviour(ProcedureVersioningUtils.ProcedureBehaviourType.ScaleGrabPointPositionsWithObject, procedurePlayer), false);

                // The as cast gives null when the returned indicator is not interactive, which is
                // why the hover callbacks check for null.
                _placementIndicator =  _mainHighlighter.SetupHighlightPlacementIndicator(_highlightSettings, false) as InteractivePlacementIndicator;
                _objectInteractionHelper = toolObject.EnsureComponent<ObjectInteractionHelper>();

                if (PlatformSpecificSetup.Instance.PlatformType == PlatformState.Type.XR && VRPhysicMaterial == null)
                {
                    VRPhysicMaterial = new PhysicsMaterial
                    {
                        bounceCombine = PhysicsMaterialCombine.Average,
                        frictionCombine = PhysicsMaterialCombine.Average,
                        dynamicFriction = .6f,
                        staticFriction = .6f
                    };
                }
                

                // The drag callbacks capture the operation from the first call. StartDrag and
                // EndDrag use it only for logging and the network tracking key, and loop over
                // every stored operation for everything else.
                _objectInteractionHelper.Setup(procedurePlayer, toolObject, _mainHighlighter, _highlightSettings, true, false, PressOperation.PressInteractionType.Grab,
                    pointer => StartDrag(pointer, operation),
                    wasForceEnded => EndDrag(wasForceEnded, operation),

                    () => {
                            _hoveringTarget = true;
                            if (_placementIndicator != null) _placementIndicator.OnHoverEnter();
                        },
                    () =>
                    {
                            _hoveringTarget = false;
                            if (_placementIndicator != null) _placementIndicator.OnHoverExit();
                        },
                    VRPhysicMaterial,
                    _toolGrabbableController != null && _toolGrabbableController.EndAsKinematic);

                _holding = _objectInteractionHelper.Interacting;


                if (_holding)
                {
                    _mainHighlighter.ObjectInteractionUpdated(true);
                }
            }

            if (Application.isEditor)
            {
                _handEmulator = toolObject.GetComponentInChildren<HandEmulator>();
                if (_handEmulator == null)
                {
                    _handEmulator = Instantiate(procedurePlayer.HandEmulatorPrefab, toolObject.transform);
                }

                _handEmulator.SetActiveObject(toolObject.transform);

                (List<GrabPointData> rightGrabPoints, List<GrabPointData> leftGrabPoints) = _offsetTransformConstraint.GetGrabPoints();
                _handEmulator.SetupGrabPoints(rightGrabPoints, leftGrabPoints, ProcedureVersioningUtils.SupportsBehaviour(ProcedureVersioningUtils.ProcedureBehaviourType.ScaleGrabPointPositionsWithObject, procedurePlayer));
            }


            GameObject socketObject = new GameObject(toolObject.name + "-socket");

            Transform socketPlaceholder = new GameObject(toolObject.name + "-socket-Parent").transform;
            socketPlaceholder.SetParent(targetObject.transform, false);
            // Cancels out the target's scale. For example, a tool of world scale 1 under a target
            // of world scale 2 gives a local scale of 0.5, so the socket keeps the tool's own
            // size.
            socketPlaceholder.localScale = toolObject.transform.lossyScale.Div(targetObject.transform.lossyScale);

            socketObject.transform.SetParent(socketPlaceholder, false);
            socketObject.layer = LayerMask.NameToLayer(SocketLayer);
            
            
            // Falls back to a zero legacy offset and a 0.2 height offset when the operation leaves
            // these unset.
            toolObjectHighlighter.SetupHighlightProgressIndicator(_highlightSettings, operation.ProgressIndicatorOffset ?? Vector3.zero, operation.ProgressIndicatorHeightOffset ?? .2f, operation.ProgressIndicatorIcon, socketPlaceholder);
            
            toolObjectHighlighter.SetupSocket(procedurePlayer.HighlightSettings, socketPlaceholder);
            toolObjectHighlighter.EnableSocket();

            var socket = socketObject.AddComponent<Socket>();

            // HideHighlightLine is true only when ShowHighlightLine is explicitly false. A null
            // overrides object or a null flag keeps the line.
            UseToolOperationState operationState = new UseToolOperationState()
            {
                Operation = operation,
                RequestFinish = requestFinish,
                RequestUnFinish = requestUnFinish,
                Highlighter = toolObjectHighlighter,
                Socket = socket,
                SocketPlaceholder = socketPlaceholder,
                TargetGrabbableController = targetGrabbableController,
                TargetHasGrabbableController = targetHasGrabbableController,
                MustHoldGrabbable = mustHoldGrabbable,
                HideHighlightLine = !(fullOverrides?.ShowHighlightLine ?? true)
            };
            
            // The hover callbacks close over this operation's state, so each socket updates only
            // its own entry.
            socket.Setup(toolObject, operation.Position, operation.Rotation, socketPlaceholder, operation.SocketOffsetPosition, operation.SocketOffsetRotation, operation.SocketSize,
                () => OnSocketHoverEntered(operationState), () => OnSocketHoverExited(operationState), procedurePlayer);

            // Dictionary.Add throws if the same operation is set up twice.
            _operations.Add(operation, operationState);

            // If the tool is already held, the block drawing reflects the grabbable requirement.
            // The hover state then comes from whether the tool already sits inside the socket
            // collider.
            if (_holding)
            {
                toolObjectHighlighter.UpdateBlockDrawing(!IsGrabbableHeldOrNotRequired(operationState), true);

                if (operationState.Socket.IsAlreadyInsideCollider())
                {
                    OnSocketHoverEntered(operationState);
                }
                else
                {
                    OnSocketHoverExited(operationState);
                }
            }
            else
            {
                OnSocketHoverExited(operationState);
                toolObjectHighlighter.UpdateBlockDrawing(true, true);
            }
        }

        /// <summary>
        /// Records the ready flag for one operation and refreshes its highlight. Calls for unknown
        /// operations, or calls made after the main highlighter is gone, are ignored.
        /// </summary>
        public void OnReadyToFinishChanged(UseToolOperation operation, bool ready, bool othersReady)
        {
            // Avoids the disposed error
            if (_mainHighlighter == null)
            {
                return;
            }

            if (!_operations.TryGetValue(operation, out UseToolOperationState operationState))
            {
                return;
            }

            operationState.IsReady = ready;

            UpdateHighlight(operationState);
        }

        /// <summary>
        /// Sets one operation's visuals from IsReady, IsHovered and _holding. The block drawing
        /// shows whenever the grabbable requirement is unmet or the tool is not held, and an unmet
        /// requirement stops here. Otherwise, held and hovered but not ready turns the outline and
        /// progress indicator on and the socket off. Held, not hovered and not ready shows only the
        /// socket. Ready shows the coordinated highlight and progress and marks completion.
        /// </summary>
        private void UpdateHighlight(UseToolOperationState operationState)
        {
            bool showBlockHighlight = !IsGrabbableHeldOrNotRequired(operationState);
            operationState.Highlighter.UpdateBlockDrawing(showBlockHighlight || !_holding, true);
            if (showBlockHighlight)
            {
                return;
            }


            if (operationState.IsReady)
            {
                operationState.Highlighter.EnableCoordinated(_highlightSettings, operationState.SocketPlaceholder);
            }
            else
            {
                operationState.Highlighter.DisableCoordinated();
            }

            operationState.Highlighter.UpdateProgressIndicatorDisplay(operationState.IsReady || (operationState.IsHovered && _holding), false);

            if (!operationState.IsReady && operationState.IsHovered)
            {
                operationState.Highlighter.EnableOutline(_highlightSettings, operationState.SocketPlaceholder);
            }
            else
            {
                operationState.Highlighter.DisableOutline();
            }

            if (!operationState.IsReady && !operationState.IsHovered && _holding)
            {
                operationState.Highlighter.EnableSocket();
            }
            else
            {
                operationState.Highlighter.DisableSocket();
            }
            
            operationState.Highlighter.SetCompletion(operationState.IsReady);
        }

        /// <summary>
        /// Runs when the interaction helper reports that a drag has begun. It requests network
        /// tracking for the procedure and tool ids and hands the pointer to the grab constraint. It
        /// then re-checks every socket, because the tool may already be inside one.
        /// </summary>
        private void StartDrag(IMixedRealityPointer pointer, UseToolOperation operation)
        {
            Debug.Log("Operation Tool Use StartDrag " + operation.Tool);
            NetworkRegistry.Instance.RequestTracking(new[] {_procedurePlayer.ProcedureId, operation.Tool});
            _objectInteractionHelper?.ObjectManipulator.ForceSetRigidbodyProperties(false);
            _offsetTransformConstraint.SetActivePointer(pointer);
            _holding = true;

            foreach (UseToolOperationState operationState in _operations.Values)
            {
                if (operationState.Socket.IsAlreadyInsideCollider())
                {
                    OnSocketHoverEntered(operationState);
                }
                else
                {
                    OnSocketHoverExited(operationState);
                }
                UpdateHighlight(operationState);
            }
        }

        private void EndDrag(bool wasForceEnded, UseToolOperation operation)
        {
            // Cleared first so that the hover exits below see the tool as released and call
            // ObjectInteractionUpdated(false).
            _holding = false;

            Debug.Log("Operation Tool Use EndDrag " + operation.Tool);

            var tracker = NetworkRegistry.Instance.GetTracker(new[] {_procedurePlayer.ProcedureId, operation.Tool});
            if (tracker != null)
            {
                tracker.PhotonTransformController.HolderClientIDControl.SetHolderClientID(-1);
            }

            foreach (UseToolOperationState operationState in _operations.Values)
            {
                if (operationState.IsHovered)
                {
                    OnSocketHoverExited(operationState);
                }
                UpdateHighlight(operationState);
            }
        }

        /// <summary>
        /// True when holding is not required. Otherwise the target's controller must exist and be
        /// grabbed, so requiring it without a found controller always gives false.
        /// </summary>
        private static bool IsGrabbableHeldOrNotRequired(UseToolOperationState operationState)
        {
            return !operationState.MustHoldGrabbable || (operationState.TargetHasGrabbableController && operationState.TargetGrabbableController.IsGrabbed);
        }

        private void OnSocketHoverEntered(UseToolOperationState operationState)
        {
            // Ignored while finishing, while the tool is not held, or while the grabbable
            // requirement is unmet.
            if (_finishing || !_holding || !IsGrabbableHeldOrNotRequired(operationState)) return;

            // Starts the hold timer. Leaving the socket before the timer ends stops it through
            // OnSocketHoverExited.
            operationState.Coroutine = CoroutineRunner.StartCoroutine(CheckDuration(operationState), this);
            operationState.IsHovered = true;
            UpdateHighlight(operationState);
        }

        private void OnSocketHoverExited(UseToolOperationState operationState)
        {
            if (_finishing) return;

            operationState.IsHovered = false;
            // Runs even when the socket was not hovered, as on the initial call from
            // SetupOperation.
            operationState.RequestUnFinish();

            if(operationState.Coroutine != null)
            {
                CoroutineRunner.StopCoroutine(operationState.Coroutine);
                operationState.Coroutine = null;
            }

            if (IsGrabbableHeldOrNotRequired(operationState))
            {
                UpdateHighlight(operationState);
                operationState.Highlighter.UpdateProgressIndicatorDisplay(false, false);
            }
            if (!_holding)
            {
                operationState.Highlighter.ObjectInteractionUpdated(false);
            }
        }

        /// <summary>
        /// Re-checks every operation that requires a held target by reading each controller's
        /// IsGrabbed. It does nothing while the tool is not held. A released target ends that
        /// socket's hover and shows the block drawing.
        /// </summary>
        private void OnTargetGrabbableUpdated(bool held, IMixedRealityPointer pointer)
        {
            if (!_holding) return;

            foreach (UseToolOperationState operationState in _operations.Values)
            {
                if(operationState.MustHoldGrabbable && operationState.TargetHasGrabbableController)
                {
                    if (operationState.TargetGrabbableController.IsGrabbed)
                    {
                        operationState.Highlighter.UpdateBlockDrawing(false, true);
                    }
                    else
                    {
                        if (operationState.IsHovered)
                        {
                            OnSocketHoverExited(operationState);
                        }
                        operationState.Highlighter.UpdateBlockDrawing(true, true);
                    }
                }
            }
        }

        /// <summary>
        /// Each frame, picks the nearest socket by world distance from the tool, counting only
        /// operations whose grabbable requirement is met. The main line is blocked when no socket
        /// qualifies or when that operation hides its line.
        /// </summary>
        private void Update()
        {
            if (_finishing) return;

            UseToolOperationState closestOperationState = null;
            float closestDistance = float.PositiveInfinity;

            foreach (UseToolOperationState operationState in _operations.Values)
            {
                bool isGrabbableReady = IsGrabbableHeldOrNotRequired(operationState);

                float distance = Vector3.Distance(operationState.Socket.transform.position, transform.position);
                if (isGrabbableReady && distance < closestDistance)
                {
                    closestDistance = distance;
                    closestOperationState = operationState;
                }
            }

            bool noneClose = closestOperationState == null;
            _mainHighlighter.UpdateLineRendererBlocking(noneClose || closestOperationState.HideHighlightLine);
            if (noneClose)
            {
                return;
            }

            // Off XR, the tool's rotation is set from the nearest operation every frame, even when
            // the nearest socket has not changed.
            if (PlatformSpecificSetup.Instance.PlatformType != PlatformState.Type.XR)
            {
                var operation = closestOperationState.Operation;

                // With NonVrRotation, the rotation is an offset on the viewer root: a viewer yaw
                // of 90 and an offset of (0, 30, 0) give a yaw of 120. Without it, the socket
                // placeholder's rotation is used.
                Vector3 rotationEuler = operation.NonVrRotation.HasValue
                    ? _procedurePlayer.GetViewerRootTransform().eulerAngles + operation.NonVrRotation.Value
                    : closestOperationState.Socket.transform.parent.eulerAngles;

                _offsetTransformConstraint.SetOperationNonVrRotation(rotationEuler, operation.NonVrRotation.HasValue);
            }

            // Homing and the line are retargeted only when the nearest socket changes.
            if (closestOperationState.Socket == _closestSocket)
            {
                return;
            }

            _closestSocket = closestOperationState.Socket;
            _objectInteractionHelper.ObjectManipulator.SetHomingTarget(closestOperationState.SocketPlaceholder?.transform);
            _mainHighlighter.UpdateLineRendererToTransform(_closestSocket?.transform.parent);
        }

        /// <summary>
        /// Ends one operation. Unless the transition is UserComplete or onlyCleanup is set, the
        /// tool is released from the helper and moved to the operation's end pose relative to the
        /// target. The operation's highlighter and socket are destroyed and its target subscription
        /// is removed.
        /// </summary>
        public async Task FinishOperation(UseToolOperation operation, bool onlyCleanup,
            ProcedureTransitionType transitionType, CancellationToken cancellationToken)
        {
            if (_operations.TryGetValue(operation, out UseToolOperationState operationState))
            {
                // Blocks the hover handlers and Update while the timer is stopped and the tool is
                // moved. It is cleared again before the method returns.
                _finishing = true;

                if (operationState.Coroutine != null)
                {
                    CoroutineRunner.StopCoroutine(operationState.Coroutine);
                    operationState.Coroutine = null;
                }

                if (transitionType != ProcedureTransitionType.UserComplete && !onlyCleanup)
                {
                    if (_objectInteractionHelper != null)
                    {
                        _objectInteractionHelper.ObjectManipulator.ForceSetRigidbodyProperties(true);
                        _objectInteractionHelper.ChangedOwner(false, false);
                    }

                    Transform parentTransform = operationState.SocketPlaceholder.transform.parent;

                    UseToolOperationHandler.SetEndPositionAndRotation(transform, parentTransform, operation);
                }

                Destroy(operationState.Highlighter);
                Destroy(operationState.Socket.gameObject);
                _finishing = false;

                if (operationState.MustHoldGrabbable && operationState.TargetHasGrabbableController)
                {
                    operationState.TargetGrabbableController.GrabbableUpdated -= OnTargetGrabbableUpdated;
                }
            }

            _operations.Remove(operation);
            // With the last operation gone, the shared highlighter is removed, the tool's
            // GrabbableController is reset if its highlighter was destroyed at setup, and this
            // component destroys itself.
            if (_operations.Count == 0)
            {
                Destroy(_mainHighlighter);
                if (_restoreGrabbableControllerHighlighter)
                {
                    _toolGrabbableController.ResetAfterUseTool();
                }
                Destroy(this);
            }
        }

        /// <summary>
        /// Counts down the hold time, 0.5 s by default, starting from the next frame, and feeds the
        /// elapsed fraction to the progress indicator. With 0.5 s, after 0.2 s the remaining time
        /// is 0.3, 0.3/0.5 = 0.6, and Lerp(1, 0, 0.6) shows 0.4. Once the remaining time drops
        /// below zero, it requests a successful finish.
        /// </summary>
        private IEnumerator CheckDuration(UseToolOperationState operationState)
        {
            var operation = operationState.Operation;

            var duration = operation.Duration ?? .5f;
            var remainingDuration = duration;
            do
            {
                yield return null;

                remainingDuration -= Time.deltaTime;

                operationState.Highlighter.UpdateProgressIndicator(Mathf.Lerp(1, 0, remainingDuration / duration));
            } while (!(remainingDuration < 0));

            operationState.RequestFinish(true);
        }

        /// <summary>
        /// Stops every coroutine started through CoroutineRunner for this component, including the
        /// hold timers.
        /// </summary>
        void OnDestroy()
        {
            CoroutineRunner.StopAllCoroutines(this);
        }
    }
}
