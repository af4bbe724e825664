/*
 * Keeps copy, cut and paste of TargetReference and ColliderDescription items in a JSON editor
 * consistent with the model hierarchy, so that copying one node also carries the references and
 * colliders of its descendants. HandleCopy builds the main copy JSON, and CaptureAssociatedData
 * serializes the matching descendant items into fields. HandleCut later removes those items
 * through DeleteAssociatedData, which records undoable delete actions. HandlePaste moves pasted
 * items under the target of the paste location, renames them to avoid clashes, and then pastes the
 * stored colliders, the child references and the main item, in that order, through a delegate
 * supplied by the caller. PromoteTargetTracker redirects a paste onto a row or node to the list
 * that matches the pasted type.
 */
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Synergy.StateManager;
using Pelberia.Common.Procedures;
using BelvoTo.UnityUtil;

namespace Pelberia.Common.JsonEditor
{
    /// <summary>
    /// The fields filled by a copy are read by later cut and paste calls, so the whole copy, cut
    /// and paste sequence has to go through one instance.
    /// </summary>
    public class TargetReferenceCopyCutPasteHandler
    {
        /// <summary>
        /// Serialized CopyInfo for the descendant TargetReferences of the copied node. It is null
        /// when none were found, or after Clear or a new capture.
        /// </summary>
        private string _copiedChildTargetRefsJson;
        /// <summary>
        /// Serialized CopyInfo for the colliders on the copied node and on its descendants. It is
        /// null when there are none.
        /// </summary>
        private string _copiedCollidersJson;
        /// <summary>
        /// Target path of the copied item. CaptureAssociatedData stores exactly one entry, and
        /// HandlePaste pairs entry i with ci.Objects[i] to build its map from old names to new
        /// names.
        /// </summary>
        private List<string> _copiedOriginalTargets = new List<string>();
        /// <summary>
        /// Its negation is passed as the second argument of RecordAndPerformAction. Within one
        /// DeleteAssociatedData run started with chainToExistingAction false, the first recorded
        /// delete therefore gets false and every later one gets true.
        /// </summary>
        private bool _isFirstDeleteAction;

        public bool AppliesTo(Type copiedType)
        {
            // Items of any other type are ignored by this handler and are left to the caller.
            return copiedType == typeof(TargetReference) || copiedType == typeof(ColliderDescription);
        }

        public void Clear()
        {
            // Resetting both JSON fields makes HasAssociatedData false, so a later cut deletes
            // nothing extra.
            _copiedChildTargetRefsJson = null;
            _copiedCollidersJson = null;
            _copiedOriginalTargets.Clear();
        }

        /// <summary>
        /// HandleCut reads this to decide whether there is associated data to delete.
        /// </summary>
        public bool HasAssociatedData => _copiedChildTargetRefsJson != null || _copiedCollidersJson != null;

