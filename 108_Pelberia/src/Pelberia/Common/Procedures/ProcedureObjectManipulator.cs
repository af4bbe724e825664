/*
 * Extends the toolkit's ObjectManipulator to filter which pointer presses may start a manipulation
 * and to report when one has ended. A press is dropped if it carries no input action, if on AR its
 * action is in IgnoreInputActions, or while the shared anchor alignment state is Alignment. On AR,
 * an accepted press first ends any manipulation already running, unless PreventSteal holds and the
 * press comes from another hand. After the base end handling runs, OnPostManipulationEnded is
 * raised with the grab point and velocities.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.Utilities;
using Pelberia.Common.Setup;
using Synergy.StateManager;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    public class ProcedureObjectManipulator : ObjectManipulator
    {
        // MARK: - Events
        public event Action<ManipulationEventData> OnPostManipulationEnded;

        // MARK: - Variables
        public List<MixedRealityInputAction> IgnoreInputActions;
        public bool PreventSteal;
        private PlatformSpecificSetup _platform;
        private Handedness _activeHandType;
        private Transform _homingTarget;

        private Synergy.SynergyAppState.AnchorAlignmentState _alignmentState;

        // MARK: - Setup
        protected override async void Awake()
        {
            base.Awake();
            _platform = PlatformSpecificSetup.Instance;
            // This is awaited after base.Awake has returned, so until it completes _alignmentState
            // is null and AlignmentBlock lets every press through.
            _alignmentState = await SynergyStateManager.GetSingletonAsync<Synergy.SynergyAppState.AnchorAlignmentState>(this);
        }

        // MARK: - Input Handling
        public override void OnPointerDown(MixedRealityPointerEventData eventData)
        {
            if (CannotUsePointerEvent(eventData) || AlignmentBlock())
            {
                return;
            }

            if (_platform.PlatformType == Synergy.SynergyAppState.PlatformState.Type.AR)
            {
                // Without PreventSteal, every AR press ends the current manipulation. With it,
                // only a press from the hand recorded at the last accepted press does so.
                if (!PreventSteal || _activeHandType == eventData.Handedness)
                {
                    ForceEndManipulation();
                }
            }

            // The hand is recorded before the base call so that the next press can be compared
            // against it.
            _activeHandType = eventData.Handedness;
            base.OnPointerDown(eventData);
        }

        public void ForceSetRigidbodyProperties(bool kinematicOn)
        {
            // These overwrite the base's saved rigidbody values. Gravity is set to true whatever
            // the argument is.
            wasKinematic = kinematicOn;
            wasGravity = true;
        }

        private bool CannotUsePointerEvent(MixedRealityPointerEventData eventData)
        {
            if (_platform.PlatformType == Synergy.SynergyAppState.PlatformState.Type.AR &&
                IgnoreInputActions.Contains(eventData.MixedRealityInputAction)) {
                return true;
            }

            // Events with the None action are rejected on every platform, not only on AR.
            return eventData.MixedRealityInputAction.Id == MixedRealityInputAction.None.Id;
        }

        protected override void HandleManipulationEnded(Vector3 pointerGrabPoint, Vector3 pointerVelocity, Vector3 pointerAnglularVelocity, bool wasForced = false)
        {
            base.HandleManipulationEnded(pointerGrabPoint, pointerVelocity, pointerAnglularVelocity, wasForced);
            
            // This is raised only after the base method returns, so handlers see the state left by
            // the base end handling.
            OnPostManipulationEnded?.Invoke(new ManipulationEventData()
            {
                ManipulationSource = this.gameObject,
                PointerCentroid = pointerGrabPoint,
                PointerVelocity = pointerVelocity,
                PointerAngularVelocity = pointerAnglularVelocity
            });
        }

        public void SetHomingTarget(Transform target)
        {
            _homingTarget = target;
        }

        private void OnDisable()
        {
            // Any manipulation still running is ended when the component is disabled.
            ForceEndManipulation();
        }

        private bool AlignmentBlock()
        {
            if (_alignmentState == null)
                return false;
            return _alignmentState.AlignmentState.Value == Synergy.SynergyAppState.AnchorAlignmentState.EAlignmentState.Alignment;
        }

        /// <summary>
        /// This returns null until SetHomingTarget is called.
        /// </summary>
        protected override Transform DepthHomingTarget() => _homingTarget;
    }
}
