/*
 * Keeps a manipulated object upright about a chosen axis by removing tilt from both the proposed
 * transform and the object's current rotation.
 */
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace BelvoTo.Synergy.Common.MRTKIntegration
{
    public class MRTK_WorldRotationConstraint : TransformConstraint
    {
        public Vector3 RotationAxis { get => _rotationAxis; set => _rotationAxis = value; }

        [SerializeField]
        private Vector3 _rotationAxis = Vector3.up;

        [SerializeField]
        private TransformFlags _constraintType = TransformFlags.Move;
        public override TransformFlags ConstraintType => _constraintType;

        public override void ApplyConstraint(ref MixedRealityTransform transform)
        {
            transform.Rotation = CreateUprightRotation(transform.Rotation);
            this.transform.rotation = CreateUprightRotation(this.transform.rotation);
        }

        private Quaternion CreateUprightRotation( Quaternion rotation )
        {
            // FromToRotation turns the rotated axis back onto the original axis, and
            // pre-multiplying removes the tilt. For Vector3.up, pitch and roll are cancelled while
            // spin about up remains.
            return Quaternion.FromToRotation(rotation * _rotationAxis, _rotationAxis) * rotation;
        }
    }
}