        /// <summary>
        /// Handles copy operations. Returns true if this handler intercepted the copy (meaning the caller should return copiedType).
        /// </summary>
        public bool HandleCopy(TypeInstanceTracker tracker, ProcedureViewer viewer, out Type copiedType, out string copiedJson)
        {
            // Both outputs start as null, so a path that never assigns them hands null back to the
            // caller.
            copiedType = null;
            copiedJson = null;

            // Copying a hierarchy node is handled entirely here: the node is turned into a
            // TargetReference copy, and its descendants' data is captured.
            if (tracker.Value is HierarchyTransformTarget hierarchyTarget)
            {
                var targetRef = hierarchyTarget.TargetReferenceObject;
                // A node without its own reference still yields one, built from its target string,
                // so the copy always contains a TargetReference.
                if (targetRef == null)
                {
                    targetRef = new TargetReference { Target = hierarchyTarget.GetTargetString() };
                }

                copiedType = typeof(TargetReference);

                // Get the original list to find index, or create indices list
                if (hierarchyTarget.GetTargetReferences(out var targetRefsTracker) &&
                    targetRefsTracker.Value is IList list)
                {
                    // An index of -1 means the node's reference object is not an element of the
                    // list, for example when it was built just above.
                    var idx = -1;
                    if (hierarchyTarget.TargetReferenceObject != null)
                    {
                        // List elements are compared with == on object, which is reference
                        // identity.
                        for (int i = 0; i < list.Count; i++)
                        {
                            if (list[i] == hierarchyTarget.TargetReferenceObject)
                            {
                                idx = i;
                                break;
                            }
                        }
                    }

                    // When the reference was found, the copy info points at its real index in the
                    // list. Otherwise a one-element list with index 0 carries the reference.
                    if (idx >= 0)
                    {
                        copiedJson = CopyInfo.PrepareForCopyOrCut(list, typeof(TargetReference), new List<int> { idx }, viewer);
                    }
                    else
                    {
                        // Create minimal copy info without index
                        var objectsList = new List<TargetReference> { targetRef };
                        copiedJson = CopyInfo.PrepareForCopyOrCut(objectsList, typeof(TargetReference), new List<int> { 0 }, viewer);
                    }
                }

                // Capture new associated child refs and colliders (old ones are explicitly overwritten)
                CaptureAssociatedData(tracker, targetRef.Target, viewer, hierarchyTarget);
                
                // True is returned even when copiedJson stayed null because GetTargetReferences
                // gave no list.
                return true;
            }

            // Find if this TargetReference is a regular node in the hierarchy
            if (tracker.Parent != null && tracker.Parent.TypeInfo.IsList &&
                tracker.Parent.TypeInfo.ChildType == typeof(TargetReference))
            {
                // Only a reference with a non-empty target can be looked up in the hierarchy
                // window.
                if (tracker.Value is TargetReference targetRef && !string.IsNullOrEmpty(targetRef.Target))
                {
                    // Finds the hierarchy node whose target matches this reference, so its
                    // descendants and colliders can be captured with it.
                    var hierarchyNode = HierarchyTransformTarget.FindTransformInHierarchyWindow(tracker.Window.Manager, targetRef)?.Value as HierarchyTransformTarget;
                    
                    if (hierarchyNode != null)
                    {
                        CaptureAssociatedData(tracker, targetRef.Target, viewer, hierarchyNode);
                    }
                    else
                    {
                        Debug.LogError($"[CopyCutPasteHandler] Could not find HierarchyTransformTarget for '{targetRef.Target}'. Associated children and colliders will not be copied.");
                    }
                }
            }

            // False lets the caller copy the TargetReference row itself. Any associated data
            // captured above stays in the fields for a later cut or paste.
            return false;
        }

        /// <summary>
        /// Handles cut operations. Returns true if this handler intercepted the cut.
        /// </summary>
        public bool HandleCut(TypeInstanceTracker tracker, Type copiedType, JsonWindow window)
        {
            // For a hierarchy node only the captured descendant data is deleted here, and true
            // tells the caller the cut was handled. Passing chainToExistingAction false makes the
            // first delete be recorded with false as its second argument.
            if (tracker.Value is HierarchyTransformTarget)
            {
                if (HasAssociatedData)
                {
                    DeleteAssociatedData(tracker, window, chainToExistingAction: false);
                }
                return true;
            }

            // For a TargetReference row, associated data is removed only when the matching
            // hierarchy node is a model node. The deletion starts from that node's tracker instead
            // of the row.
            if (copiedType == typeof(TargetReference))
            {
                if (tracker.Value is TargetReference targetRef && !string.IsNullOrEmpty(targetRef.Target))
                {
                    TypeInstanceTracker hierarchyNodeTracker = HierarchyTransformTarget.FindTransformInHierarchyWindow(
                        window.Manager, targetRef);

                    if (hierarchyNodeTracker?.Value is HierarchyTransformTarget hierarchyNode &&
                        hierarchyNode.IsModelNode)
                    {
                        if (HasAssociatedData)
                        {
                            DeleteAssociatedData(hierarchyNodeTracker, window, chainToExistingAction: false);
                        }
                        return true;
                    }
                }
            }

            // False covers non-model nodes and other types. Nothing is deleted here, and the
            // caller performs the normal cut.
            return false;
        }

