/*
 * Move constraint that pins the selected axes of the object's local position to the values
 * captured by Setup, while the other axes follow the manipulation.
 */
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace BelvoTo.Synergy.Common.MRTKIntegration
{
    /// <summary>
    /// Ensures motion on an object is restricted to a specific axis.
    /// </summary>
    public class MRTK_SimplifiedMoveAxisConstraint : TransformConstraint
    {
        [SerializeField]
        [EnumFlags]
        [Tooltip("Constrain movement along an axis")]
        private AxisFlags constraintOnMovement;
        public AxisFlags ConstraintOnMovement { get => constraintOnMovement; set => constraintOnMovement = value; }
        public override TransformFlags ConstraintType => TransformFlags.Move;

        /// <summary>
        /// Captured by Setup; until Setup runs it is the zero vector, so flagged axes would be
        /// pinned to 0.
        /// </summary>
        private Vector3 _startPosition;

        /// <inheritdoc />
        public override void ApplyConstraint(ref MixedRealityTransform mixedRealityTransform)
        {
            // Going through the transform turns the proposed world position into parent-relative
            // coordinates, so the pinned axes are the parent's axes. The object is moved as a side
            // effect, and the corrected world position is written back into the proposal.
            transform.position = mixedRealityTransform.Position;
            Vector3 localPosition = transform.localPosition;

            if (constraintOnMovement.HasFlag(AxisFlags.XAxis))
            {
                localPosition.x = _startPosition.x;
            }

            if (constraintOnMovement.HasFlag(AxisFlags.YAxis))
            {
                localPosition.y = _startPosition.y;
            }

            if (constraintOnMovement.HasFlag(AxisFlags.ZAxis))
            {
                localPosition.z = _startPosition.z;
            }

            transform.localPosition = localPosition;

            mixedRealityTransform.Position = transform.position;
        }

        public void Setup()
        {
            _startPosition = transform.localPosition;
        }
    }
}
