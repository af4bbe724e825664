/*
 * Makes an object interactable through a ProcedureObjectManipulator. Setup adds or measures a
 * collider, moves the object's colliders onto a dedicated grab layer with NearInteractionGrabbable
 * components, tunes the manipulator and rigidbody from the interaction type and object size, and
 * subscribes to hover and manipulation events. Those events drive highlighting, wrist-menu
 * blocking, kinematic switching and the caller's start, end and hover callbacks; near-click
 * pointers are counted so touch interactions start and end once per group of touching pointers.
 * Ownership changes make the object kinematic and can force-end a manipulation, and interaction is
 * refused while anchor alignment is in progress. OnDestroy restores collider layers and destroys
 * the manipulator, constraint and any collider Setup added.
 */
using System;
using System.Collections.Generic;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.Utilities;
using Pelberia.Common.Multiplayer.Avatars;
using UnityEngine;
using Synergy.SynergyAppState;
using Synergy.StateManager;
using BelvoTo.Synergy.Common.MRTKIntegration;
using BelvoTo.XRCore;
using BelvoTo.XRCore.Menu;
using Pelberia.Common.Highlighting;
using Pelberia.Common.Setup;
using XRDeviceType = BelvoTo.XRCore.BaseXRDeviceManager.XRDeviceType;

namespace Pelberia.Common.Procedures
{
    public class ObjectInteractionHelper : MonoBehaviour
    {
        /// <summary>
        /// Pointers currently hovering that passed the hand filter in OnHoverEntered; its size
        /// picks hover or regular highlight and gates the hover callbacks.
        /// </summary>
        private readonly HashSet<IMixedRealityPointer> _hoverers = new();

        private ProcedureObjectManipulator _manipulator;
        private TransformConstraint _constraint;
        private Highlighter _highlighter;
        private HighlightSettings _highlightSettings;
        private bool _interacting;
        private Rigidbody _rigidbody;
        private GameObject _interactableObject;
        private Action<IMixedRealityPointer> _interactionStarted;
        private Action<bool> _interactionEnded;
        private BoxCollider _collider;
        /// <summary>
        /// Each grabbable and its collider's layer before Setup moved it, so the layer can be
        /// restored.
        /// </summary>
        private Dictionary<NearInteractionGrabbable, /*original layer*/int> _nearInteractionGrabbables = new();
        /// <summary>
        /// Near-click pointers currently touching; only OnTouchStarted raises it and OnTouchEnded
        /// lowers it.
        /// </summary>
        private int _toucherCount;

        // open question: Adding another layer like "Grabbable" the default interaction visual (a cube behind and above pressables) despear without further changes
        // is there another way that would be better?
        private const string ColliderLayer = "ProcedureGrabbable";

        /// <summary>
        /// Is sent by server, owner sets it to false so he
        /// does not enter ControllerInteractionKinematic mode when disabling interaction.
        /// Other clients do not get a callback to set this (sender is excluded)
        /// and will enter this mode when disabling.
        /// </summary>
        private bool _iAmOwner = true;

        /// <summary>
        /// Decides which input actions the manipulator ignores and whether near-click touch
        /// counting applies.
        /// </summary>
        private PressOperation.PressInteractionType _interactionType;

        /// <summary>
        /// Are we currently in force ended by server, `ForceEndManipulation`
        /// Will be used to call `interactionEnded` with `wasForceEnded`
        /// </summary>
        private bool _wasForceEnded;

        /// <summary>
        /// Entries for IgnoreInputActions: grab mode ignores the select action, the press modes
        /// ignore the grip action.
        /// </summary>
        private readonly MixedRealityInputAction _grabbableAction = new(7, "Grip Press", AxisType.SingleAxis);
        private readonly MixedRealityInputAction _pressableAction = new(1, "Select", AxisType.Digital);

        private Action _hoverEntered;
        private Action _hoverExited;

        /// <summary>
        /// A block from other interaction script to disable this interaction
        /// </summary>
        private bool _blockInteraction;

        /// <summary>
        /// Player that instantiated this stepInteraction.
        /// Used to en/disable the interaction
        /// </summary>
        private ProcedurePlayer _procedurePlayer;