        /// <summary>
        /// Captures the descendant TargetReferences and ColliderDescriptions of the given target.
        /// </summary>
        public void CaptureAssociatedData(TypeInstanceTracker tracker, string targetPath, ProcedureViewer viewer, HierarchyTransformTarget hierarchyTarget)
        {
            // Any earlier capture is discarded first, so a copy with no descendants leaves both
            // fields null instead of stale data from a previous copy.
            _copiedChildTargetRefsJson = null;
            _copiedCollidersJson = null;
            _copiedOriginalTargets.Clear();
            _copiedOriginalTargets.Add(targetPath);

            // Find associated TargetReferences and ColliderDescriptions
            TypeInstanceTracker targetRefsRootTracker = null;
            TypeInstanceTracker collidersRootTracker = null;

            // A ContentConfiguration ancestor's named lists take priority. Only without that
            // ancestor are the node's own reference and collider lists used.
            var contentConfig = tracker.FindAncestorOfType<ContentConfiguration>();
            if (contentConfig != null)
            {
                targetRefsRootTracker = contentConfig.FindChildNamed("TargetReferences");
                collidersRootTracker = contentConfig.FindChildNamed("ColliderDescriptions");
            }
            else
            {
                hierarchyTarget.GetTargetReferences(out targetRefsRootTracker);
                hierarchyTarget.GetColliderDescriptions(out collidersRootTracker);
            }

            // Only the node's descendants are collected, not the node itself. Model-node
            // references are included here, because the last argument is false.
            if (targetRefsRootTracker?.Value is IList targetRefList)
            {
                // Collect references in the asset's hierarchy
                var childRefs = new HashSet<TargetReference>();
                CollectChildTargetReferences(hierarchyTarget, childRefs, false);

                // Identify actual list indices of these references
                var childRefIndices = new List<int>();
                // Indices are gathered in ascending list order. HashSet membership decides whether
                // an element belongs to the copied subtree.
                for (int i = 0; i < targetRefList.Count; i++)
                {
                    if (targetRefList[i] is TargetReference tr && childRefs.Contains(tr))
                    {
                        childRefIndices.Add(i);
                    }
                }

                // When no list element matched, _copiedChildTargetRefsJson stays null and nothing
                // extra is pasted later.
                if (childRefIndices.Count > 0)
                {
                    _copiedChildTargetRefsJson = CopyInfo.PrepareForCopyOrCut(
                        targetRefList, typeof(TargetReference), childRefIndices, viewer);
                }
            }

            if (collidersRootTracker?.Value is IList collidersList)
            {
                // Collect colliders in the asset's hierarchy
                var colliders = new HashSet<ColliderDescription>();
                // The collected set covers the node's own colliders as well as those of every
                // descendant.
                CollectColliderDescriptions(hierarchyTarget, colliders);

                // Identify actual list indices of these colliders
                var colliderIndices = new List<int>();
                for (int i = 0; i < collidersList.Count; i++)
                {
                    if (collidersList[i] is ColliderDescription cd && colliders.Contains(cd))
                    {
                        colliderIndices.Add(i);
                    }
                }

                if (colliderIndices.Count > 0)
                {
                    _copiedCollidersJson = CopyInfo.PrepareForCopyOrCut(
                        collidersList, typeof(ColliderDescription), colliderIndices, viewer);
                }
            }
        }

        /// <summary>
        /// Promotes paste tracker from HierarchyTransformTarget to the parent list if needed.
        /// Returns the new tracker, or null if no promotion was needed.
        /// </summary>
        public TypeInstanceTracker PromoteTargetTracker(Type sourceType, TypeInstanceTracker tracker)
        {
            // Pasting onto a TargetReference row redirects to the ContentConfiguration's list for
            // the pasted type. A ColliderDescription row redirects only TargetReference pastes, so
            // a collider pasted onto a collider row falls through to the ancestor search.
            if (tracker.Value is TargetReference)
            {
                if (sourceType == typeof(ColliderDescription))
                {
                    var coll = tracker.FindAncestorOfType<ContentConfiguration>()?.FindChildNamed("ColliderDescriptions");
                    if (coll != null) return coll;
                }
                else if (sourceType == typeof(TargetReference))
                {
                    var tr = tracker.FindAncestorOfType<ContentConfiguration>()?.FindChildNamed("TargetReferences");
                    if (tr != null) return tr;
                }
            }
            else if (tracker.Value is ColliderDescription)
            {
                if (sourceType == typeof(TargetReference))
                {
                    var tr = tracker.FindAncestorOfType<ContentConfiguration>()?.FindChildNamed("TargetReferences");
                    if (tr != null) return tr;
                }
            }
            else if (tracker.Value is HierarchyTransformTarget target)
            {
                // A hierarchy node redirects to its own collider list or reference list, depending
                // on the pasted type.
                if (sourceType == typeof(ColliderDescription) && target.GetColliderDescriptions(out var collListTracker))
                {
                    return collListTracker;
                }
                else if (sourceType == typeof(TargetReference) && target.GetTargetReferences(out var targetRefListTracker))
                {
                    return targetRefListTracker;
                }
            }

            // If nothing matched, the search retries from the nearest TargetReference ancestor.
            // The inequality check stops the recursion when the search returns the same tracker.
            var parentTargetTracker = tracker.FindAncestorOfType<TargetReference>();
            if (parentTargetTracker != null && parentTargetTracker != tracker)
            {
                return PromoteTargetTracker(sourceType, parentTargetTracker);
            }

            // Null tells the caller to keep the original paste tracker.
            return null;
        }

