using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace Pelberia.Common.Multiplayer.Planning
{
    /// <summary>
    /// Holds a grabbed object where its step put it: whatever the hand does, the object stays at
    /// the local position last set (a button being pressed moves only as the step moves it).
    /// </summary>
    public class FreezeTransformConstraint : TransformConstraint
    {
        private Vector3 _localPosition;

        public override TransformFlags ConstraintType => TransformFlags.Move;

        private void Awake()
        {
            _localPosition = transform.localPosition;
        }

        public void SetLocalPosition(Vector3 localPosition)
        {
            _localPosition = localPosition;
        }

        public override void ApplyConstraint(ref MixedRealityTransform transformToConstrain)
        {
            var parent = transform.parent;
            transformToConstrain.Position = parent != null ? parent.TransformPoint(_localPosition) : _localPosition;
        }
    }
}