        /// <summary>
        /// Any manipulator has to use this member, otherwise block forever would apply
        /// </summary>
        private XRDeviceType _currentManipulator;

        /// <summary>
        /// Keeps track of the AnchorAlign state to avoid accidental interactions with pipelines etc.
        /// </summary>
        private AnchorAlignmentState _alignmentState;

        public ProcedureObjectManipulator ObjectManipulator => _manipulator;
        public bool Interacting => _interacting;

        /// <summary>
        /// When true the rigidbody turns kinematic after every manipulation end, even for the
        /// owner.
        /// </summary>
        private bool _endAsKinematic;

        /// <summary>
        /// Create the interactable
        /// To disable it, use the ObjectManipulator
        /// </summary>
        /// <param name="interactableObject"></param>
        public async void Setup(ProcedurePlayer player, GameObject interactableObject,
            Highlighter highlighter,
            HighlightSettings highlightSettings,
            bool constrainScale, bool preventSteal,
            PressOperation.PressInteractionType interactionType,
            Action<IMixedRealityPointer> interactionStarted = null,
            Action<bool> interactionEnded = null,
            Action hoverEntered = null, Action hoverExited = null,
            PhysicsMaterial physicMaterialOverride = null, bool endAsKinematic = false)
        {
            // Setup is async void, so it returns to its caller at the final await; until that
            // resolves _alignmentState is null and AlignmentBlock reports no block.
            _procedurePlayer = player;
            _interactionType = interactionType;
            _interactableObject = interactableObject;
            _interactionStarted = interactionStarted;
            _interactionEnded = interactionEnded;
            _hoverEntered = hoverEntered;
            _hoverExited = hoverExited;
            _highlighter = highlighter;
            _highlightSettings = highlightSettings;
            _rigidbody = GetComponent<Rigidbody>();
            _wasForceEnded = false;
            _endAsKinematic = endAsKinematic;

            Bounds bounds;
            float maxMagnitude;
            // The check looks under this component's GameObject, while the added box collider is
            // built for interactableObject; _collider is only set on this branch, which OnDestroy
            // relies on.
            if (GetComponentInChildren<Collider>() == null)
            {
                (_collider, bounds) = ProcedureColliderUtility.AddBoxCollider(interactableObject.transform);
                _procedurePlayer.VisualizeColliderIfEditor(_collider);
            }
            else
            {
                bounds = ProcedureColliderUtility.GetBounds(interactableObject.transform);
            }
            // World-space length of the bounds diagonal, e.g. a local size of (0.1, 0.1, 0.1) at
            // unit scale gives about 0.173.
            maxMagnitude = interactableObject.transform.TransformVector(bounds.size).magnitude;


            // Runs after the collider step, so a collider it added under interactableObject is
            // picked up as well.
            SetupNearGrabbables(interactableObject);

            gameObject.layer = LayerMask.NameToLayer(ColliderLayer);

            _manipulator = interactableObject.EnsureComponent<ProcedureObjectManipulator>();
            // Never below 0.2: a diagonal of 0.173 gives 0.2, one of 0.5 gives 0.5.
            _manipulator.SnapDistance = Mathf.Max(maxMagnitude, 0.2f);
            _manipulator.PhysicMaterialOverride = physicMaterialOverride;

            // Press, PressOrTouch and DistancePress configure the same ignore list here; they
            // differ in touch counting and far manipulation. Touch ignores both actions, leaving
            // the near-click path as its only way to start.
            switch (_interactionType)
            {
                case PressOperation.PressInteractionType.Press:
                {
                    _manipulator.IgnoreInputActions = new List<MixedRealityInputAction> { _grabbableAction };
                    break;
                }
                case PressOperation.PressInteractionType.Grab:
                {
                    _manipulator.IgnoreInputActions = new List<MixedRealityInputAction> { _pressableAction };
                    break;
                }
                case PressOperation.PressInteractionType.PressOrTouch:
                {
                    _manipulator.IgnoreInputActions = new List<MixedRealityInputAction> { _grabbableAction };
                    break;
                }
                case PressOperation.PressInteractionType.Touch:
                {
                    _manipulator.IgnoreInputActions = new List<MixedRealityInputAction> { _grabbableAction, _pressableAction };
                    break;
                }
                case PressOperation.PressInteractionType.DistancePress:
                {
                    _manipulator.IgnoreInputActions = new List<MixedRealityInputAction> { _grabbableAction };
                    break;
                }
                default:
                {
                    Debug.LogError("Unhandled interaction type " + _interactionType);
                    break;
                }
            }

            _manipulator.PreventSteal = preventSteal;
            // Far manipulation is on for every platform type except Standalone, where only
            // DistancePress gets it.
            _manipulator.AllowFarManipulation = PlatformSpecificSetup.Instance.PlatformType != PlatformState.Type.Standalone
                || _interactionType == PressOperation.PressInteractionType.DistancePress;

            // Near grabs run through forces with boosted velocity multipliers, and release keeps
            // linear and angular velocity so a thrown object keeps moving.
            _manipulator.UseForcesForNearManipulation = true;
            _manipulator.SmoothingNear = false;
            _manipulator.NearGrabVelocityMultiplier = 5;
            _manipulator.NearGrabAngularVelocityMultiplier = 3;
            _manipulator.ManipulationType = ManipulationHandFlags.OneHanded;

            _manipulator.ReleaseBehavior = Microsoft.MixedReality.Toolkit.UI.ObjectManipulator.ReleaseBehaviorType.KeepVelocity
                | Microsoft.MixedReality.Toolkit.UI.ObjectManipulator.ReleaseBehaviorType.KeepAngularVelocity;

            // clear first to prevent multiple invocations
            ClearSubscriptions();

            // ClearSubscriptions just ran, so each handler is registered exactly once even when
            // Setup is called again.
            _manipulator.OnHoverEntered.AddListener(OnHoverEntered);
            _manipulator.OnHoverExited.AddListener(OnHoverExited);
            _manipulator.OnManipulationStarted.AddListener(OnManipulationStarted);
            _manipulator.OnManipulationEnded.AddListener(OnManipulationEnded);
            _manipulator.OnPostManipulationEnded += OnPostManipulationEnded;

            // Equal minimum and maximum of 1 leave the constraint no range to scale within.
            if (constrainScale)
            {
                var constraint = interactableObject.EnsureComponent<MinMaxScaleConstraint>();
                constraint.ScaleMinimum = 1;
                constraint.ScaleMaximum = 1;
                _constraint = constraint;
            }

            if (_rigidbody != null)
            {
                _rigidbody.collisionDetectionMode = CollisionDetectionMode.ContinuousSpeculative;

                // these values use the value ranges and curves tested in ProcedureTest
                // this interpolates around the values used there
                var factor = Mathf.Clamp01(maxMagnitude * 10);

                // The factor reaches 1 at a diagonal of 0.1: a diagonal of 0.05 gives factor 0.5,
                // linear damping about 2.505 and angular damping about 25.03; anything of 0.1 or
                // more gets the minimum 0.01 and 0.05.
                _rigidbody.linearDamping = Mathf.Lerp(5f, 0.01f, factor);
                _rigidbody.angularDamping = Mathf.Lerp(50, 0.05f, factor);
            }

            // A manipulation already under way is replayed through the start handler so
            // highlighting and the start callback catch up.
            if (_manipulator.IsManipulating)
            {
                OnManipulationStarted(_manipulator.LatestManipulationData);
            }

            _alignmentState = await SynergyStateManager.GetSingletonAsync<AnchorAlignmentState>(this);
        }

