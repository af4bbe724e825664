/*
 * Models one transform node of the content hierarchy, with its child nodes, colliders and target
 * references, and converts between Unity transforms and slash-separated target paths.
 * GetTargetString builds such a path upward from a transform, and FindTargetFromPath walks one
 * downward through Children. The static finders search the hierarchy window's trackers for the
 * node holding a given TargetReference.
 */
using Newtonsoft.Json;
using Pelberia.Common.JsonEditor;
using System;
using System.Collections.Generic;
using Synergy.Shared;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    public class HierarchyTransformTarget : HierarchyBaseTarget
    {
        [JsonIgnore]
        public Transform TargetTransform;
        public TargetReference TargetReferenceObject;
        public TargetReference TempTargetReferenceObject;
        public List<HierarchyTransformTarget> Children;
        public bool FoldOwnTracker;
        public bool UnfoldOwnTracker;
        public List<HierarchyColliderTarget> Colliders;
        public ContentConfiguration ContentConfiguration;
        public TypeInstanceTracker LastFoldedTracker;

        /// <summary>
        /// A node counts as model content only when its window is a
        /// ProcedureContentConfigurationWindow that recognises the node's target string.
        /// </summary>
        [JsonIgnore]
        public bool IsModelNode => TrackerWindow is ProcedureContentConfigurationWindow contentConfigurationWindow && contentConfigurationWindow.IsFromModel(GetTargetString());

        public string GetTargetString()
        {
            // A stored reference takes precedence; the path is computed from the transform only
            // when no reference object is set.
            if (TargetReferenceObject != null)
            {
                return TargetReferenceObject.Target;
            }

            return GetTargetStringFromTransform(TargetTransform);
        }

        private string GetTargetStringFromTransform(Transform targetTransform)
        {
            // A scene root produces an empty path, which ends the upward recursion.
            if (targetTransform.parent == null)
            {
                return "";
            }
            else if (targetTransform.name == "ModelRoot")
            {
                return "ModelRoot";
            }
            else if (targetTransform.parent.name == "ModelRoot")
            {
                return "ModelRoot/" + targetTransform.name;
            }

            string parentTarget = GetTargetStringFromTransform(targetTransform.parent);


            // Trace for Scene > PhotoBoothContentParent > Item > Part: Scene gives an empty path
            // and PhotoBoothContentParent gives its own name. Item sees that name and gets an
            // empty path, and Part restarts as just Part.
            if (parentTarget == "PhotoBoothContentParent")
            {
                return "";
            }
            else if (!string.IsNullOrEmpty(parentTarget) && parentTarget != "PhotoBoothContentParent")
            {
                return parentTarget + "/" + targetTransform.name;
            }
            else
            {
                return targetTransform.name ?? "";
            }
        }

        public HierarchyTransformTarget FindTargetFromPath(string transformPath)
        {
            if (transformPath == null)
            {
                transformPath = "";
            }

            string[] transformPathArray = transformPath.Split('/');

            // A null or empty path splits to one empty entry and resolves to this node itself.
            if (transformPathArray.Length == 0 || (transformPathArray.Length == 1 && string.IsNullOrEmpty(transformPathArray[0])))
            {
                return this;
            }

            // A leading slash, as in /A, leaves an empty first entry that is read as ModelRoot,
            // giving the path ModelRoot then A.
            if (transformPathArray[0] == "")
            {
                transformPathArray[0] = "ModelRoot";
            }

            return FindTargetFromPathRecursive(transformPathArray, 0);
        }

        private HierarchyTransformTarget FindTargetFromPathRecursive(string[] targetPath, int depth)
        {
            if (depth == targetPath.Length)
            {
                return this;
            }
            if (depth > targetPath.Length)
            {
                return null;
            }

            // Only the first child whose transform name matches is followed; if the rest of the
            // path fails below it, null is returned without trying same-named siblings.
            foreach (HierarchyTransformTarget child in Children)
            {
                if (child.TargetTransform.name == targetPath[depth])
                {
                    return child.FindTargetFromPathRecursive(targetPath, depth + 1);
                }
            }

            return null;
        }

        public static TypeInstanceTracker FindTransformInHierarchyWindow(JsonEditorManager windowManager, TargetReference targetReference)
        {
            TypeInstanceTracker hierarchyTracker = ProcedureContentConfigurationWindow.GetHierarchyFrame(windowManager).Tracker;

            return FindTransformRecursively(hierarchyTracker, targetReference);
        }

        public static TypeInstanceTracker FindTransformRecursively(TypeInstanceTracker tracker, TargetReference targetReference)
        {
            // Both the stored and the temporary reference are compared by identity, so a copy with
            // the same Target string does not match; the first hit in a depth-first pre-order walk
            // is returned.
            if (tracker.Value is HierarchyTransformTarget hierarchyTransformTarget)
            {
                if (ReferenceEquals(targetReference, hierarchyTransformTarget.TargetReferenceObject))
                {
                    Debug.Log("Found transform " + tracker + " from targetRef " + targetReference.Target);
                    return tracker;
                }
                else if (ReferenceEquals(targetReference, hierarchyTransformTarget.TempTargetReferenceObject))
                {
                    Debug.Log("Found transform " + tracker + " from temp targetRef " + targetReference.Target);
                    return tracker;
                }
            }

            foreach (TypeInstanceTracker child in tracker.NestedTrackers)
            {
                TypeInstanceTracker result = FindTransformRecursively(child, targetReference);
                if (result != null)
                {
                    return result;
                }
            }

            return null;
        }
    }
}
