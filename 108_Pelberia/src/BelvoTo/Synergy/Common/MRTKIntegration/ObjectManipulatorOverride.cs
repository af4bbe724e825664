/*
 * Extends the MRTK object manipulator so that pointer events and manipulation handlers only reach
 * the base class when a series of gates allow them. The gates are the public AllowInteractions and
 * AllowTwoHandInteractions switches, the Locked flag, lists of input actions to ignore, and the
 * Active flag of a BoundsControlOverride found on the same object. CannotUsePointerEvent holds the
 * per-platform rule: off VR every gate applies, while in VR a near (sphere) pointer is still let
 * through when bounds control is inactive. While a manipulation runs, the rigidbody uses
 * continuous speculative collision detection, and its earlier mode is restored when the
 * manipulation ends. In VR, a near grab refused because of the lock or an ignored action can raise
 * an info popup. Awake must run before any event, because it caches the platform setup and the
 * bounds control that the gates read.
 */
using System;
using System.Collections.Generic;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.Physics;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;
using Pelberia.Common.Setup;
using DG.Tweening;
using Pelberia.Common.Procedures;
using Photon.Pun;
using Pelberia.Common;
using System.Linq;
using Synergy.StateManager;
using Synergy.SynergyAppState;
using BelvoTo.Synergy.Shared;

namespace BelvoTo.Synergy.Common.MRTKIntegration
{
    public class ObjectManipulatorOverride : ObjectManipulator
    {
        #region Variables
        [Header("IMPORTANT")]
        [SerializeField]
        [Tooltip("Deactivate move, rotate, and scale lerp times on near interaction.")]
        private bool deactivateLerpOnNearInteraction = true;

        /// <summary>
        /// Ignored actions checked off VR and when no platform setup instance was available in
        /// Awake.
        /// </summary>
        [SerializeField]
        [Tooltip("MRTK input actions to be ignored when receiving mixed reality pointer events")]
        private List<MixedRealityInputAction> _ignoreInputActions;
        /// <summary>
        /// Ignored actions checked instead of _ignoreInputActions when the platform type is VR.
        /// </summary>
        [SerializeField]
        [Tooltip("MRTK input actions to be ignored when receiving mixed reality pointer events (VR only)")]
        private List<MixedRealityInputAction> _ignoreInputActionsVr;

        /// <summary>
        /// Returned by TwoHandIncreaseScaleThreshhold and TwoHandDecreaseScaleThreshhold, so these
        /// inspector values feed the base class's two-hand scaling decision.
        /// </summary>
        [SerializeField]
        [Tooltip("Threshhold to determine when two-hand upscaling should be triggered.")]
        public float twoHandIncreaseScaleThreshhold = .6f;

        [SerializeField]
        [Tooltip("Threshhold to determine when two-hand downscaling should be triggered.")]
        public float twoHandDecreaseScaleThreshhold = .5f;

        /// <summary>
        /// Copied into moveLogic.pointerPosIndependentOfHeadEnabled once in Awake; changing it
        /// afterwards has no effect.
        /// </summary>
        [SerializeField]
        private bool _pointerPosIndependentOfHead = true;

        /// <summary>
        /// When false, every pointer and manipulation handler below returns before calling the
        /// base, so no grab can start or update; only the release of an ongoing drag is passed on.
        /// </summary>
        public bool AllowInteractions = true;
        /// <summary>
        /// Gates only the two-hand start and update handlers; one-hand moves still follow
        /// AllowInteractions alone.
        /// </summary>
        public bool AllowTwoHandInteractions { get; set; } = true;
        /// <summary>
        /// Saved when a manipulation starts and written back when it ends, so the rigidbody returns
        /// to its own setting.
        /// </summary>
        private CollisionDetectionMode _defaultCollisionDetectionMode;
        private BoundsControlOverride _boundsControlOverride;
        private PlatformSpecificSetup _platform;
        private Coroutine _determineDragCoroutine;
        private bool _isDragged;
        private bool _locked;
        private bool _showNearGrabLockPopup = true;
        private global::Synergy.Modules.PopupSystem.SynergyPopup _nearGrabLockPopup;

        /// <summary>
        /// Setting the same value again does nothing; switching to true ends any manipulation in
        /// progress, and switching back to false does not restart it.
        /// </summary>
        public bool Locked
        {
            get => _locked;
            set
            {
                if (_locked == value) return;
                _locked = value;

                if (_locked)
                    ForceEndManipulation();
            }
        }

        public bool ShowNearGrabLockPopup
        {
            get => _showNearGrabLockPopup;
            set => _showNearGrabLockPopup = value;
        }

        public bool IsDragged => _isDragged;
        #endregion
        protected override void Awake()
        {
            base.Awake();

            moveLogic.pointerPosIndependentOfHeadEnabled = _pointerPosIndependentOfHead;
            _boundsControlOverride = GetComponent<BoundsControlOverride>();
            _platform = PlatformSpecificSetup.Instance;
        }

        #region Handler Methods
        /// <summary>
        /// The collision mode is saved before it is overridden, which is what lets
        /// HandleManipulationEnded restore it.
        /// </summary>
        public override void HandleManipulationStarted()
        {
            if (!AllowInteractions)
                return;

            base.HandleManipulationStarted();
            if (RigidBody != null)
            {
                _defaultCollisionDetectionMode = RigidBody.collisionDetectionMode;
                RigidBody.collisionDetectionMode = CollisionDetectionMode.ContinuousSpeculative;
            }
        }

        protected override float TwoHandIncreaseScaleThreshhold()
        {
            return twoHandIncreaseScaleThreshhold;
        }

        protected override float TwoHandDecreaseScaleThreshhold()
        {
            return twoHandDecreaseScaleThreshhold;
        }

