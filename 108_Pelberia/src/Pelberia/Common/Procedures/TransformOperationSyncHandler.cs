/*
 * Adjusts the edit-time target and the gizmo setup for transform operations in the procedure
 * editor. When the time is modified with HighlightOffset selected, the operation phase moves into
 * the main operation. On selection it builds a TrackerInfo with a local-space gizmo and passes it
 * to Sync.SetTransformManipulationContext. Unless a highlight child was attached, a drag callback
 * decides by Mode whether the rotation is driven on the main tracker or a separate child tracker
 * drives movement. Both update paths hand off to the static helpers of the rotate and move
 * handlers, passing the operation's Axis.
 */
using System.Collections.Generic;
using Pelberia.Common.JsonEditor;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    public class TransformOperationSyncHandler : OperationSyncHandler<TransformOperation>
    {
        public TransformOperationSyncHandler(ProcedureEditViewSync sync) : base(sync) { }

        /// <summary>
        /// The base adjustment runs first, then only OperationPhase is overridden: pre-time gives
        /// MainOperationStarting, otherwise MainOperationReady, so the highlight offset is edited
        /// while the main operation is shown. Only the first selected child name is checked.
        /// </summary>
        protected override void OnModifyTime(DetailedStateTarget targetTime, List<string> childNames, bool preTime)
        {
            base.OnModifyTime(targetTime, childNames, preTime);

            if (childNames.Count > 0 && childNames[0] == "HighlightOffset")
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

        /// <summary>
        /// Because this is async void, Select returns before the manipulation context is set, and
        /// nothing awaits the result.
        /// </summary>
        protected override async void OnSelect(TypeInstanceTracker tracker, TransformOperation value,
            List<TypeInstanceTracker> selectedChildren)
        {

            var tInfo = new TrackerInfo(tracker, true)
            {
                ForceGizmoSpace = RTG.GizmoSpace.Local
            };

            // Only the first selected child counts; selecting HighlightOffset attaches a
            // highlighted child tracker placed at that field.
            if (selectedChildren.Count > 0)
            {
                var childName = selectedChildren[0].LocalId;
                if (childName == "HighlightOffset")
                {
                    var childTrackerInfo = new TrackerInfo(tracker, false);
                    childTrackerInfo.SetPosition(childName, null);
                    childTrackerInfo.ShowHighlight = true;
                    
                    tInfo.SetCustomChild(childTrackerInfo);
                }
            }

            // The drag callback is installed only when no custom child was attached, so a
            // HighlightOffset selection keeps its highlight child and gets no drag callback.
            if (tInfo.ChildInfo == null)
            {
                tInfo.ConditionalChildInfo = AddChildInfoIfDrag;
            }

            await Sync.SetTransformManipulationContext(tInfo);
        }

        /// <summary>
        /// In Rotate mode the handle filter and rotate updater are placed on the main tracker, and
        /// null is returned so no child is added. In any other mode the main tracker's filter and
        /// updater are cleared, and a new child carries them instead. That child is parented to the
        /// manipulated objects' parent, kept in position sync and uses a local-space gizmo.
        /// </summary>
        TrackerInfo AddChildInfoIfDrag(TrackerInfo tInfo)
        {
            var mainTracker = tInfo.MainTracker;
            if ((mainTracker.Value as TransformOperation).Mode == TransformOperation.TransformMode.Rotate)
            {
                tInfo.SetHandleFilterFunc(ShowHandleFilter);
                tInfo.SetUpdateTrackerFunc(UpdateTrackerRotate);
                return null;
            }
            else
            {
                tInfo.SetHandleFilterFunc(null);
                tInfo.SetUpdateTrackerFunc(null);
            }

            var childTrackerInfo = new TrackerInfo(mainTracker, false)
            {
                ParentToManipulatedObjectsParent = true,
                KeepPositionInSync = true,
                ForceGizmoSpace = RTG.GizmoSpace.Local
            };

            childTrackerInfo.SetHandleFilterFunc(ShowHandleFilter);
            childTrackerInfo.SetUpdateTrackerFunc(UpdateTrackerMove);

            return childTrackerInfo;
        }

        private void UpdateTrackerRotate(TrackerInfo tInfo, TypeInstanceTracker tracker, 
            TransformValueSet dragStartTransform, TransformValueSet dragEndTransform, TransformValueSet dragChangesTransform, 
            GameObject movedObject, System.Action<TypeInstanceTracker, object> aggregateUpdateFunc)
        {
            // The dragged rotation is written through the Distance child tracker rather than the
            // operation itself, constrained to the operation's Axis.
            var distanceTracker = tracker.FindChildNamed("Distance");
            TransformOperation.TransformAxis axis = (tracker.Value as TransformOperation).Axis;

            RotateObjectOperationSyncHandler.UpdateTrackerRotate(distanceTracker, dragStartTransform, movedObject, axis, aggregateUpdateFunc);
        }

        private void UpdateTrackerMove(TrackerInfo tInfo, TypeInstanceTracker tracker,
            TransformValueSet dragStartTransform, TransformValueSet dragEndTransform, TransformValueSet dragChangesTransform,
            GameObject movedObject, System.Action<TypeInstanceTracker, object> aggregateUpdateFunc)
        {
            TransformOperation.TransformAxis axis = (tracker.Value as TransformOperation).Axis;

            MoveObjectOperationSyncHandler.UpdateTrackerMove(tracker, dragStartTransform, dragEndTransform, dragChangesTransform, axis, aggregateUpdateFunc);
        }

        /// <summary>
        /// Every mask starts at zero, and only the vector for the current mode gets a 1 at the Axis
        /// index. For example, Move with an axis that casts to 1 gives posFilter (0,1,0), with
        /// rotation and scale locked. The cast must yield 0, 1 or 2, the only indices Vector3
        /// accepts, and other modes leave every handle hidden.
        /// </summary>
        void ShowHandleFilter(TrackerInfo tInfo, TypeInstanceTracker tracker, out Vector3 posFilter, out Vector3 rotFilter, out Vector3 scaleFilter)
        {
            posFilter = rotFilter = scaleFilter = Vector3.zero;
            var operation = tracker.Value as TransformOperation;
            TransformOperation.TransformAxis axis = operation.Axis;

            switch (operation.Mode)
            {
                case TransformOperation.TransformMode.Move:
                    posFilter[(int)axis] = 1.0f;
                    break;

                case TransformOperation.TransformMode.Rotate:
                    rotFilter[(int)axis] = 1.0f;
                    break;

                default:
                    break;
            }
        }
    }
}
