/*
 * Handles MoveToOperation entries. On selection, Position is edited with a gizmo and Diameter as a
 * uniform scale. A newly added operation gets a Position two units in front of the camera, and
 * that position is recorded on the insert action.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Pelberia.Common.JsonEditor;
using Pelberia.Common.Undo;
using RTG;

namespace Pelberia.Common.Procedures
{
    public class MoveToOperationSyncHandler : OperationSyncHandler<MoveToOperation>
    {

        public MoveToOperationSyncHandler(ProcedureEditViewSync sync) : base(sync) { }

        protected override async void OnSelect(JsonEditor.TypeInstanceTracker tracker, MoveToOperation value, List<JsonEditor.TypeInstanceTracker> selectedChildren)
        {
            TrackerInfo trackInfo = new TrackerInfo(tracker);
            trackInfo.SetPosition("Position");
            trackInfo.SetUniformScale("Diameter");
            await Sync.SetTransformManipulationContext(trackInfo);
        }

        protected override void OnAddNew(JsonEditor.InsertOrDeleteAction action, List<object> parentChain, int index, MoveToOperation addedObject)
        {
            var player = Sync.Editor.CurrentLivePlayer;

            // place move to pivot in front of the camera
            if (!action.RecordedPosition.HasValue || !action.RecordedRotation.HasValue)
            {
                // A pose is computed only when the action has not yet recorded both values, using
                // 2 for both distance arguments and no object; recording it lets a replay reuse
                // the first position.
                var pose = ProcedureContentUtility.PlaceInFrontOfCamera(ProcedureContentUtility.GetMainCameraPose(),
                Sync.Editor.WindowManager.AdjustedForwardVector, 2f, null, player, 2f);
                action.RecordedPosition = pose.position;
                action.RecordedRotation = pose.rotation.eulerAngles;
            }
            // Only Position is applied; the recorded rotation stays on the action and is not used
            // here.
            addedObject.Position = action.RecordedPosition.Value;
        }
    }
}
