/*
 * Registers the poke pointer on this GameObject with the toolkit input system as a standalone
 * input source for as long as this component is enabled. OnEnable wraps the pointer in a new
 * generic input source and links the two both ways. It makes this component the pointer's
 * controller, raises source detected and moves a finger cursor found under the parent onto the
 * finger transform. OnDisable raises source lost and drops the source, so each enable creates and
 * announces a fresh source. The controller members return fixed values: not tracked, any hand, no
 * interactions and zero velocity.
 */
using System;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Input;
using UnityEngine;
using Microsoft.MixedReality.Toolkit.Utilities;

namespace BelvoTo.Synergy.Common.MRTKIntegration
{
    public class SynergyUIPoker : MonoBehaviour, IMixedRealityController
    {
        public const string SynergyUIPokeName = "SynergyUIPoke";
        
        [SerializeField]
        private Transform _fingerLocation;
        private IMixedRealityInputSource _inputSource;

        // IMixedRealityController implementation
        public bool Enabled { get; set; } = true;
        public TrackingState TrackingState => TrackingState.NotTracked;
        public Handedness ControllerHandedness => Handedness.Any;
        public IMixedRealityInputSource InputSource => _inputSource;
        public IMixedRealityControllerVisualizer Visualizer => null;
        public bool IsPositionAvailable => true;
        public bool IsPositionApproximate => false;
        public bool IsRotationAvailable => true;
        public MixedRealityInteractionMapping[] Interactions => Array.Empty<MixedRealityInteractionMapping>();
        public Vector3 AngularVelocity => Vector3.zero;
        public Vector3 Velocity => Vector3.zero;
        public bool IsInPointingPose => true;


        private void OnEnable()
        {
            SynergyPokePointer synergyPokePointer = GetComponent<SynergyPokePointer>();

            // The pointer needs both the source that lists it and, on the next line, a back link
            // to that same source.
            _inputSource = new BaseGenericInputSource(SynergyUIPokeName, new IMixedRealityPointer[] { synergyPokePointer });
            synergyPokePointer.SetInputSourceParent(_inputSource);
            synergyPokePointer.Controller = this;

            // The null-conditional skips the detected event when no input system is registered,
            // and the source is still built and kept.
            CoreServices.InputSystem?.RaiseSourceDetected(_inputSource, null);

            // The search runs through the parent's whole hierarchy, which includes this object, so
            // transform.parent must be non-null here.
            var cursor = transform.parent.GetComponentInChildren<SynergyFingerCursor>();
            if (cursor != null && _fingerLocation != null) {
                // Keeping world position during reparenting and then zeroing the local position
                // places the cursor exactly at the finger point.
                cursor.transform.SetParent(_fingerLocation, worldPositionStays: true);
                cursor.transform.localPosition = Vector3.zero;
            }
        }

        private void OnDisable()
        {
            // Raises source lost for the same source instance that OnEnable announced, then clears
            // it.
            CoreServices.InputSystem?.RaiseSourceLost(_inputSource, null);
            _inputSource = null;
        }
    }
}
