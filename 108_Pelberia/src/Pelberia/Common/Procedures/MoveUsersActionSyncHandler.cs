/*
 * Edits a move-users configuration action in the procedure editor. Validation rejects the action
 * when the current content space is physical. Selection sets up a gizmo bound to the Position and
 * Orientation fields and adds a teleport zone gizmo. Dragging writes position, a yaw-only
 * orientation and Direction back through the trackers. OnRefresh rebuilds Orientation from
 * Direction before the base refresh, so the stored orientation only ever holds a turn about the
 * vertical axis.
 */
using System;
using System.Collections.Generic;
using RTG;
using Pelberia.Common.JsonEditor;
using UnityEngine;
using BelvoTo.ContentSystem;
using BelvoTo.Utilities;

namespace Pelberia.Common.Procedures
{
public class MoveUsersActionSyncHandler : ConfigurationActionSyncHandler<MoveUsersConfigurationAction>
{
    public MoveUsersActionSyncHandler( ProcedureEditViewSync sync ) : base( sync ) { }

    public override string Validate(JsonEditor.TypeInstanceTracker displayTracker)
    {
        // The null-conditional chain treats a missing manager or content space as not physical, so
        // validation falls through to the base rules.
        if (BelvoTo.Utilities.MonoSingleton<ContentSpaceManager>.SafeInstance?.CurrentContentSpace?.IsPhysicalSpace == true)
        {
            return "Move users is not supported in physical spaces";
        }
        
        return base.Validate(displayTracker);
    }

    protected override async void OnSelect(JsonEditor.TypeInstanceTracker tracker, MoveUsersConfigurationAction value, List<JsonEditor.TypeInstanceTracker> selectedChildren) {
        // MoveUsers occurs at the start of a conf action, so we can show the target handle
        TrackerInfo info = new TrackerInfo(tracker, true);
        info.SetPosition( "Position");
        info.SetRotation( "Orientation",  null, false);
        // The filter callback decides which gizmo handles appear, and UpdateTrackerRotate turns
        // each drag into field edits.
        info.SetHandleFilterFunc(ShowOrientationGizmo);
        info.SetUpdateTrackerFunc(UpdateTrackerRotate);
        
        await Sync.SetTransformManipulationContext(info);
        // Because OnSelect is async void, this line runs only after the manipulation context has
        // been set.
        ShowCustomGizmo();
    }
    
    protected override void OnRefresh(MoveUsersConfigurationAction value, DetailedStateTarget timeTarget) {
        // Orientation is derived from Direction, not edited on its own. For example, Direction 90
        // gives Orientation (0, 90, 0), and any pitch or roll is discarded.
        value.Orientation.x = 0;
        value.Orientation.y = value.Direction;
        value.Orientation.z = 0;
        
        base.OnRefresh(value, timeTarget);
        ShowCustomGizmo();
    }

    /// <summary>
    /// Only the Y rotation slot and the three position slots end up non-zero; every scale slot
    /// stays zero.
    /// </summary>
    private void ShowOrientationGizmo(TrackerInfo tinfo, TypeInstanceTracker tracker, out Vector3 posFilter, out Vector3 rotFilter, out Vector3 scaleFilter) {
        posFilter = rotFilter = scaleFilter = Vector3.zero;
        rotFilter[1] = 2f;

        posFilter[0] = 1f;
        posFilter[1] = 2f;
        posFilter[2] = 3f;
    }  
    
    private void ShowCustomGizmo() {
        Sync.AddTeleportUserZoneGizmo();
    }

    private void UpdateTrackerRotate(TrackerInfo tInfo, TypeInstanceTracker tracker, TransformValueSet dragStartTransform, TransformValueSet dragEndTransform, TransformValueSet dragChangesTransform, GameObject movedObject, Action<TypeInstanceTracker, object> aggregateUpdateFunc) {
        TypeInstanceTracker posTracker   = tracker.FindChildNamed("Position");
        TypeInstanceTracker orientTracker = tracker.FindChildNamed("Orientation");
        TypeInstanceTracker dirTracker = tracker.FindChildNamed("Direction");

        // Pitch and roll are zeroed so that Orientation and Direction agree. An object turned to
        // (10, 45, 5) records Orientation (0, 45, 0) and Direction 45.
        Vector3 newPosition = movedObject.transform.localPosition;
        Vector3 euler = movedObject.transform.localEulerAngles;
        euler.x = 0;
        euler.z = 0;
        float newDirection = euler.y;

        posTracker.RecordAndPerformSetAction(newPosition, false);
        orientTracker.RecordAndPerformSetAction(euler, false);
        dirTracker.RecordAndPerformSetAction(newDirection, false);
        
        // The aggregate callback, when one is supplied, gets the same three values that were just
        // set through the trackers.
        aggregateUpdateFunc?.Invoke(posTracker, newPosition);
        aggregateUpdateFunc?.Invoke(orientTracker, euler);
        aggregateUpdateFunc?.Invoke(dirTracker, newDirection);
    }
    
}
}
