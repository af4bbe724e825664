/*
 * Validates an object collision operation and sets up its gizmo on selection. Source and Target
 * must both be valid references; they are checked in that order and the first error is returned.
 * Selecting either of those fields points the gizmo context at that field.
 */
using System.Collections.Generic;
using RTG;
using Pelberia.Common.JsonEditor;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
public class ObjectCollisionOperationSyncHandler : OperationSyncHandler<ObjectCollisionOperation>
{
    public ObjectCollisionOperationSyncHandler(ProcedureEditViewSync sync) : base( sync ) { }

    public override string Validate(JsonEditor.TypeInstanceTracker displayTracker)
    {
        string error = ValidateReferenceField(displayTracker, "Source", out _, true);
        if (error != null) return error;

        error = ValidateReferenceField(displayTracker, "Target", out _, true);
        if (error != null) return error;
        
        return null;

    }

    protected override async void OnSelect(JsonEditor.TypeInstanceTracker tracker, ObjectCollisionOperation value, List<JsonEditor.TypeInstanceTracker> selectedChildren)
    {
        TrackerInfo info = new TrackerInfo(tracker, true);
        // An empty selection or a null first child yields null. Null matches neither name, so the
        // default tracker info is used.
        string childName = selectedChildren.Count > 0 ? selectedChildren[0]?.LocalId : null;
        if (childName == "Source" || childName == "Target")
        {
            info.SetTarget(childName);
        }

        await Sync.SetTransformManipulationContext(info);
    }

}
}