        /// <summary>
        /// Handles paste operations with rename, collider retargeting, and child extraction.
        /// </summary>
        public void HandlePaste(CopyInfo ci, TypeInstanceTracker originalTracker, TypeInstanceTracker toList, ProcedurePlayer player, BuildAndRecordPasteActionDelegate buildAndRecordPasteAction)
        {
            // Each of the two updates returns early unless ci.ObjectType matches its own type, so
            // at most one of them changes the copied objects.
            UpdateColliderDescriptionTargets(ci, originalTracker);
            UpdateTargetReferenceTargets(ci, originalTracker);
            
            // Rename targets
            RenameTargetReferences(ci, toList);

            // Build a pending-renames mapping keyed by old target name → new target name
            var pendingRenames = new Dictionary<string, string>();
            // Only as many pairs are built as there are entries in both lists. Example: a copy of
            // "Root/Arm" pasted under target "Body" becomes "Body/Arm". If that name exists it
            // becomes "Body/Arm1", so pendingRenames maps "Root/Arm" to "Body/Arm1".
            for (var i = 0; i < _copiedOriginalTargets.Count && i < ci.Objects.Count; i++)
            {
                if (ci.Objects[i] is TargetReference tr)
                {
                    pendingRenames[_copiedOriginalTargets[i]] = tr.Target;
                }
            }

            // The main JSON is serialized after the retargeting and renaming, so it carries the
            // final names.
            var mainJson = JsonHelper.ToJson(ci, false, TypeNameHandling.Auto, NullValueHandling.Include);
            // This flag is passed by ref through all three pastes, so the delegate can tell the
            // first recorded action from the later ones.
            var isFirst = true;

            // Paste colliders first (recorded before the target itself)
            PasteStoredColliders(pendingRenames, toList, player, ref isFirst, buildAndRecordPasteAction);

            // Paste child target refs second (recorded before the target itself)
            PasteStoredChildTargetRefs(pendingRenames, toList, player, ref isFirst, buildAndRecordPasteAction);

            // Finally paste the main target (in the last recorded action so Ctrl+Z triggers and executes first)
            buildAndRecordPasteAction(toList, mainJson, ref isFirst);
        }

        /// <summary>
        /// Deletes associated children/colliders from their lists.
        /// </summary>
        public void DeleteAssociatedData(TypeInstanceTracker tracker, JsonWindow window, bool chainToExistingAction = true)
        {
            // With chainToExistingAction true, even the first delete in this run is recorded with
            // true as its second argument.
            _isFirstDeleteAction = !chainToExistingAction;

            TypeInstanceTracker targetRefsRootTracker = null;
            TypeInstanceTracker collidersRootTracker = null;
            HierarchyTransformTarget hierarchyTarget = null;

            // If no ContentConfiguration is found from the tracker, the search is repeated from
            // its parent.
            TypeInstanceTracker contentConfig = tracker.FindAncestorOfType<ContentConfiguration>();
            if (contentConfig == null)
            {
                contentConfig = tracker.Parent?.FindAncestorOfType<ContentConfiguration>();
            }

            // When a ContentConfiguration is found, hierarchyTarget stays null. The recomputation
            // below is then skipped, and the child references captured at copy time are deleted
            // instead.
            if (contentConfig != null)
            {
                targetRefsRootTracker = contentConfig.FindChildNamed("TargetReferences");
                collidersRootTracker = contentConfig.FindChildNamed("ColliderDescriptions");
            }
            else if (tracker.Value is HierarchyTransformTarget target)
            {
                hierarchyTarget = target;
                target.GetTargetReferences(out targetRefsRootTracker);
                target.GetColliderDescriptions(out collidersRootTracker);
            }

            if (targetRefsRootTracker != null)
            {
                string currentChildTargetRefsJson = _copiedChildTargetRefsJson;
                // Working from a node's own lists, the child references are recomputed from the
                // live hierarchy without model-node references. The references of nested model
                // nodes therefore survive the cut.
                if (hierarchyTarget != null &&
                    targetRefsRootTracker.Value is IList list)
                {
                    var childRefs = new HashSet<TargetReference>();
                    CollectChildTargetReferences(hierarchyTarget, childRefs, true);

                    var indices = new List<int>();
                    for (int i = 0; i < list.Count; i++)
                    {
                        if (list[i] is TargetReference tr && childRefs.Contains(tr))
                        {
                            indices.Add(i);
                        }
                    }

                    if (indices.Count > 0)
                    {
                        // The copy info is built with the current procedure viewer from the
                        // state-manager singleton, because no viewer is passed in.
                        var procedureViewer = SynergyStateManager.GetSingleton<ProcedureManagerState>(false).CurrentProcedureViewer;
                        currentChildTargetRefsJson = CopyInfo.PrepareForCopyOrCut(
                            list, typeof(TargetReference), indices, procedureViewer);
                    }
                    else
                    {
                        currentChildTargetRefsJson = null;
                    }
                }

                if (currentChildTargetRefsJson != null)
                {
                    DeleteMatchingItems(targetRefsRootTracker, currentChildTargetRefsJson, window);
                }
            }

            // Colliders are always deleted from the JSON captured at copy time and are never
            // recomputed.
            if (_copiedCollidersJson != null && collidersRootTracker != null)
            {
                DeleteMatchingItems(collidersRootTracker, _copiedCollidersJson, window);
            }
        }

