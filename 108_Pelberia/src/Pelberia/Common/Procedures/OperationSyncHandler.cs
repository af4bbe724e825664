/*
 * Base handler for procedure operations. Selection passes a plain tracker info to the manipulation
 * context. Validation requires a Target reference and also checks Parent, calling it with false
 * rather than the true used for Target. Focus objects come from the reference in the last selected
 * field. Refresh replays playback from a reset point up to the requested time and then updates the
 * context.
 */
using System.Collections.Generic;
using RTG;
using Pelberia.Common.JsonEditor;
using UnityEngine;
using BelvoTo.ContentSystem;
using BelvoTo.Utilities;

namespace Pelberia.Common.Procedures
{
	public class OperationSyncHandler<OperationType> : TypeSyncHandler<OperationType> where OperationType : Operation
	{
		protected OperationSyncHandler( ProcedureEditViewSync sync ) : base( sync ) { }

		protected override async void OnSelect(JsonEditor.TypeInstanceTracker tracker, OperationType value, List<JsonEditor.TypeInstanceTracker> selectedChildren)
		{
			TrackerInfo info = new TrackerInfo(tracker, true);
			
			await Sync.SetTransformManipulationContext(info);
		}


		protected override async void OnRefresh(OperationType value, DetailedStateTarget timeTarget) {
			base.OnRefresh(value, timeTarget);
			if (timeTarget == null) {
				Debug.LogError("OnRefresh called with null timetarget");
				return;
			}

			// This builds a copy of the target with the phase cleared and the action index and
			// action phase zeroed. The procedure is advanced to that copy first, so it then
			// reaches timeTarget from a reset point rather than from wherever it stood.
			DetailedStateTarget resetDetailedTime = new DetailedStateTarget(timeTarget);
			resetDetailedTime.OperationPhase = OperationPhase.None;
			resetDetailedTime.ActionIndex = 0;
			resetDetailedTime.ActionPhase = 0f;

			await Sync.Editor.AdvanceProcedureTo(resetDetailedTime);

			await Sync.Editor.AdvanceProcedureTo(timeTarget);

			Sync.UpdateContext(true);
		}

		public override List<Component> ListFocusObjects(TypeInstanceTracker handlerSelection, List<TypeInstanceTracker> selectedChildren) {
			if (selectedChildren == null || selectedChildren.Count == 0) return null;
			
			// The most recently selected field, the last in the list, is used. A field whose
			// reference does not resolve returns null, as does an empty selection.
			TypeInstanceTracker fieldTracker = selectedChildren[selectedChildren.Count-1];
			GameObject target = GetReferenceFromField(fieldTracker);
			if (target == null) return null;
			
			return new List<Component> { target.transform };
		}
		
		public override string Validate(JsonEditor.TypeInstanceTracker displayTracker) {
			// An error on Target stops validation before Parent is checked.
			string error = ValidateReferenceField(displayTracker, "Target", out _, true);
			if (error != null) return error;

			return ValidateReferenceField(displayTracker, "Parent", out _, false);
		}
	}
}
