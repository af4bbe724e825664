/*
 * Holds the start and target rotation of one rotation action and computes the rotation for a given
 * progress. It rotates either by spherical interpolation or by turning a set number of degrees
 * about an axis.
 */
using UnityEngine;
using UnityEngine.Video;

namespace Pelberia.Common.Procedures
{
    public class RotationInfo
    {
        private Transform _transform;
        private bool _isShortestDistanceRotation;
        private Quaternion _targetRotation;
        private Quaternion _startRotation;
        private Vector3 _lerpAxis;
        private float _totalDegrees;
        
        /// <summary>
        /// The constructor may reparent the transform while keeping its world pose. It computes the
        /// target in the new parent's local space. A null transform leaves every other field at its
        /// default.
        /// </summary>
        public RotationInfo(ProcedurePlayer player, TransformConfigurationAction configuration, Quaternion targetRotation, Vector3 lerpAxis, 
            float totalDegrees, GameObject parent, Transform transform)
        {
            _transform = transform;
            if(_transform == null)
                return;
            
            _lerpAxis = lerpAxis;
            _totalDegrees = totalDegrees;
            
            // Start position should not include parent as it will rotate with the parent.
            if (configuration.ToOriginalPosition ?? false)
            {
                var startPosition = player.ReferenceManager.GetStartPosition(configuration.Target);
                _transform.SetParent(startPosition.Parent, true);
                // The target is expressed relative to the rotation recorded at the start position.
                _targetRotation = startPosition.Rotation * targetRotation;
            }
            else
            {
                if (parent != null)
                {
                    _transform.SetParent(parent.transform, true);
                }

                // A relative rotation composes the current local rotation with the given one.
                // Otherwise the given rotation is used as an absolute local rotation.
                _targetRotation = (configuration.IsRelativeRotation ?? false) ? _transform.localRotation * targetRotation : targetRotation;
            }

            _isShortestDistanceRotation = configuration.IsShortestDistanceRotation ?? false;
            // The start rotation is read after any reparenting, so it is in the same space as the
            // target.
            _startRotation = _transform.localRotation;
        }

        public void LerpTo(float progress, bool playBackwards)
        {
            if (playBackwards)
            {
                // Backwards playback mirrors progress, so 0.25 becomes 0.75.
                progress = 1 - progress;
            }

            if (_isShortestDistanceRotation)
            {
                // Slerp takes the shortest path, so it cannot express turns beyond 180 degrees.
                _transform.localRotation = Quaternion.Slerp(_startRotation, _targetRotation, progress);
            }
            else
            {
                // At full progress the exact target is applied, so accumulated axis rotation
                // cannot leave it slightly off.
                if (progress >= 1)
                {
                    _transform.localRotation = _targetRotation;
                    return;
                }

                // Turns a share of the total degrees about the axis. For example, with 360 degrees
                // at progress 0.25, the result is a 90-degree turn applied after the start
                // rotation.
                var lerpedValue = Mathf.Lerp(0, _totalDegrees, progress);
                var startRotationAdjusted = Quaternion.AngleAxis(lerpedValue, _lerpAxis);

                _transform.localRotation = _startRotation * startRotationAdjusted;
            }
        }
    }

}
