/*
 * Accepts Transforms, content instances and hierarchy transform targets dropped onto an editor
 * field. A Transform goes straight to ApplyTransformDrag. A content instance is resolved through
 * the live player's reference manager, using its UID without the prefix, to a GameObject whose
 * transform is used. A hierarchy target is turned into a slash-separated path built from the names
 * in the tracker tree, and that path is set on the target as an undoable action.
 * ApplyTransformDrag does nothing here, so the Transform cases depend on subclasses.
 */
using System;
using Pelberia.Common.JsonEditor;
using Pelberia.Common.Procedures;
using UnityEngine;

public class TransformRecipient : ChildDragRecipient
{
    protected ProcedureReferenceManager _referenceManager;

    /// <summary>
    /// The reference manager is cached only once it is found. While no live player exists this
    /// returns false and the drag is ignored.
    /// </summary>
    protected bool TryGetReferenceManager(TypeInstanceTracker tracker)
    {
        if (_referenceManager == null)
        {
            _referenceManager = tracker.Window.Manager.GetComponent<ProcedureEditor>().CurrentLivePlayer?.ReferenceManager;

        }
        return _referenceManager != null;
    }
    
    protected override bool IsTypeSupported(Type type)
    {
        return type == typeof(Transform) || type == typeof(ContentInstance) || type == typeof(HierarchyTransformTarget);
    }

    protected override void ApplyDrag(TypeInstanceTracker dragged, TypeInstanceTracker target)
    {
        if(!TryGetReferenceManager(dragged))
        {
            return;
        }

        if (dragged.Value is Transform liveTransform)
        {
            ApplyTransformDrag(liveTransform, target);
        }
        else if (dragged.Value is ContentInstance contentInstance)
        {
            string address = ProcedureIDSet.RemovePrefix(contentInstance.UID);
            if (!string.IsNullOrEmpty(address))
            {
                GameObject go = _referenceManager.GetGameObject(address, false);
                if (go != null)
                {
                    ApplyTransformDrag(go.transform, target);
                }
            }
        }
        else if (dragged.Value is HierarchyTransformTarget hTarget)
        {
            // For example, a root tracker above "Room", then "Desk", then a dragged "Lamp" gives
            // "Room/Desk", and the dragged name completes it as "Room/Desk/Lamp". The root adds no
            // name.
            string address = GetRecursiveParentAddress(dragged.Parent);
            if (address != "")
            {
                address = address + "/";
            }
            address += GetNameFromDragged(dragged);
            
            // If no names are found the address stays empty and the target is left unchanged.
            if (!string.IsNullOrEmpty(address))
            {
                target.RecordAndPerformSetAction(address, false);
            }
        }
        else
        {
            Debug.Log($"Could not apply drag for type {dragged.Value?.GetType()}");
        }
    }

    private static string GetNameFromDragged(TypeInstanceTracker dragged)
    {
        // Any tracker whose value is not a hierarchy target, or that has no transform, adds an
        // empty name.
        if (dragged?.Value is not HierarchyTransformTarget target)
        {
            return "";
        }
        if (target.TargetTransform == null)
        {
            return "";
        }
        
        return $"{target.TargetTransform.name}";
    }

    private static string GetRecursiveParentAddress(TypeInstanceTracker parent)
    {
        // Recursion stops at the root tracker, the one without a parent of its own, so the root's
        // name is never part of the path.
        if (parent == null)
        {
            return "";
        }
        if (parent.Parent == null)
        {
            return "";
        }
        string recursive = GetRecursiveParentAddress(parent.Parent);
        if (recursive != "")
        {
            recursive = recursive + "/";
        }
        recursive += GetNameFromDragged(parent);
        return recursive;
    }

    protected virtual void ApplyTransformDrag(Transform liveTransform, TypeInstanceTracker target){}
}
