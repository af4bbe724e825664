/*
 * Constrains moves of a manipulated object to follow hand-specific grab points. In VR, the object
 * is placed at the active pointer plus the grab point's offset, rotated by the pointer and
 * optionally scaled by the object's world scale, and it takes the pointer rotation combined with
 * the grab point's rotation. Off VR only the rotation is set, taken from a custom operation
 * rotation, else from the configured rotation, else from the operation rotation. Before
 * ApplyConstraint runs in VR, SetGrabPointData must supply the lists and SetActivePointer must
 * choose the pointer and grab point. Grab data also configures a hand pose overrider, and on
 * visionOS the positions are shifted by a small per-hand offset.
 */
using DG.Tweening;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.Utilities;
using Photon.Pun;
using Pelberia.Common;
using Pelberia.Common.Multiplayer.Avatars;
using Pelberia.Common.Procedures;
using Pelberia.Common.Setup;
using Synergy.SynergyAppState;
using System.Collections.Generic;
using UnityEngine;

namespace BelvoTo.Synergy.Common.MRTKIntegration
{
    public class OffsetTransformConstraint : TransformConstraint
    {
        public override TransformFlags ConstraintType => TransformFlags.Move;
        private IMixedRealityPointer _pointer;
        private bool _scaleGrabPointPositionsWithObject = true;
        private PlatformSpecificSetup _platform;
        private MRTK_HandPoseOverrider _handPoseOverrider;

        private List<GrabPointData> _rightGrabPoints;
        private List<GrabPointData> _leftGrabPoints;
        /// <summary>
        /// Null means no rotation came from content configuration, and ApplyConstraint then falls
        /// back to _operationNonVrRotation.
        /// </summary>
        private Vector3? _originalNonVrRotation;
        private Vector3 _operationNonVrRotation = Vector3.zero;
        private bool _operationNonVrRotationIsCustom = false;
        private GrabPointData _activeGrabPoint;

        /// <summary>
        /// Evaluates to (0.008, 0, 0.003) for the left hand, with x mirrored to -0.008 for the
        /// right.
        /// </summary>
        private readonly Vector3 _visionOsGrabPointOffsetLeft = new Vector3(.08f, 0, .03f) * .1f;
        private readonly Vector3 _visionOsGrabPointOffsetRight = new Vector3(-.08f, 0, .03f) * .1f;


        private void Awake()
        {
            _platform = PlatformSpecificSetup.Instance;
        }

        public override void ApplyConstraint(ref MixedRealityTransform mixedRealityTransform)
        {
            if (_platform.PlatformType == PlatformState.Type.Vr)
            {
                // Example: grab point position (0, 0, 0.1), identity pointer rotation and
                // lossyScale (2, 2, 2) put the object 0.2 in front of the pointer; with scaling
                // turned off it is 0.1.
                mixedRealityTransform.Position = _pointer.Position + Vector3.Scale(_pointer.Rotation * _activeGrabPoint.Position, _scaleGrabPointPositionsWithObject ? transform.lossyScale : Vector3.one);
                mixedRealityTransform.Rotation = _pointer.Rotation * Quaternion.Euler(_activeGrabPoint.Rotation);
            }
            else
            {
                if (_operationNonVrRotationIsCustom)
                {
                    mixedRealityTransform.Rotation = Quaternion.Euler(_operationNonVrRotation);
                }
                else
                {
                    if (_originalNonVrRotation != null)
                        mixedRealityTransform.Rotation = UnityEngine.Quaternion.Euler(_originalNonVrRotation.Value);
                    else
                        mixedRealityTransform.Rotation = UnityEngine.Quaternion.Euler(_operationNonVrRotation);
                }
            }
        }

        public void SetOperationNonVrRotation(Vector3 vector3, bool isCustom)
        {
            _operationNonVrRotationIsCustom = isCustom;
            _operationNonVrRotation = vector3;
        }

        /// <summary>
        /// Returns the entry at index, which must be within the list; a null or empty list yields a
        /// fresh default GrabPointData instead.
        /// </summary>
        public GrabPointData GetGrabPoint(bool rightHand, int index = 0)
        {
            if (rightHand)
            {
                if (_rightGrabPoints.IsNullOrEmpty() == false)
                    return _rightGrabPoints[index];

                return new GrabPointData();
            }
            else
            {
                if (_leftGrabPoints.IsNullOrEmpty() == false)
                    return _leftGrabPoints[index];

                return new GrabPointData();
            }
        }

        public void SetActivePointer(IMixedRealityPointer pointer)
        {
            _pointer = pointer;
            // A missing controller, or any handedness other than Right, selects the left-hand grab
            // points.
            _activeGrabPoint = GetGrabPoint(pointer.Controller?.ControllerHandedness == Handedness.Right);
        }

        /// <summary>
        /// Adds the grab points that are passed to the Object
        /// </summary>
        public void SetGrabPointData(List<GrabPointData> rightGrabPoints, List<GrabPointData> leftGrabPoints,
            Vector3? nonVrRotation, bool scaleGrabPointPositionsWithObject, bool fromContentConfiguration)
        {
            _scaleGrabPointPositionsWithObject = scaleGrabPointPositionsWithObject;

            // Lists are only replaced when they have content, so a null or empty argument keeps
            // the previous grab points.
            if (rightGrabPoints.HasContent())
            {
                _rightGrabPoints = rightGrabPoints;
                // The entries are shifted in place, so the caller's GrabPointData objects change,
                // and passing the same objects again shifts them a second time.
                AdjustVisionOsGrabPoints(_rightGrabPoints, _visionOsGrabPointOffsetRight);
            }

            if (leftGrabPoints.HasContent())
            {
                _leftGrabPoints = leftGrabPoints;
                AdjustVisionOsGrabPoints(_leftGrabPoints, _visionOsGrabPointOffsetLeft);
            }

            // Only a call from content configuration replaces the stored rotation, including with
            // null; other calls keep it.
            if (fromContentConfiguration)
            {
                _originalNonVrRotation = nonVrRotation;
            }

            // The overrider is reused if it already exists, and it is given closed as the grab
            // pose and open as the release pose.
            _handPoseOverrider = gameObject.EnsureComponent<MRTK_HandPoseOverrider>();
            _handPoseOverrider.Setup(_rightGrabPoints, _leftGrabPoints, HandPose.HandClosed,
                HandPose.Open, new List<HandPose> { HandPose.HandClosed });
        }

        private void AdjustVisionOsGrabPoints(List<GrabPointData> grabPoints, Vector3 offset)
        {
            if (PlatformSpecificSetup.State.IsVisionOS == false || grabPoints.HasContent() == false)
                return;

            foreach (var element in grabPoints)
            {
                element.Position += offset;
            }
        }

        public (List<GrabPointData>, List<GrabPointData>) GetGrabPoints()
        {
            return (_rightGrabPoints, _leftGrabPoints);
        }

        /// <summary>
        /// Flags the overrider before destroying it and resets the operation rotation; the rotation
        /// from content configuration is kept for later use.
        /// </summary>
        public void DisableConstraint()
        {
            _handPoseOverrider.BeingDestroyed = true;
            Destroy(_handPoseOverrider);
            _operationNonVrRotation = Vector3.zero;
            _operationNonVrRotationIsCustom = false;
            enabled = false;
        }
    }
}
