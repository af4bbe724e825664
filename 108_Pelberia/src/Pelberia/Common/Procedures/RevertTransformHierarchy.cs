using System.Collections.Generic;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    /// <summary>
    /// Revert action that records the transform hierarchy beneath a given transform object at instantiation
    /// and then reverts all transform states for transforms in that hierarchy on revert
    /// </summary>
    public class RevertTransformHierarchy : RevertAction
    {
        private List<RevertTransform> _transformReverts = new List<RevertTransform>();

        /// <summary>
        /// Create a revert action from a given transform, which recursively stores transform state
        /// for this Transform and all child transforms beneath it.
        /// </summary>
        public RevertTransformHierarchy(Transform t)
        {
            // The hierarchy is captured at construction, so children added later are not reverted
            // and children removed later are restored to the parents they had.
            RecordRecursively(t);
        }

        private void RecordRecursively(Transform t)
        {
            if (t == null) return;
            _transformReverts.Add(new RevertTransform(t));
            // Parents are recorded before their children, and Revert runs in that same order, so
            // each parent is restored first.
            foreach (Transform child in t) RecordRecursively(child);
        }

        public override void Revert(ProcedurePlayer player)
        {
            // Each child's revert sets its parent again, so reparented children return to their
            // original place.
            foreach(RevertTransform rev in _transformReverts) rev.Revert(player);
        }
    }
}
