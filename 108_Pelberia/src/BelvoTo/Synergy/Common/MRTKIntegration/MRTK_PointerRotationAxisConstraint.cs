/*
 * MRTK transform constraint that limits a manipulated object's rotation to one local axis.
 * SetupConstraints must run first; SetActivePointer starts an interaction and InteractionStopped
 * ends it. On Oculus the rotation builds up from pointer motion and is clamped between 0 and the
 * target angle. Elsewhere the manipulator's rotation is reduced to its twist about the axis. Each
 * LateUpdate reports a 0..1 progress and a dead-zone flag through the callback.
 */
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.Utilities;
using Pelberia.Common;
using Pelberia.Common.Procedures;
using Pelberia.Common.Setup;
using Synergy.SynergyAppState;
using System;
using UnityEngine;
using static Pelberia.Common.Procedures.TransformOperation;

namespace BelvoTo.Synergy.Common.MRTKIntegration
{
    /// <summary>
    /// Restricts the rotation of a game object along the specified axis.
    /// Add to any GameObject that does not generally need a rotation damper and needs to be constrained on one particular axis.
    /// </summary>
    public class MRTK_PointerRotationAxisConstraint : TransformConstraint
    {
        /// <summary>
        /// Set by SetActivePointer; read on the Oculus path and when taking the starting direction.
        /// </summary>
        private IMixedRealityPointer _pointer;

        private Quaternion _previousPointerRotation;

        private Quaternion _startRotation;

        /// <summary>
        /// Unit local axis, one of right, up or forward, chosen in SetupConstraints.
        /// </summary>
        private Vector3 _localRotationAxis;

        /// <summary>
        /// Clamped angle in degrees; it drives the object's rotation and the reported progress.
        /// </summary>
        private float _currentAngle;

        /// <summary>
        /// Unclamped sum during an interaction, so overshoot must be undone first: with a target of
        /// 90, turning to 120 holds the object at 90, and turning back 20 gives 100, still 90.
        /// </summary>
        private float _fullAngle;

        /// <summary>
        /// Degrees before the target at which the dead-zone flag turns true.
        /// </summary>
        private float _deadZone;

        /// <inheritdoc />
        public override TransformFlags ConstraintType => TransformFlags.Rotate;

        private TransformRotateMode _rotateMode;

        public override void ApplyConstraint(ref MixedRealityTransform mixedRealityTransform)
        {
            // Rotation from the start rotation to the one the manipulator requests; used directly
            // only off Oculus.
            var deltaRotation = Quaternion.Inverse(_startRotation) * mixedRealityTransform.Rotation;
            if (PlatformSpecificSetup.Instance.PlatformType == PlatformState.Type.Oculus)
            {
                if (_rotateMode == TransformRotateMode.Controller)
                {
                    // Controller mode measures how far the pointer itself turned since the last
                    // call.
                    deltaRotation = _pointer.Rotation * Quaternion.Inverse(_previousPointerRotation);
                }
                else
                {
                    // Otherwise the rotation is taken from the pointer's swing around the axis,
                    // between last call's direction and this one.
                    var pointerDirection = GetPointerDirectionOnPlane();
                    deltaRotation.SetFromToRotation(_previousDirection, pointerDirection);
                    _previousDirection = pointerDirection;
                }

                // The twist is measured about the axis in world space, because the pointer deltas
                // are in world space.
                _fullAngle += GetEulerAxis(deltaRotation, transform.TransformDirection(_localRotationAxis));
                // ClampValue orders the limits, so negative targets work too.
                _currentAngle = ClampValue(_fullAngle, 0, _totalDistance);

                // Rebuilt as a pure turn about the local axis by the clamped angle, measured from
                // the start rotation.
                deltaRotation = SetEulerAxis(_currentAngle, _localRotationAxis);
                _previousPointerRotation = _pointer.Rotation;
            }
            else
            {
                // Off Oculus the requested rotation keeps only its twist about the axis and is not
                // clamped.
                deltaRotation = SetEulerAxis(GetEulerAxis(deltaRotation, _localRotationAxis), _localRotationAxis);
            }
            transform.localRotation = _startRotation * deltaRotation;
            // The constrained world rotation is copied back so the manipulator applies it.
            mixedRealityTransform.Rotation = transform.rotation;
        }

        private float GetEulerAxis(Quaternion deltaRotation, Vector3 axis)
        {
            // Only the twist about the axis is measured, taken from the quaternion's components
            // along the axis, so any tilt off the axis is ignored.
            var vectorPart = new Vector3(deltaRotation.x, deltaRotation.y, deltaRotation.z);
            // Example: 90 degrees about up is (0, 0.7071, 0, 0.7071); the dot is 0.7071, atan2
            // gives 45, and doubling gives 90.
            var twistAngle = 2f * Mathf.Atan2(Vector3.Dot(vectorPart, axis.normalized), deltaRotation.w) * Mathf.Rad2Deg;
            // Wraps into -180..180, so a twist of 270 comes back as -90.
            return Mathf.DeltaAngle(0f, twistAngle);
        }