        protected override void HandleManipulationEnded(Vector3 pointerGrabPoint, Vector3 pointerVelocity, Vector3 pointerAnglularVelocity, bool wasForced = false)
        {
            if (!AllowInteractions)
                return;

            base.HandleManipulationEnded(pointerGrabPoint, pointerVelocity, pointerAnglularVelocity, wasForced);
            if (RigidBody != null)
                RigidBody.collisionDetectionMode = _defaultCollisionDetectionMode;

            // Copies the current local scale into InitialScale and clears ScaleStarted, so the
            // scale baseline is where this manipulation left the object.
            InitialScale = new Vector3(HostTransform.localScale.x, HostTransform.localScale.y, HostTransform.localScale.z);
            ScaleStarted = false;
        }

        public override void OnPointerClicked(MixedRealityPointerEventData eventData)
        {
            if (!AllowInteractions)
                return;

            if (CannotUsePointerEvent(eventData))
                return;

            base.OnPointerClicked(eventData);
        }

        public override void OnPointerDown(MixedRealityPointerEventData eventData)
        {
            if (!AllowInteractions)
                return;

            if (CannotUsePointerEvent(eventData))
            {
                // Off VR a refused press is dropped silently; in VR the popup is only considered
                // when the refusal came from the lock or a VR-ignored action, not from inactive
                // bounds control.
                if (_platform.PlatformType == PlatformState.Type.Vr)
                {
                    if (_locked || _ignoreInputActionsVr.Contains(eventData.MixedRealityInputAction))
                    {
                        if(_showNearGrabLockPopup)
                        {
                            var pointerType = eventData.Pointer.GetType();
                            // Only sphere pointers, or types derived from them, count as near
                            // grabs that earn the popup.
                            if (pointerType.IsSubclassOf(typeof(SpherePointer)) || pointerType == typeof(SpherePointer))
                                CallNearGrabInfoPopup();
                        }                        
                    }
                }
                
                return;
            }

            if (_determineDragCoroutine != null)
            {
                StopCoroutine(_determineDragCoroutine);
                _determineDragCoroutine = null;
            }

            base.OnPointerDown(eventData);
        }

        /// <summary>
        /// Clearing _isDragged on every release that gets through keeps IsDragged false once the
        /// pointer is up.
        /// </summary>
        public override void OnPointerUp(MixedRealityPointerEventData eventData)
        {
            if (!AllowInteractions && !_isDragged)
                return;

            _isDragged = false;
            base.OnPointerUp(eventData);
        }

        public override void OnPointerDragged(MixedRealityPointerEventData eventData)
        {
            if (!AllowInteractions)
                return;

            // In VR, unless dragging with both pointers is allowed, drag events that carry no
            // input action are dropped before the other checks.
            if (_allowToDragWithBothPointers == false && PlatformSpecificSetup.State.IsVR.Value)
            {
                if (eventData.MixedRealityInputAction == MixedRealityInputAction.None)
                    return;
            }

            if (CannotUsePointerEvent(eventData))
                return;

            _isDragged = true;
            base.OnPointerDragged(eventData);
        }

        /// <summary>
        /// Returns true when the event must be ignored. Example in VR with bounds control inactive:
        /// a SpherePointer press on an unlocked object with a non-ignored action returns false,
        /// while a far pointer press returns true. Off VR, or with no platform setup, inactive
        /// bounds control refuses every pointer, and there is no near-pointer exception.
        /// </summary>
        private bool CannotUsePointerEvent(MixedRealityPointerEventData eventData)
        {
            if (_platform == null)
            {
                if (_locked || _ignoreInputActions.Contains(eventData.MixedRealityInputAction) || _boundsControlOverride.Active == false)
                    return true;
            }
            else if (_platform.PlatformType == PlatformState.Type.Vr)
            {
                if (_locked || _ignoreInputActionsVr.Contains(eventData.MixedRealityInputAction))
                    return true;

                if (_boundsControlOverride.Active == false)
                {
                    var pointerType = eventData.Pointer.GetType();
                    if (pointerType.IsSubclassOf(typeof(SpherePointer)) || pointerType == typeof(SpherePointer))
                    {
                        return false;
                    }

                    return true;
                }
            }
            else
            {
                if (_locked || _ignoreInputActions.Contains(eventData.MixedRealityInputAction) || _boundsControlOverride.Active == false)
                    return true;
            }

            return false;
        }

        public override void HandleTwoHandManipulationStarted()
        {
            if (!AllowInteractions || !AllowTwoHandInteractions)
                return;

            base.HandleTwoHandManipulationStarted();
        }

        public override void HandleTwoHandManipulationUpdated()
        {
            if (!AllowInteractions || !AllowTwoHandInteractions)
                return;

            base.HandleTwoHandManipulationUpdated();
        }

        public override void HandleOneHandMoveStarted()
        {
            if (!AllowInteractions)
                return;

            base.HandleOneHandMoveStarted();
        }

        public override void HandleOneHandMoveUpdated()
        {
            if (!AllowInteractions)
                return;

            base.HandleOneHandMoveUpdated();
        }
        #endregion

        /// <summary>
        /// A popup is created only while the field holds none, so repeated refused near grabs do
        /// not stack popups.
        /// </summary>
        private void CallNearGrabInfoPopup()
        {
            if (_nearGrabLockPopup == null)
            {
                var popupSettings = new global::Synergy.Modules.PopupSystem.PopupSettings()
                {
                    Message = "This viewer is locked.",
                    MessageType = global::Synergy.Modules.PopupSystem.PopupManager.MessageType.Info,
                };

                _nearGrabLockPopup = global::Synergy.Modules.PopupSystem.PopupManager.Instance.CallFadePopup(popupSettings);
            }
        }
    }
}
