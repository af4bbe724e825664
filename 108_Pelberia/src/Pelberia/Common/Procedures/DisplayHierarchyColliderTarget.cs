/*
 * Shows a HierarchyColliderTarget as a leaf row labelled with its collider type, and sends
 * selection and deletion to the tracker of the collider it stands for. Selecting it moves the
 * manager's selection to that tracker, scrolls to it, expands it and asks its window for a
 * structural relayout. Deleting it records a DeleteActionRecord on the target's window undo stack,
 * so the removal can be undone.
 */
using System;
using System.Collections.Generic;
using Pelberia.Common.JsonEditor;
using UnityEngine;
using static Pelberia.Common.JsonEditor.TypeInstanceTracker;

namespace Pelberia.Common.Procedures
{
    public class DisplayHierarchyColliderTarget : DisplayBase
    {
        public override bool IsTypeSupported(Type type, List<string> parentPrefix)
        {
            return type == typeof(HierarchyColliderTarget);
        }

        /// <summary>
        /// Returns an empty list, so the row has no children to expand.
        /// </summary>
        public override List<object> GetCustomChildList(object parentValue, TypeInstanceTracker parentTracker, out TrackerInitFunc trackerInitFunc)
        {
            var list = new List<object>();
            trackerInitFunc = null;
            return list;
        }

        public override void QuickUpdate()
        {
            base.QuickUpdate();

            HierarchyColliderTarget hierarchyTarget = _tracker.Value as HierarchyColliderTarget;
            // Without a description the label keeps its old text and only an error is logged.
            if (hierarchyTarget.TargetColliderDesc != null)
                _label.text = hierarchyTarget.TargetColliderDesc.Type.ToString();
            else
                Debug.LogError("Target Desc NULL");
        }

        protected override void DoSelect(bool doubleClick, TMPro.TMP_InputField inputField = null)
        {
            base.DoSelect(doubleClick, inputField);
            
            var colliderTarget = _tracker.Value as HierarchyColliderTarget;

            var transformTarget = colliderTarget.RelatedTransform;

            // TryToFindTracker looks up the tracker that belongs to this collider target. The
            // selection, focus and relayout then go to that tracker's window, not to this row's
            // window.
            if (colliderTarget.TryToFindTracker(out TypeInstanceTracker movingTarget))
            {
                _procedureWindow.Manager.SetSelectedItemManually(movingTarget, null, false);

                movingTarget.Frame.Window.FocusTracker(movingTarget, FocusHandler.FocusState.Scroll | FocusHandler.FocusState.PermExpand);
                movingTarget.Frame.Window.RequestLayout(JsonWindow.LayoutLevel.Structure, false);
                
                Debug.Log($"Switched selection to {transformTarget.TrackerAddress.ToStringList()} : {movingTarget?.ToString()}");
            }
            else
            {
                Debug.Log($"Could not find tracker {transformTarget.TrackerAddress.ToStringList()}");
            }
        }

        protected override void OnDeleteClicked()
        {
            var hierarchyTarget = _tracker.Value as HierarchyColliderTarget;

            if (hierarchyTarget == null)
            {
                Debug.LogError($"{nameof(DisplayHierarchyColliderTarget)}.{nameof(OnDeleteClicked)}: Value is not of type {nameof(HierarchyColliderTarget)}", this);
                return;
            }
            // When no tracker is found, nothing is deleted and nothing is logged.
            if (hierarchyTarget.TryToFindTracker(out var tracker))
            {
                var record = new DeleteActionRecord(tracker);
                if (!record.Valid)
                {
                    Debug.LogError($"{nameof(DisplayHierarchyColliderTarget)}.{nameof(OnDeleteClicked)}: DeleteActionRecord is invalid", this);
                    return;
                }
                // Going through the undo stack both performs the deletion and keeps it undoable.
                hierarchyTarget.TrackerWindow.UndoStack.RecordAndPerformAction(record);
            }
        }
    }
}
