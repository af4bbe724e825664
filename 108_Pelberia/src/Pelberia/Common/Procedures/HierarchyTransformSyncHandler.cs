/*
 * Syncs HierarchyTransformTarget entries. Selecting one adds the matching target tracker as a
 * secondary selection in the window manager. Focusing returns either a selected child's collider
 * or the target transform.
 */
using Pelberia.Common.JsonEditor;
using System.Collections.Generic;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    public class HierarchyTransformSyncHandler : TypeSyncHandler<HierarchyTransformTarget>
    {
        public HierarchyTransformSyncHandler(ProcedureEditViewSync sync) : base(sync) { }

        protected override void OnSelect(TypeInstanceTracker tracker, HierarchyTransformTarget value, List<TypeInstanceTracker> selectedChildren)
        {
            Debug.Log("HierarchyTransformSyncHandler OnSelect " + tracker);
            var manager = tracker.Window.Manager;
            var target = tracker.Value as HierarchyTransformTarget;
            // The regular tracker is tried first and the temporary one only if that fails. If both
            // fail, the problem is only logged.
            if (target.TryToFindTracker(out TypeInstanceTracker targetTracker) || target.TryToFindTempTracker(out targetTracker))
            {
                manager.AddSecondarySelection(targetTracker);
            }
            else
            {
                Debug.LogError("Could not find a targetref tracker for " + tracker);
            }
        }
        public override List<Component> ListFocusObjects(TypeInstanceTracker tracker, List<TypeInstanceTracker> selectedChildren)
        {
            HierarchyTransformTarget target = tracker.Value as HierarchyTransformTarget;
            // When the first selected child holds a HierarchyColliderTarget, focus goes to its
            // Collider; otherwise the target's transform is returned.
            if (selectedChildren != null && selectedChildren.Count > 0)
            {
                var child = selectedChildren[0];
                if (child.Value is HierarchyColliderTarget childTarget)
                    return new List<Component> { childTarget.Collider };
            }
            return new List<Component> { target.TargetTransform };
        }
    }

}
