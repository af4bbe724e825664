using System.Collections.Generic;
using RTG;
using Pelberia.Common.JsonEditor;
using Pelberia.Common.Multiplayer;
using UnityEngine;
using BelvoTo.ContentSystem;

namespace Pelberia.Common.Procedures
{
	// Handler which handles Procedure Panel Transform Configuration Actions during the edit context
	public class ProcedurePanelTransformSyncHandler : ConfigurationActionSyncHandler<ProcedurePanelTransformConfigurationAction>
	{
		/// <summary>
		/// Handler for the panel transform action. Its handles move the live procedure panel
		/// instead of a content object.
		/// </summary>
		public ProcedurePanelTransformSyncHandler(ProcedureEditViewSync sync) : base( sync ) { }
		/// <summary>
		/// Override on select, where we change the target to the procedure panel, and enable position and rotation gizmos
		/// </summary>
		/// <param name="tracker">The tracker for that instance</param>
		/// <param name="value">The Procedure Panel Transform Configuration Action</param>
		/// <param name="selectedChildren">Children Selected</param>
		protected override async void OnSelect(JsonEditor.TypeInstanceTracker tracker, ProcedurePanelTransformConfigurationAction value, List<JsonEditor.TypeInstanceTracker> selectedChildren) {
			TrackerInfo info = new TrackerInfo(tracker, true);
			
			info.SetPosition("Position");
			info.SetRotation("Rotation");
			info.CustomTarget = Sync.Editor.CurrentLivePlayer.GetViewerRootTransform().GetComponent<ProcedureViewer>().GetProcedureUI().GetPanelTransform().gameObject;
			
			await Sync.SetTransformManipulationContext(info);
		}
	}
}
