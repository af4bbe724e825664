/*
 * Maps edits of a press operation to playback phases and gizmos. OnModifyTime picks the phase
 * shown before and after an edit from the first changed field. OnSelect builds a child tracker
 * info for the selected field: HighlightOffset gets a highlighted position handle, and Distance or
 * Axis get a local-space move handle that drives UpdateTrackerMove. The progress indicator fields
 * get a press progress icon placed at HighlightOffset. UpdateTrackerMove folds each drag step into
 * the Axis and Distance pair, treated as one vector.
 */
using System;
using System.Collections.Generic;
using RTG;
using Pelberia.Common.Highlighting;
using Pelberia.Common.JsonEditor;
using UnityEngine;

namespace Pelberia.Common.Procedures {
	public class PressOperationSyncHandler : OperationSyncHandler<PressOperation> {

		public PressOperationSyncHandler(ProcedureEditViewSync sync) : base( sync ) {}

		protected override void OnModifyTime(DetailedStateTarget targetTime, List<string> childNames, bool preTime) {
			base.OnModifyTime(targetTime, childNames, preTime);
			// With no changed field names, the phase chosen by the base class is kept.
			if (childNames.Count > 0)
			{
				switch (childNames[0])
				{
					case "HighlightOffset":
						if (preTime) {
							targetTime.OperationPhase = OperationPhase.MainOperationStarting;
						} else {
							targetTime.OperationPhase = OperationPhase.MainOperationReady;
						}
						break;
					// Distance and Axis edits are shown one phase later than the other fields,
					// going from ready into editing.
					case "Distance":
					case "Axis":
						if (preTime) {
							targetTime.OperationPhase = OperationPhase.MainOperationReady;
						} else {
							targetTime.OperationPhase = OperationPhase.MainOperationEditing;
						}
						break;
					default:
						if (preTime) {
							targetTime.OperationPhase = OperationPhase.MainOperationStarting;
						} else {
							targetTime.OperationPhase = OperationPhase.MainOperationReady;
						}
						break;
				}
			}
		}

		protected override async void OnSelect(JsonEditor.TypeInstanceTracker tracker, PressOperation value, List<JsonEditor.TypeInstanceTracker> selectedChildren) {
			TrackerInfo info = new TrackerInfo(tracker, true);
			
			// Only the first selected child chooses the gizmo; any other field keeps the plain
			// tracker info.
			if (selectedChildren.Count > 0)
			{
				string selectedChild = selectedChildren[0].LocalId;
				switch (selectedChild)
				{
					case "HighlightOffset":
						TrackerInfo highlightChildInfo = new TrackerInfo(tracker, false);
						highlightChildInfo.SetPosition(selectedChild);
						highlightChildInfo.ShowHighlight = true;
						info.SetCustomChild(highlightChildInfo);
						break;
					// Show Distance gizmo if the operation is in the moving step
					case "Distance":
					case "Axis":
						TrackerInfo moveChildInfo = new TrackerInfo(tracker, false);
						moveChildInfo.ForceGizmoSpace = GizmoSpace.Local;
						moveChildInfo.SetHandleFilterFunc(ShowHandleFilter);
						moveChildInfo.SetUpdateTrackerFunc(UpdateTrackerMove);
						info.SetCustomChild(moveChildInfo);
						break;
					// Show Highlight progress icon if the operation is in the initial step
					case "ProgressIndicatorOffset":
					case "Duration":
					case "ProgressIndicatorHeightOffset":
						Debug.Log("Setting up press Highlight child");
						TrackerInfo progressInfo = new TrackerInfo(tracker, false);
						progressInfo.SetPosition("HighlightOffset");
						progressInfo.SetProgressIndicatorData("HighlightOffset", "ProgressIndicatorOffset", "ProgressIndicatorHeightOffset", null, "Duration", 1.0f, false, ProgressIndicatorIcon.Press);
						info.SetCustomChild(progressInfo);
						break;
					default:
						break;
				}
			}

			await Sync.SetTransformManipulationContext(info);
		}
		private void ShowHandleFilter(TrackerInfo tInfo, TypeInstanceTracker tracker, out Vector3 posFilter, out Vector3 rotFilter, out Vector3 scaleFilter) {
			rotFilter = scaleFilter = Vector3.zero;
			// All position axes are enabled and rotation and scale are disabled. UpdateTrackerMove
			// turns the free move into an axis and a distance.
			posFilter = Vector3.one;
		}
		
		private void UpdateTrackerMove(TrackerInfo tInfo, TypeInstanceTracker tracker, TransformValueSet dragStartTransform, TransformValueSet dragEndTransform, TransformValueSet dragChangesTransform, GameObject movedObject, Action<TypeInstanceTracker, object> aggregateUpdateFunc) {
			TypeInstanceTracker axisTracker = tracker.FindChildNamed("Axis");
			TypeInstanceTracker distTracker = tracker.FindChildNamed("Distance");
			
			// Values are re-read first so that the drag adds to the stored axis and distance as
			// they are now.
			axisTracker.RefreshValue();
			distTracker.RefreshValue();

			// Moving the start to the end keeps later drag steps measured from this point.
			dragStartTransform.Pos = dragEndTransform.Pos;

			Vector3 lossyScale = movedObject.transform.lossyScale;
			// The delta is scaled by the object's X lossy scale and rotated by its parent's local
			// rotation. It is then added to Distance times Axis. For example, Distance 0.2 along
			// (0,0,1) plus a delta of (0.1,0,0) gives (0.1,0,0.2), so Distance becomes about 0.224
			// and Axis becomes that vector normalized.
			Vector3 dragDiff = dragChangesTransform.Pos * lossyScale.x;
			dragDiff = movedObject.transform.parent.localRotation * dragDiff;

			float currentDist = ((float?) distTracker.Value).GetValueOrDefault();
			Vector3 currentAxisDir = currentDist * (((Vector3?) axisTracker.Value) ?? Vector3.zero);
			Vector3 newAxisDir = dragDiff + currentAxisDir;
			float dist = newAxisDir.magnitude;
			Vector3 newAxis = Vector3.zero;
			// A near-zero result leaves Axis at zero instead of normalizing a zero-length vector.
			if (dist > Mathf.Epsilon)
			{
				newAxis = newAxisDir.normalized;
			}
			
			// Record both their changes without refreshing their values (this can cause a double undo command, see DoubleParameterSyncHandler).
			aggregateUpdateFunc?.Invoke(distTracker, dist);
			aggregateUpdateFunc?.Invoke(axisTracker, newAxis);
			// Axis is set before Distance, and only the Distance call passes true as its final
			// argument.
			axisTracker.RecordAndPerformSetAction(newAxis, false);
			distTracker.RecordAndPerformSetAction(dist, true);
		}
	}
}
