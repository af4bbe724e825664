/*
 * Edits MoveObjectOperation entries through a local-space gizmo that moves along the operation's
 * single Axis and turns each drag into a change of the Distance field. When no HighlightOffset
 * child is selected, a child tracker info is installed; its handle filter shows only that axis and
 * its update function converts drags into Distance. Editing HighlightOffset moves the preview to
 * the starting or ready phase of the main operation. The public static UpdateTrackerMove takes the
 * axis as a parameter instead of reading it from the operation.
 */
using RTG;
using Pelberia.Common.JsonEditor;
using System.Collections.Generic;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    public class MoveObjectOperationSyncHandler : OperationSyncHandler<MoveObjectOperation>
    {
        public MoveObjectOperationSyncHandler(ProcedureEditViewSync sync) : base(sync) { }

        protected override void OnModifyTime(DetailedStateTarget targetTime, List<string> childNames, bool preTime)
        {
            base.OnModifyTime(targetTime, childNames, preTime);
            if (childNames.Count > 0 && (childNames[0] == "HighlightOffset"))
            {
                if (preTime)
                {
                    targetTime.OperationPhase = OperationPhase.MainOperationStarting;
                }
                else
                {
                    targetTime.OperationPhase = OperationPhase.MainOperationReady;
                }
            }
        }

        protected override async void OnSelect(TypeInstanceTracker tracker, MoveObjectOperation moveObjectOperation, List<TypeInstanceTracker> selectedChildren)
        {
            TrackerInfo trackInfo = new TrackerInfo(tracker);
            // Both the parent and the drag child force local gizmo space, so the filtered axis is
            // one of the object's own axes.
            trackInfo.ForceGizmoSpace = GizmoSpace.Local;
            if (selectedChildren.Count > 0)
            {
                var selected = selectedChildren[0];
                switch (selected.LocalId)
                {
                    case "HighlightOffset":
                        TrackerInfo childInfo = new TrackerInfo(tracker, false);
                        childInfo.SetPosition(selected.LocalId);
                        childInfo.ShowHighlight = true;
                        trackInfo.SetCustomChild(childInfo);
                        break;
                }
            }
            // Selecting HighlightOffset installs the highlight child instead. For every other
            // selection the axis-constrained drag child is added.
            if (trackInfo.ChildInfo == null)
            {
                TrackerInfo childTrackInfo = new TrackerInfo(tracker, false);
                childTrackInfo.SetHandleFilterFunc(ShowHandleFilter);
                childTrackInfo.SetUpdateTrackerFunc(UpdateTrackerMove);
                childTrackInfo.ForceGizmoSpace = GizmoSpace.Local;
                childTrackInfo.ParentToManipulatedObjectsParent = true;
                childTrackInfo.KeepPositionInSync = true;

                trackInfo.SetCustomChild(childTrackInfo);
            }
            await Sync.SetTransformManipulationContext(trackInfo);
        }

        private void UpdateTrackerMove(TrackerInfo tInfo, TypeInstanceTracker tracker, TransformValueSet dragStartTransform, TransformValueSet dragEndTransform, TransformValueSet dragChangesTransform, GameObject movedObject, System.Action<TypeInstanceTracker, object> aggregateUpdateFunc)
        {
            // The axis is read from the operation on every drag, so a changed Axis applies from
            // the next drag on.
            MoveObjectOperation op = tracker.Value as MoveObjectOperation;
            TransformOperation.TransformAxis axis = op.Axis;
            UpdateTrackerMove(tracker, dragStartTransform, dragEndTransform, dragChangesTransform, axis, aggregateUpdateFunc);
        }

        /// <summary>
        /// Adds the drag change along the axis to Distance and records the sum as a set action. For
        /// example, with an axis value of 1, a stored Distance of 1.5 and a drag change of (0,
        /// 0.25, 0), the result is 1.75.
        /// </summary>
        public static void UpdateTrackerMove(TypeInstanceTracker tracker, TransformValueSet dragStartTransform, TransformValueSet dragEndTransform, TransformValueSet dragChangesTransform, TransformOperation.TransformAxis axis, System.Action<TypeInstanceTracker, object> aggregateUpdateFunc)
        {
            var distTracker = tracker.FindChildNamed("Distance");
            dragStartTransform.Pos = dragEndTransform.Pos;
            Vector3 fullDragVector = dragChangesTransform.Pos;
            float dragDistance = (float)distTracker.Value + fullDragVector[(int)axis];
            // The aggregate callback, when given, receives the new value before the set action is
            // recorded.
            aggregateUpdateFunc?.Invoke(distTracker, dragDistance);
            distTracker.RecordAndPerformSetAction(dragDistance);
        }

        /// <summary>
        /// A position filter of 1 on the operation's axis and 0 elsewhere shows a single move
        /// handle. Rotation and scale stay zero, so no rotate or scale handle appears.
        /// </summary>
        private void ShowHandleFilter(TrackerInfo tInfo, TypeInstanceTracker tracker, out Vector3 posFilter, out Vector3 rotFilter, out Vector3 scaleFilter)
        {
            posFilter = rotFilter = scaleFilter = Vector3.zero;
            MoveObjectOperation op = tracker.Value as MoveObjectOperation;
            TransformOperation.TransformAxis axis = op.Axis;
            posFilter[(int)axis] = 1f;
        }
    }

}
