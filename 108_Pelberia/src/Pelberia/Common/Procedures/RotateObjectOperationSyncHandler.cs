/*
 * Edits a rotate-object operation with a local-space gizmo. OnModifyTime shifts the shown phase
 * around a HighlightOffset edit. OnSelect shows a highlighted position handle for HighlightOffset;
 * when no child info is set, it instead limits the gizmo to the operation's axis and routes drags
 * to UpdateTrackerRotate. The static overload turns each drag step into a degree delta about that
 * axis and adds it to Degrees.
 */
using System;
using System.Collections.Generic;
using RTG;
using Pelberia.Common.Highlighting;
using Pelberia.Common.JsonEditor;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
	public class RotateObjectOperationSyncHandler : OperationSyncHandler<RotateObjectOperation> {

		public RotateObjectOperationSyncHandler(ProcedureEditViewSync sync) : base(sync) { }

		protected override void OnModifyTime(DetailedStateTarget targetTime, List<string> childNames, bool preTime) {
			base.OnModifyTime(targetTime, childNames, preTime);
			// For fields other than HighlightOffset, the phase chosen by the base class is kept.
			if (childNames.Count > 0 && childNames[0] == "HighlightOffset") {
				if (preTime) {
					targetTime.OperationPhase = OperationPhase.MainOperationStarting;
				} else {
					targetTime.OperationPhase = OperationPhase.MainOperationReady;
				}
			}
		}

		protected override async void OnSelect(JsonEditor.TypeInstanceTracker tracker, RotateObjectOperation rotateObjectOperation, List<JsonEditor.TypeInstanceTracker> selectedChildren) {
			TrackerInfo info = new TrackerInfo(tracker, true);
			info.ForceGizmoSpace = GizmoSpace.Local; 
			
			if (selectedChildren.Count > 0) {
				string selectedChild = selectedChildren[0].LocalId;
				if (selectedChild == "HighlightOffset") {
					
					TrackerInfo highlightChildInfo = new TrackerInfo(tracker, false);
					highlightChildInfo.SetPosition(selectedChild);
					highlightChildInfo.ShowHighlight = true;
					info.SetCustomChild(highlightChildInfo);
				}
			}

			// if there's no child info being manipulated - rotate business as usual
			if (info.ChildInfo == null) {
				// These are set only when no child info is present, so the HighlightOffset handle
				// is not restricted to rotation.
				info.SetHandleFilterFunc(ShowHandleFilter);
				info.SetUpdateTrackerFunc(UpdateTrackerRotate);
			}
			
			await Sync.SetTransformManipulationContext(info);
		}

		// overriding movement so that it doesn't resist the rotation
		private void UpdateTrackerRotate(TrackerInfo tInfo, TypeInstanceTracker tracker, TransformValueSet dragStartTransform, TransformValueSet dragEndTransform, TransformValueSet dragChangesTransform, GameObject movedObject, Action<TypeInstanceTracker, object> aggregateUpdateFunc) {
			TypeInstanceTracker degreesTracker = tracker.FindChildNamed("Degrees");
			// The axis is read from the tracker's current value on every drag step.
			TransformOperation.TransformAxis axis = (tracker.Value as RotateObjectOperation).Axis;
			UpdateTrackerRotate(degreesTracker, dragStartTransform, movedObject, axis, aggregateUpdateFunc);
		}
		
		public static void UpdateTrackerRotate(TypeInstanceTracker degreesTracker, TransformValueSet dragStartTransform, GameObject movedObject, TransformOperation.TransformAxis axis, Action<TypeInstanceTracker, object> aggregateUpdateFunc) {
			Quaternion oldLocalRotation = dragStartTransform.Rotation;
			// The drag start is replaced with the current rotation, so the next call measures only
			// the turn added since this one. Without this, each step would add the whole drag
			// again on top of the already updated Degrees.
			dragStartTransform.Rotation = movedObject.transform.localRotation;

			Quaternion newLocalRotation = movedObject.transform.localRotation;
			
			Quaternion diffQuat = Quaternion.Inverse(oldLocalRotation) * newLocalRotation; // to get a quaternion between the two

			
			float deg;
			// The chosen quaternion component and w encode half of the turn about that axis. For
			// example, 30 degrees about Y gives y = sin 15° and w = cos 15°, and Atan2 times 2
			// gives 30.
			float targetAxis = axis switch
			{
				TransformOperation.TransformAxis.X => diffQuat.x,
				TransformOperation.TransformAxis.Y => diffQuat.y,
				TransformOperation.TransformAxis.Z => diffQuat.z
			};
			deg = Mathf.Atan2((float) targetAxis, diffQuat.w) * Mathf.Rad2Deg * 2;
			
			// update the actual degrees tracker with 
			float currentDegree = (float) degreesTracker.Value;
			// Degrees is not wrapped, so repeated drags can carry the value past 360.
			float newDegree = currentDegree + deg; // add to the existing offset
			
		
			// Record both their changes without refreshing their values (this can cause a double undo command, see DoubleParameterSyncHandler).
			aggregateUpdateFunc?.Invoke(degreesTracker, newDegree);
			degreesTracker.RecordAndPerformSetAction(newDegree, false);
		}
		

		private void ShowHandleFilter(TrackerInfo tInfo, TypeInstanceTracker tracker, out Vector3 posFilter, out Vector3 rotFilter, out Vector3 scaleFilter) {
			posFilter = rotFilter = scaleFilter = Vector3.zero;
			TransformOperation.TransformAxis axis = (tracker.Value as RotateObjectOperation).Axis;
			// The axis enum's integer value picks the single rotation component that is enabled;
			// position and scale stay off.
			rotFilter[(int) axis] = 1;
		}
	}
}