        /// <summary>
        /// Set local state and modify kinematic state so expected behaviour is restored
        /// </summary>
        /// <param name="iAmOwner"></param>
        /// <param name="forceRelease"></param>
        public void ChangedOwner(bool iAmOwner, bool forceRelease = false)
        {
            // Gaining ownership only records the flag. Losing it (true to false) makes the body
            // kinematic, force-ends and unblocks the wrist menu; losing it again as a non-owner
            // only sets kinematic; forceRelease while owner force-ends but keeps _iAmOwner true.
            var previousOwner = _iAmOwner;
            _iAmOwner = iAmOwner;

            if (!_iAmOwner || forceRelease)
            {
                // enter kinematic mode but only when new owner is gonna take over
                // or we force release something

                // local client must see expected object behaviour when leaving manipulation state
                // Kinematic before ending manipulation is necessary to avoid physic recoiling
                if (_rigidbody != null)
                {
                    _rigidbody.isKinematic = true;
                }

                if (previousOwner)
                {
                    // remote clients must see expected object behaviour when leaving -> force end manipulation and block manipulation state
                    _wasForceEnded = true;

                    _manipulator.ForceEndManipulation();
                    UnblockWristMenu();
                }
            }
        }

        /// <summary>
        /// Requires _manipulator from Setup; also releases any wrist-menu block.
        /// </summary>
        public void ClearSubscriptions()
        {
            UnblockWristMenu();

            _manipulator.OnHoverEntered.RemoveListener(OnHoverEntered);
            _manipulator.OnHoverExited.RemoveListener(OnHoverExited);
            _manipulator.OnManipulationStarted.RemoveListener(OnManipulationStarted);
            _manipulator.OnManipulationEnded.RemoveListener(OnManipulationEnded);
            _manipulator.OnPostManipulationEnded -= OnPostManipulationEnded;
        }

