/*
 * Predicts where the object's box would sit after a rotation about a point, and checks with an
 * oriented box overlap against _collisionMask whether that pose touches any collider, keeping the
 * answer in _didCollideLast. The flag is reset when the BoundingBox reports that a rotation has
 * started or stopped.
 */
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;
using TorvoLia.UnityUtil.Debugging;

namespace BelvoTo.Synergy.Common.MRTKIntegration
{
    public class MRTK_Rotation_Snapping : MonoBehaviour
    {
        private BoundingBox _storedBoundingboxRef;
        private BoundingBox _boundingBox
        {
            get
            {
                if (_storedBoundingboxRef == null)
                {
                    _storedBoundingboxRef = GetComponent<BoundingBox>();
                }
                return _storedBoundingboxRef;
            }
        }

        [SerializeField]
        private LayerMask _collisionMask = ~0;
        private bool _didCollideLast = false;
        private void OnEnable()
        {
            _boundingBox.RotateStarted.AddListener(OnRotateStarted);
            _boundingBox.RotateStopped.AddListener(OnRotateEnded);
        }

        private void OnDisable()
        {
            _boundingBox.RotateStarted.RemoveListener(OnRotateStarted);
            _boundingBox.RotateStopped.RemoveListener(OnRotateEnded);
        }

        private void RotationSnapping(Vector3 point, Vector3 axis, float angle)
        {
            // Half extents and center are scaled by localScale.x alone, so the test box matches
            // the object only under uniform scale. The magenta debug box is drawn only when
            // running in the editor.
            float scaleMultiplier = transform.localScale.x;
            Vector3 boxSize = _boundingBox.BoundsOverride.size / 2f * scaleMultiplier;
            Vector3 boxCenter = _boundingBox.BoundsOverride.center * scaleMultiplier;
            Quaternion newRotation = CalculateRotateAround(point, axis, angle, out Vector3 newPosition);

            var hasCollidedWithOtherObject = Physics.CheckBox(newPosition + newRotation * boxCenter, boxSize, newRotation, _collisionMask);
            if (Application.isEditor)
            {
                DebugBoxCast.DrawBox(newPosition + newRotation * boxCenter, boxSize, newRotation, Color.magenta);
            }
            if (hasCollidedWithOtherObject)
            {
                _didCollideLast = true;
            }
            _didCollideLast = hasCollidedWithOtherObject;
        }

        private void OnRotateStarted()
        {
            _didCollideLast = false;
        }

        private void OnRotateEnded()
        {
            _didCollideLast = false;
        }

        // Rotate around function
        private Quaternion CalculateRotateAround(Vector3 center, Vector3 axis, float angle, out Vector3 newPosition)
        {
            // Rotation math
            Vector3 pos = transform.position;
            // Rotates the position about center: with the position at (1,0,0), center at the
            // origin and 90 degrees about the up axis, newPosition is (0,0,-1). The first product
            // in the return cancels to identity, so the result is rot applied in world space on
            // top of the current rotation.
            Quaternion rot = Quaternion.AngleAxis(angle, axis);
            Vector3 dir = pos - center; // get point direction relative to pivot
            dir = rot * dir; // rotate it
            newPosition = center + dir; // calculate rotated point
            Quaternion originalRotation = transform.rotation; // Store current rotation
            return ((transform.rotation * Quaternion.Inverse(originalRotation)) * rot * originalRotation); // subtract and add rotation to get the original to the new rotation


        }
    }

}