        /// <summary>
        /// Walks the subtree depth first, starting below the given node. When model-node references
        /// are excluded, the walk still descends into model nodes, so references deeper down are
        /// collected.
        /// </summary>
        private void CollectChildTargetReferences(HierarchyTransformTarget target, HashSet<TargetReference> result, bool excludeModelNodeRefs)
        {
            if (target.Children == null) return;
            foreach (var child in target.Children)
            {
                if (child.TargetReferenceObject != null)
                {
                    if (!excludeModelNodeRefs || !child.IsModelNode)
                    {
                        result.Add(child.TargetReferenceObject);
                    }
                }
                CollectChildTargetReferences(child, result, excludeModelNodeRefs);
            }
        }

        /// <summary>
        /// Adds the node's own colliders before recursing into the children, so the set covers the
        /// whole subtree including the root.
        /// </summary>
        private void CollectColliderDescriptions(HierarchyTransformTarget target, HashSet<ColliderDescription> result)
        {
            if (target.Colliders != null)
            {
                foreach (var col in target.Colliders)
                {
                    if (col.TargetColliderDesc != null)
                    {
                        result.Add(col.TargetColliderDesc);
                    }
                }
            }

            if (target.Children != null)
            {
                foreach (var child in target.Children)
                {
                    CollectColliderDescriptions(child, result);
                }
            }
        }

        /// <summary>
        /// Items are matched by comparing serialized JSON, not object identity. Each copied object
        /// removes at most one list element: the first equal one not already chosen. Example: with
        /// two identical list entries and one copied object, only the first entry is deleted.
        /// </summary>
        private void DeleteMatchingItems(TypeInstanceTracker listTracker, string copyInfoJson, JsonWindow window)
        {
            var ci = CopyInfo.UnpackInfo(copyInfoJson);
            if (!(listTracker.Value is IList list) || ci.Objects.Count == 0) return;

            var indicesToRemove = new List<int>();
            foreach (var obj in ci.Objects)
            {
                var copiedJson = JsonHelper.ToJson<object>(obj, false, TypeNameHandling.Auto, NullValueHandling.Include);
                for (int i = 0; i < list.Count; i++)
                {
                    if (!indicesToRemove.Contains(i))
                    {
                        var currentJson = JsonHelper.ToJson<object>(list[i], false, TypeNameHandling.Auto, NullValueHandling.Include);
                        if (copiedJson == currentJson)
                        {
                            indicesToRemove.Add(i);
                            break;
                        }
                    }
                }
            }

            if (indicesToRemove.Count == 0) return;

            var procedureViewer = SynergyStateManager.GetSingleton<ProcedureManagerState>(false).CurrentProcedureViewer;

            // Indices are sorted ascending before the delete record is built from them, because
            // the matching loop collects them in copied-object order.
            indicesToRemove.Sort();
            var deletedFromAssetJson = CopyInfo.PrepareForCopyOrCut(list, ci.ObjectType, indicesToRemove, procedureViewer);
            var deleteAction = new DeleteActionRecord(listTracker, deletedFromAssetJson);
            // An invalid record is skipped without clearing _isFirstDeleteAction, so the next
            // valid delete is still treated as the first.
            if (deleteAction.Valid)
            {
                window.UndoStack.RecordAndPerformAction(deleteAction, !_isFirstDeleteAction);
                _isFirstDeleteAction = false;
            }
        }