        /// <summary>
        /// Each end pairs with a start only if the start counted. An end with no counted toucher
        /// left is ignored, so the count never drops below zero.
        /// </summary>
        private void OnTouchEnded(MRTK_SpherePointer_SynergySubclass ssc)
        {
            // Touch counting applies only to Touch and PressOrTouch.
            if (_interactionType != PressOperation.PressInteractionType.Touch
                && _interactionType != PressOperation.PressInteractionType.PressOrTouch)
            {
                return;
            }

            // avoid ending if one toucher is still touching the object
            if (_toucherCount <= 0)
            {
                return;
            }

            // Two pointers touching give a count of 2; the first leaving drops it to 1 with no
            // end, the second to 0, which ends once.
            _toucherCount--;
            if (_toucherCount == 0)
            {
                Debug.Log("Touch ended " + gameObject.name, gameObject);
                OnManipulationEndedPointer(ssc);
            }
        }

        private void OnTouchStarted(MRTK_SpherePointer_SynergySubclass ssc)
        {
            // Blocked starts are not counted, and unlike a grab start the touch path does not
            // block the wrist menu.
            if (_blockInteraction
                || AlignmentBlock()
                || (_interactionType != PressOperation.PressInteractionType.Touch
                    && _interactionType != PressOperation.PressInteractionType.PressOrTouch))
            {
                return;
            }

            // avoid starting again if we are already touching with one toucher
            _toucherCount++;
            if (_toucherCount == 1)
            {
                Debug.Log("Touch started " + gameObject.name, gameObject);
                OnManipulationStartedPointer(ssc);
            }
        }

        private void OnManipulationEnded(ManipulationEventData manipulationEventData)
        {
            // Combines the manipulator's forced flag with one already set by ChangedOwner.
            if (manipulationEventData.Forced)
            {
                _wasForceEnded = true;
            }

            // always unblock wrist menu
            UnblockWristMenu();
            OnManipulationEndedPointer(manipulationEventData.Pointer);
        }

        /// <summary>
        /// Shared end path for grabs and touches: picks hover highlight if a pointer still hovers,
        /// otherwise regular, then reports and resets _wasForceEnded so the next end starts as
        /// unforced.
        /// </summary>
        private void OnManipulationEndedPointer(IMixedRealityPointer pointer)
        {
            if (_hoverers.Count > 0)
            {
                if (_highlighter != null)
                {
                    _highlighter.EnableHover(_highlightSettings);
                }
            }
            else
            {
                if (_highlighter != null)
                {
                    _highlighter.EnableRegular(_highlightSettings);
                }
            }

            if (_highlighter != null)
            {
                _highlighter.ObjectInteractionUpdated(false);
            }

            _interacting = false;

            _interactionEnded?.Invoke(_wasForceEnded);

            _wasForceEnded = false;
        }

