using UnityEngine;

namespace Pelberia.Common.Procedures
{
    /// <summary>
    /// Revert a transform change on a single transform
    /// </summary>
    public class RevertTransform : RevertAction
    {
        private Transform _transform;
        private Transform _parent;
        private Vector3 _localPosition;
        private Quaternion _localRotation;
        private Vector3 _localScale;

        /// <summary>
        /// Create a new RevertTransform capable of reverting transform information for a given transform only
        /// </summary>
        public RevertTransform(Transform t)
        {
            _transform = t;
            if (t == null) return;
            _parent = t.parent;
            _localPosition = t.localPosition;
            _localRotation = t.localRotation;
            _localScale = t.localScale;
        }

        public override void Revert(ProcedurePlayer player)
        {
            if (_transform == null) return;
            // This flag is set before the check for changes, so it is raised even when the stored
            // values already match.
            player.TransformsChanged = true;
            // Passing false keeps the stored local values as they are, so the position, rotation
            // and scale set next are taken relative to the restored parent.
            _transform.SetParent(_parent, false);
            _transform.SetLocalPositionAndRotation(_localPosition, _localRotation);
            _transform.localScale = _localScale;
        } 
    }
}
