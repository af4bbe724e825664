using System.Collections.Generic;
using RTG;
using Pelberia.Common.JsonEditor;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
	/// <summary>
	/// Handler for quiz operations, which also places new quiz windows in front of the camera.
	/// </summary>
	public class QuizOperationSyncHandler : OperationSyncHandler<QuizOperation> {

		public QuizOperationSyncHandler(ProcedureEditViewSync sync) : base(sync) {}

		public override bool ChildChanged( object parentObject, DetailedStateTarget targetTime )
		{
			base.ChildChanged(parentObject, targetTime);
			
			// Reseting state time and resume back in order to refresh the project with new answers o quiz cog
			// NOTE: This is not optimal but for now we would be okay with it
			Refresh( parentObject, targetTime );

			// Returns true after a full refresh so the quiz is replayed with its new answers.
			return true;
		}
		
		protected override async void OnSelect(JsonEditor.TypeInstanceTracker tracker, QuizOperation value, List<JsonEditor.TypeInstanceTracker> selectedChildren) {
			TrackerInfo info = new TrackerInfo(tracker, true);
				
			// We only want to show position and rotation gizmos if something other than the position/rotation/scale variable is selected
			if (selectedChildren != null && selectedChildren.Count > 0) {
				// Any other selected field switches to a non-default info, so the pose handles
				// appear only for Position, Rotation or Scale.
				if (selectedChildren[0].LocalId != "Position" && selectedChildren[0].LocalId != "Rotation" && selectedChildren[0].LocalId != "Scale") {
					info = new TrackerInfo(tracker, false);
				}

				if (selectedChildren[0].LocalId == "Scale") {
					info.ScaleOnly = true;
				}
			}

			await Sync.SetTransformManipulationContext(info);
		}
		
		protected override void OnAddNew(InsertOrDeleteAction action, List<object> parentChain, int index, QuizOperation addedObject ) {
			ProcedurePlayer player = Sync.Editor.CurrentLivePlayer;
			// The pose is computed once and stored on the action, so redo or replay reuses the
			// same placement instead of the camera's later pose.
			if (!(action.RecordedPosition.HasValue && action.RecordedRotation.HasValue)) {

				// The prefab's placement offset is negated and used both to push the window
				// forward and to raise it.
				float quizOffset = -Sync.Editor.CurrentLivePlayer.ProcedurePrefabs.QuestionWindowPrefab.PlacementOffset.y;
				var cameraPose = ProcedureContentUtility.PlaceInFrontOfCamera( ProcedureContentUtility.GetMainCameraPose(), Sync.Editor.WindowManager.AdjustedForwardVector, player: player, offsetXZ: 1.5f + quizOffset);
				
				action.RecordedPosition = (cameraPose.position + Vector3.up * quizOffset);
				action.RecordedRotation = (cameraPose.rotation.eulerAngles);
					
			}
			
			addedObject.Position = action.RecordedPosition.Value;
			addedObject.Rotation = action.RecordedRotation.Value;
		}
	}
}
