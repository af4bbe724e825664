/*
 * Represents one collider beneath a HierarchyTransformTarget in the content hierarchy, and finds
 * the hierarchy tracker that shows a given ColliderDescription. The search starts at the hierarchy
 * frame's root tracker and walks nested trackers depth-first.
 */
using Newtonsoft.Json;
using Pelberia.Common.JsonEditor;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    public class HierarchyColliderTarget : HierarchyBaseTarget
    {
        public HierarchyTransformTarget RelatedTransform;
        /// <summary>
        /// Excluded from Newtonsoft serialization, as is Collider below, so these Unity object
        /// references are not written.
        /// </summary>
        [JsonIgnore]
        public Transform TargetTransform;
        [JsonIgnore]
        public Collider Collider;
        public ColliderDescription TargetColliderDesc;
        public ContentConfiguration ContentConfiguration;

        /// <summary>
        /// Only RelatedTransform and Collider are set here; TargetTransform, TargetColliderDesc and
        /// ContentConfiguration stay null until the caller fills them.
        /// </summary>
        public HierarchyColliderTarget(HierarchyTransformTarget transformTarget, Collider collider)
        {
            RelatedTransform = transformTarget;
            Collider = collider;
        }

        public static TypeInstanceTracker FindColliderInHierarchyWindow(JsonEditorManager windowManager, ColliderDescription colliderDescription)
        {
            TypeInstanceTracker hierarchyTracker = ProcedureContentConfigurationWindow.GetHierarchyFrame(windowManager).Tracker;

            return FindColliderRecursively(hierarchyTracker, colliderDescription);
        }

        public static TypeInstanceTracker FindColliderRecursively(TypeInstanceTracker tracker, ColliderDescription colliderDescription)
        {
            // Matching is by reference, so an equal but separate ColliderDescription is not found;
            // the first match in pre-order wins, and null means no tracker holds it.
            if (tracker.Value is HierarchyColliderTarget hierarchyColliderTarget && ReferenceEquals(colliderDescription, hierarchyColliderTarget.TargetColliderDesc))
            {
                return tracker;
            }

            foreach (TypeInstanceTracker child in tracker.NestedTrackers)
            {
                TypeInstanceTracker result = FindColliderRecursively(child, colliderDescription);
                if (result != null)
                {
                    return result;
                }
            }

            return null;
        }
    }
}