        private Vector3 RandomTangent(Vector3 vector)
        {
            // Get a normalized normal of the vector
            Vector3 norm = vector.normalized;
            Vector3 arbitrary = new Vector3(-norm.z, norm.x, norm.y);

            Vector3 tangent = Vector3.Cross(norm, arbitrary);
            Vector3 bitangent = Vector3.Cross(norm, tangent);
            float randomTheta = UnityEngine.Random.Range(-Mathf.PI, Mathf.PI);
            return tangent * Mathf.Sin(randomTheta) + bitangent * Mathf.Cos(randomTheta);
        }

        private Quaternion SetEulerAxis(float accumulatedAngle, Vector3 rotationAxis)
        {
            // With a unit x, y or z axis only one Euler component is nonzero: up with 45 gives
            // Euler(0, 45, 0).
            return Quaternion.Euler(rotationAxis.normalized * accumulatedAngle);
        }

        private Vector3 GetPointerDirectionOnPlane()
        {
            var axis = transform.TransformDirection(_localRotationAxis);
            // The pointer and object positions are both flattened onto the plane normal to the
            // axis; their difference points from the axis toward the pointer.
            var projectOnPlaneForward = Vector3.ProjectOnPlane(_pointer.Position, axis);

            Vector3 origin = transform.position;
            var projectOnPlaneOrigin = Vector3.ProjectOnPlane(origin, axis);

            return projectOnPlaneForward - projectOnPlaneOrigin;
        }

        /// <summary>
        /// Example: ClampValue(x, 0, -90) clamps x into -90..0.
        /// </summary>
        private float ClampValue(float clampedValue, float startValue, float destinationValue)
        {
            if (startValue < destinationValue)
            {
                return Mathf.Clamp(clampedValue, startValue, destinationValue);
            }
            else
            {
                return Mathf.Clamp(clampedValue, destinationValue, startValue);
            }
        }
        private bool _isInteracting;
        private Vector3 _previousDirection;
        /// <summary>
        /// The sum restarts from the clamped angle, dropping any earlier overshoot, and a baseline
        /// is captured so the first ApplyConstraint sees only new motion.
        /// </summary>
        public void SetActivePointer(IMixedRealityPointer pointer)
        {
            _pointer = pointer;
            _isInteracting = true;
            _fullAngle = _currentAngle;
            if (_rotateMode == TransformRotateMode.Controller)
            {
                _previousPointerRotation = _pointer.Rotation;
            }
            else
            {
                _previousDirection = GetPointerDirectionOnPlane();
            }
        }

        /// <summary>
        /// After this, LateUpdate folds rotation changes from other sources into the angle.
        /// </summary>
        public void InteractionStopped()
        {
            _isInteracting = false;
        }

        private float _totalDistance;

        /// <summary>
        /// Any axis value other than X or Y falls back to Z. degreesToRotate may be negative;
        /// deadZone is in degrees.
        /// </summary>
        public void SetupConstraints(Quaternion startRotation, float degreesToRotate, float deadZone, TransformAxis axis, TransformRotateMode rotateMode, Action<float, bool> progressUpdated)
        {
            switch (axis)
            {
                case TransformAxis.X:
                    _localRotationAxis = Vector3.right;
                    break;
                case TransformAxis.Y:
                    _localRotationAxis = Vector3.up;
                    break;
                case TransformAxis.Z:
                default:
                    _localRotationAxis = Vector3.forward;
                    break;
            }
            _totalDistance = degreesToRotate;
            _deadZone = deadZone;
            _startRotation = startRotation;
            _rotateMode = rotateMode;
            _progressUpdated = progressUpdated;
            // Seeded so the first LateUpdate measures only changes made after setup.
            _previousRotation = transform.localRotation;
        }
        Action<float, bool> _progressUpdated;
        Quaternion _previousRotation;
        private void LateUpdate()
        {
            if (!_isInteracting)
            {
                // Outside an interaction, rotation changes made by other code are added to the
                // angle and clamped.
                var deltaPreviousRotation = Quaternion.Inverse(_previousRotation) * transform.localRotation;
                _currentAngle += GetEulerAxis(deltaPreviousRotation, _localRotationAxis);
                _currentAngle = ClampValue(_currentAngle, 0, _totalDistance);
            }
            // Stored every frame so each delta covers one frame only.
            _previousRotation = transform.localRotation;

            var absCurrentAngle = Mathf.Abs(_currentAngle);
            var absTotal = Mathf.Abs(_totalDistance);
            // Absolute values let negative targets report the same progress: -45 of -90 gives 0.5.
            var progress = Mathf.Clamp01(absCurrentAngle / absTotal);
            // Now do deadzone calculations
            var deadZoneAngle = absTotal - _deadZone;
            // Example: a target of 30 with a dead zone of 40 gives -10, which becomes 28.5.
            if(deadZoneAngle < 0f)
            {
                // Then give a modest 5% pad to calc correctly
                deadZoneAngle = absTotal * 0.95f;
            }
            _progressUpdated?.Invoke(progress, absCurrentAngle >= deadZoneAngle);
        }
    }
}