        /// <summary>
        /// Each name is made unique against the destination list and against names already given in
        /// this call. Example: with "A" existing and two copied items named "A", the first becomes
        /// "A1" and the second "A2".
        /// </summary>
        private Dictionary<string, string> RenameTargetReferences(CopyInfo ci, TypeInstanceTracker toList)
        {
            var targetMapping = new Dictionary<string, string>();
            if (ci.ObjectType != typeof(TargetReference)) return targetMapping;

            foreach (object copiedObject in ci.Objects)
            {
                if (copiedObject is TargetReference tr && !string.IsNullOrEmpty(tr.Target))
                {
                    string originalTarget = tr.Target;
                    string newTargetName = GenerateUniqueTargetName(originalTarget, toList, targetMapping);
                    
                    if (newTargetName != originalTarget)
                    {
                        tr.Target = newTargetName;
                        targetMapping[originalTarget] = newTargetName;
                    }
                }
            }
            return targetMapping;
        }

        /// <summary>
        /// targetMapping maps the target captured at copy time to the main item's new name.
        /// Colliders go to the ColliderDescriptions list found from the destination list's
        /// ContentConfiguration, or from its parent.
        /// </summary>
        private void PasteStoredColliders(Dictionary<string, string> targetMapping, TypeInstanceTracker targetRefListTracker, ProcedurePlayer player, ref bool isFirstAction, BuildAndRecordPasteActionDelegate buildAndRecordPasteAction)
        {
            if (_copiedCollidersJson == null) return;

            var contentConfig = targetRefListTracker.FindAncestorOfType<ContentConfiguration>() ?? targetRefListTracker.Parent;
            var collidersRootTracker = contentConfig?.FindChildNamed("ColliderDescriptions");
            if (collidersRootTracker == null) return;

            if (!(collidersRootTracker.Value is IList collidersList)) return;

            var targetReferenceNames = new HashSet<string>(targetMapping.Keys);
            // PrepareForPaste receives the current list count, and a null result aborts. Its
            // CopyInfo output is then filtered and re-serialized below.
            var remappedJson = CopyInfo.PrepareForPaste(_copiedCollidersJson, collidersList.Count, player.IDSet, out var allCopiedColliders, collidersRootTracker);
            if (remappedJson == null) return;

            // Colliders on descendants that carry their own reference are pasted with those
            // references, so they are skipped here.
            var childRefTargets = new HashSet<string>();
            // Child-reference targets are read from the stored JSON before any renaming, so they
            // are compared with the colliders' original targets.
            if (_copiedChildTargetRefsJson != null)
            {
                foreach (object childObj in CopyInfo.UnpackInfo(_copiedChildTargetRefsJson).Objects)
                {
                    if (childObj is TargetReference childTr && childTr.Target != null)
                    {
                        childRefTargets.Add(childTr.Target);
                    }
                }
            }

            var collidersToPaste = new List<object>();
            var newIndices = new List<int>();
            // New indices start at the current end of the list, so kept colliders are appended
            // contiguously.
            int writeIdx = collidersList.Count;

            foreach (object copiedCollider in allCopiedColliders.Objects)
            {
                // Colliders that target the renamed main item, or a descendant without its own
                // reference, are pasted here.
                if (copiedCollider is ColliderDescription colliderDesc && 
                    colliderDesc.Target != null)
                {
                    // A collider on the copied item itself takes the item's new name directly.
                    if (targetReferenceNames.Contains(colliderDesc.Target) &&
                        targetMapping.TryGetValue(colliderDesc.Target, out string newTargetName))
                    {
                        colliderDesc.Target = newTargetName;
                        collidersToPaste.Add(colliderDesc);
                        newIndices.Add(writeIdx++);
                    }
                    else if (!childRefTargets.Contains(colliderDesc.Target))
                    {
                        // A collider on a descendant without its own reference keeps its path
                        // below the renamed prefix. Example: with "Root/Arm" mapped to
                        // "Body/Arm1", "Root/Arm/Hand" becomes "Body/Arm1/Hand". Colliders
                        // matching neither case are dropped.
                        foreach (var kvp in targetMapping)
                        {
                            if (colliderDesc.Target.StartsWith(kvp.Key + "/"))
                            {
                                colliderDesc.Target = kvp.Value + colliderDesc.Target.Substring(kvp.Key.Length);
                                collidersToPaste.Add(colliderDesc);
                                newIndices.Add(writeIdx++);
                                break;
                            }
                        }
                    }
                }
            }

            if (collidersToPaste.Count == 0) return;

            // The CopyInfo is reduced to the kept colliders and their new indices before
            // re-serializing.
            allCopiedColliders.Objects = collidersToPaste;
            allCopiedColliders.ObjectIndices = newIndices;
            remappedJson = JsonHelper.ToJson(allCopiedColliders, false, TypeNameHandling.Auto, NullValueHandling.Include);

            buildAndRecordPasteAction(collidersRootTracker, remappedJson, ref isFirstAction);
        }