        /// <summary>
        /// Non-owners and objects set to end kinematic are frozen once manipulation ends, so a
        /// non-owner's copy does not keep moving under its own physics.
        /// </summary>
        private void OnPostManipulationEnded(ManipulationEventData data)
        {
            if (_rigidbody != null)
            {
                if (!_iAmOwner || _endAsKinematic)
                {
                    _rigidbody.isKinematic = true;
                }
            }
        }

        private void OnManipulationStarted(ManipulationEventData manipulationEventData)
        {
            // A blocked start skips the wrist-menu block and the start path, so _interacting stays
            // false and the start callback does not run.
            if (_blockInteraction || AlignmentBlock())
            {
                return;
            }

            BlockWristMenu(manipulationEventData.Pointer);
            OnManipulationStartedPointer(manipulationEventData.Pointer);
        }

        /// <summary>
        /// Shared start path for grabs and touches: makes the body dynamic so forces move it,
        /// clears highlights and ends any TransformController on this GameObject.
        /// </summary>
        private void OnManipulationStartedPointer(IMixedRealityPointer pointer)
        {
            if (_rigidbody)
            {
                _rigidbody.isKinematic = false;
            }

            if (_highlighter != null)
            {
                _highlighter.DisableRegular();
                _highlighter.DisableHover();
                _highlighter.ObjectInteractionUpdated(true);
            }

            // stop view stabilization when interacting with a step
            // to not confuse/distract user while manipulating
            var transformController = GetComponent<TransformController>();
            if (transformController != null)
            {
                transformController.End(true);
            }

            _interacting = true;
            _interactionStarted?.Invoke(pointer);
        }

        /// <summary>
        /// True puts every tracked collider back on the grab layer; false restores each one's
        /// stored original layer.
        /// </summary>
        public void UpdateNearGrabbablesState(bool enable)
        {
            foreach (var collider in _nearInteractionGrabbables)
            {
                collider.Key.gameObject.layer = enable ? LayerMask.NameToLayer(ColliderLayer) : collider.Value;
            }
        }

        /// <summary>
        /// Restores layers from any earlier Setup first, so a repeat call does not record the grab
        /// layer as an original. Earlier grabbables are not destroyed here; EnsureComponent reuses
        /// them, and TryAdd keeps the first layer when several colliders share one grabbable.
        /// </summary>
        private void SetupNearGrabbables(GameObject target)
        {
            foreach (var c in _nearInteractionGrabbables)
            {
                if (c.Key != null)
                {
                    c.Key.gameObject.layer = c.Value;
                }
            }

            _nearInteractionGrabbables.Clear();
            var desiredLayer = LayerMask.NameToLayer(ColliderLayer);
            foreach (var collider in target.GetComponentsInChildren<Collider>())
            {
                var grabbable = collider.EnsureComponent<NearInteractionGrabbable>();
                _nearInteractionGrabbables.TryAdd(grabbable, collider.gameObject.layer);
                collider.gameObject.layer = desiredLayer;
            }
        }

        /// <summary>
        /// Each layer is restored before its grabbable is destroyed; entries already destroyed are
        /// skipped.
        /// </summary>
        private void DestroyNearGrabbables(GameObject target)
        {
            // must not be blocked
            UnblockWristMenu();

            foreach (var c in _nearInteractionGrabbables)
            {
                if (c.Key == null)
                {
                    continue;
                }

                c.Key.gameObject.layer = c.Value;

                Destroy(c.Key);
            }

            _nearInteractionGrabbables.Clear();
        }

        /// <summary>
        /// Removing a pointer that was never added does nothing, yet the exit callback and
        /// highlight reset still run whenever the set ends up empty.
        /// </summary>
        private void OnHoverExited(ManipulationEventData args)
        {
            _hoverers.Remove(args.Pointer);

            if (_hoverers.Count == 0)
            {
                _hoverExited?.Invoke();

                if (_highlighter != null)
                {
                    _highlighter.DisableHover();
                    // in Grab Steps, we might be blockInteraction == true...
                    // and therefore not interacting and this won't be disabled otherwise...
                    _highlighter.EnableRegular(_highlightSettings);
                }
            }

            // Near-click pointers end their touch whether or not they passed the hover filter.
            if (args.Pointer is MRTK_SpherePointer_SynergySubclass ssc && ssc.PointerRole == MRTK_SpherePointer_SynergySubclass.Role.NearClick)
            {
                OnTouchEnded(ssc);
            }
        }

        private void OnHoverEntered(ManipulationEventData args)
        {
            // During alignment the early return also skips the touch start below.
            if (AlignmentBlock())
            {
                return;
            }

            //Hands only
            if (args.Pointer is not MRTK_SpherePointer_SynergySubclass
                || (IsValidFeedforwardHandPose(args.Pointer, this.gameObject)
                    && (args.Pointer as MRTK_SpherePointer_SynergySubclass).HasUnIgnoredAction(_manipulator.IgnoreInputActions)))
            {
                _hoverers.Add(args.Pointer);
                // The enter callback fires only for the first hoverer.
                if (_hoverers.Count == 1)
                {
                    _hoverEntered?.Invoke();
                }

                // object is not manipulated at the moment, highlight hover
                if (!_interacting)
                {
                    if (_highlighter != null)
                    {
                        _highlighter.EnableHover(_highlightSettings);
                        _highlighter.DisableRegular();
                    }
                }
            }

            if (args.Pointer is MRTK_SpherePointer_SynergySubclass ssc && ssc.PointerRole == MRTK_SpherePointer_SynergySubclass.Role.NearClick)
            {
                OnTouchStarted(ssc);
            }
        }

        /// <summary>
        /// The manipulator is destroyed even if EnsureComponent found it already present; _collider
        /// is set only when Setup added one.
        /// </summary>
        private void OnDestroy()
        {
            DestroyNearGrabbables(_interactableObject);

            if (_manipulator != null)
            {
                Destroy(_manipulator);
            }

            if (_constraint != null)
            {
                Destroy(_constraint);
            }

            if (_collider != null)
            {
                _procedurePlayer.DeVisualizeColliderIfEditor(_collider);
                Destroy(_collider);
            }
        }

        /// <summary>
        /// No object or no pose overrider means any pose is accepted; otherwise the overrider
        /// decides per pointer.
        /// </summary>
        private bool IsValidFeedforwardHandPose(IMixedRealityPointer pointer, GameObject focusedObject)
        {
            if (focusedObject == null)
            {
                return true;
            }

            var handPoseOverrider = focusedObject.GetComponent<MRTK_HandPoseOverrider>();
            if (handPoseOverrider == null)
            {
                return true;
            }

            return handPoseOverrider.GetHandPoseConfiguration(pointer, out _);
        }

        private bool AlignmentBlock()
        {
            // Null until the async lookup in Setup completes, which counts as not blocked.
            if (_alignmentState == null)
            {
                return false;
            }

            return _alignmentState.AlignmentState.Value == AnchorAlignmentState.EAlignmentState.InProgress;
        }

        /// <summary>
        /// Block wrist menu for this hand.
        /// 
        /// Hand or controller the pointer belongs to gets blocked.
        /// Store that state so we are able to unblock the correct hand.
        /// </summary>
        /// <param name="pointer"></param>
        private void BlockWristMenu(IMixedRealityPointer pointer)
        {
            // Only left or right handedness blocks; anything else leaves _currentManipulator
            // unchanged.
            if (pointer != null && pointer.Controller != null)
            {
                var handedness = pointer.Controller.ControllerHandedness;

                XRDeviceType manipulator = XRDeviceType.Hand_Lost;
                if (handedness == Handedness.Left)
                {
                    manipulator = XRDeviceType.Hand_Left;
                }

                if (handedness == Handedness.Right)
                {
                    manipulator = XRDeviceType.Hand_Right;
                }

                if (manipulator is XRDeviceType.Hand_Left or XRDeviceType.Hand_Right)
                {
                    _currentManipulator = manipulator;
                    WristMenuXRController.BlockHandedness(manipulator);
                }
            }
        }

        /// <summary>
        /// _currentManipulator is only ever assigned a hand, so after the first block every later
        /// call unblocks that hand again.
        /// </summary>
        private void UnblockWristMenu()
        {
            if (_currentManipulator is XRDeviceType.Hand_Left or XRDeviceType.Hand_Right)
            {
                WristMenuXRController.UnblockHandedness(_currentManipulator);
            }
        }
    }
}