        private void PasteStoredChildTargetRefs(Dictionary<string, string> targetMapping, TypeInstanceTracker targetRefListTracker, ProcedurePlayer player, ref bool isFirstAction, BuildAndRecordPasteActionDelegate buildAndRecordPasteAction)
        {
            if (_copiedChildTargetRefsJson == null) return;

            // Child references are pasted into the same list as the main item.
            if (!(targetRefListTracker.Value is IList targetRefList)) return;

            var remappedJson = CopyInfo.PrepareForPaste(_copiedChildTargetRefsJson, targetRefList.Count, player.IDSet, out var allCopiedChildTargetRefs, targetRefListTracker);
            if (remappedJson == null) return;

            // Track old->new names for colliders that might need retargeting
            var childRenameMap = new Dictionary<string, string>();

            // Each child's path prefix is moved to the main item's new name, and then the name is
            // made unique against the list and against siblings renamed earlier in this loop.
            foreach (object copiedItem in allCopiedChildTargetRefs.Objects)
            {
                if (copiedItem is TargetReference tr && tr.Target != null)
                {
                    string originalTargetName = tr.Target;
                    
                    // Perform prefix replacement
                    foreach (var kvp in targetMapping)
                    {
                        string oldPrefix = kvp.Key;
                        string newPrefix = kvp.Value;
                        if (tr.Target.StartsWith(oldPrefix + "/"))
                        {
                            string remainder = tr.Target.Substring(oldPrefix.Length);
                            tr.Target = newPrefix + remainder;
                            break;
                        }
                    }

                    // Ensure uniqueness
                    var existingRenames = new Dictionary<string, string>(
                        childRenameMap.Values.ToDictionary(v => v, v => v));
                    var newTargetName = GenerateUniqueTargetName(tr.Target, targetRefListTracker, existingRenames);
                    tr.Target = newTargetName;

                    // The map is keyed by the name from before the prefix change, which matches
                    // the targets of the stored colliders. It gets an entry for every child with a
                    // non-null target, even when the name is unchanged.
                    childRenameMap[originalTargetName] = newTargetName;
                }
            }
            
            // The child references are serialized again so that the pasted JSON carries their
            // final names.
            remappedJson = JsonHelper.ToJson(allCopiedChildTargetRefs, false, TypeNameHandling.Auto, NullValueHandling.Include);

            buildAndRecordPasteAction(targetRefListTracker, remappedJson, ref isFirstAction);

            // If children were renamed and we also have colliders, retarget them now
            if (_copiedCollidersJson != null && childRenameMap.Count > 0)
            {
                var contentConfig = targetRefListTracker.FindAncestorOfType<ContentConfiguration>() ?? targetRefListTracker.Parent;
                var collidersRootTracker = contentConfig?.FindChildNamed("ColliderDescriptions");
                if (collidersRootTracker != null && collidersRootTracker.Value is IList collidersList)
                {
                    var cRemappedJson = CopyInfo.PrepareForPaste(_copiedCollidersJson, collidersList.Count, player.IDSet, out var cCopiedColliders, collidersRootTracker);
                    if (cRemappedJson != null)
                    {
                        var collidersToPasteFromChildren = new List<object>();
                        var indicesFromChildren = new List<int>();
                        // Indices again continue from the collider list's current count.
                        int cWriteIdx = collidersList.Count;

                        foreach (object copiedCollider in cCopiedColliders.Objects)
                        {
                            if (copiedCollider is ColliderDescription cd && 
                                cd.Target != null && 
                                childRenameMap.TryGetValue(cd.Target, out var newRetargetName))
                            {
                                cd.Target = newRetargetName;
                                collidersToPasteFromChildren.Add(cd);
                                indicesFromChildren.Add(cWriteIdx++);
                            }
                        }

                        if (collidersToPasteFromChildren.Count > 0)
                        {
                            cCopiedColliders.Objects = collidersToPasteFromChildren;
                            cCopiedColliders.ObjectIndices = indicesFromChildren;
                            cRemappedJson = JsonHelper.ToJson(cCopiedColliders, false, TypeNameHandling.Auto, NullValueHandling.Include);
                            buildAndRecordPasteAction(collidersRootTracker, cRemappedJson, ref isFirstAction);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Taken names are the list's targets plus every pending value. A free base name is
        /// returned unchanged.
        /// </summary>
        private string GenerateUniqueTargetName(string baseName, TypeInstanceTracker targetRefListTracker, Dictionary<string, string> pendingRenames)
        {
            var existingNames = new HashSet<string>();
            if (targetRefListTracker.Value is IList targetRefList)
            {
                foreach (var existing in targetRefList)
                {
                    if (existing is TargetReference tr && tr.Target != null)
                    {
                        existingNames.Add(tr.Target);
                    }
                }
            }

            foreach (var renamed in pendingRenames.Values)
            {
                existingNames.Add(renamed);
            }

            if (!existingNames.Contains(baseName))
            {
                return baseName;
            }

            string prefix = baseName;
            int nextNumber = 1;
            // The lazy prefix and trailing digits split off a numeric suffix. Example: "Arm2"
            // taken gives prefix "Arm", and counting starts at 3. A name without digits starts at
            // 1, so "Arm" becomes "Arm1".
            var match = Regex.Match(baseName, @"^(.+?)(\d+)$");
            if (match.Success)
            {
                prefix = match.Groups[1].Value;
                nextNumber = int.Parse(match.Groups[2].Value) + 1;
            }

            // The loop ends because the set of taken names is finite and the counter only grows.
            string candidate;
            do
            {
                candidate = $"{prefix}{nextNumber}";
                nextNumber++;
            } while (existingNames.Contains(candidate));

            return candidate;
        }

        /// <summary>
        /// Moves each copied reference under the paste location: the last path segment is kept and
        /// the location's target is put in front of it.
        /// </summary>
        private void UpdateTargetReferenceTargets(CopyInfo ci, TypeInstanceTracker originalTracker)
        {
            if (ci.ObjectType != typeof(TargetReference)) return;

            string originalHierarchyTarget = null;
            if (originalTracker.Value is TargetReference originTr)
            {
                originalHierarchyTarget = originTr.Target;
            }
            else if (originalTracker.Value is ColliderDescription collDesc)
            {
                originalHierarchyTarget = collDesc.Target;
            }
            else if (originalTracker.Value is HierarchyTransformTarget hierarchyTarget)
            {
                originalHierarchyTarget = hierarchyTarget.GetTargetString();
            }

            // If the paste location has no usable target, the references keep their targets.
            if (originalHierarchyTarget == null) return;

            foreach (object copiedObject in ci.Objects)
            {
                if (copiedObject is TargetReference tr && !string.IsNullOrEmpty(tr.Target))
                {
                    // Example: with location "Body", the copy "Root/Arm" becomes "Body/Arm". With
                    // an empty location target it becomes just "Arm".
                    string trBase = tr.Target;
                    int lastSlashIdx = trBase.LastIndexOf('/');
                    if (lastSlashIdx >= 0)
                    {
                        trBase = trBase.Substring(lastSlashIdx + 1);
                    }
                    tr.Target = string.IsNullOrEmpty(originalHierarchyTarget) 
                        ? trBase 
                        : $"{originalHierarchyTarget}/{trBase}";
                }
            }
        }

        /// <summary>
        /// Points every copied collider at the paste location's target, taken from a
        /// TargetReference, a ColliderDescription or a hierarchy node.
        /// </summary>
        private void UpdateColliderDescriptionTargets(CopyInfo ci, TypeInstanceTracker originalTracker)
        {
            if (ci.ObjectType != typeof(ColliderDescription)) return;

            string originalHierarchyTarget = null;
            if (originalTracker.Value is TargetReference originTr)
            {
                originalHierarchyTarget = originTr.Target;
            }
            else if (originalTracker.Value is ColliderDescription collDesc)
            {
                originalHierarchyTarget = collDesc.Target;
            }
            else if (originalTracker.Value is HierarchyTransformTarget hierarchyTarget)
            {
                originalHierarchyTarget = hierarchyTarget.GetTargetString();
            }

            // Without a target from the paste location, the colliders keep their copied targets.
            if (originalHierarchyTarget == null) return;

            foreach (object copiedObject in ci.Objects)
            {
                if (copiedObject is ColliderDescription cd)
                {
                    // For ColliderDescriptions, the target MUST be the direct parent's target string
                    cd.Target = originalHierarchyTarget;
                }
            }
        }
    }
}
