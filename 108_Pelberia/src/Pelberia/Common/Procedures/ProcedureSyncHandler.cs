using System.Collections.Generic;
using RTG;
using Pelberia.Common.JsonEditor;
using Pelberia.Common.Multiplayer;
using UnityEngine;
using BelvoTo.ContentSystem;
using BelvoTo.ContentSystem.Viewers;

namespace Pelberia.Common.Procedures
{
	// Handler which handles procedure objects during the edit context
	public class ProcedureSyncHandler : TypeSyncHandler<Procedure> {

		/// <summary>
		/// Handler for the procedure root. It shows handles only for the panel pose and the
		/// placement bounds.
		/// </summary>
		public ProcedureSyncHandler(ProcedureEditViewSync sync) : base( sync ) { }

		/// <summary>
		/// Used to change data on the procedure timeline.
		/// </summary>
		public override async void Select(TypeInstanceTracker tracker, List<TypeInstanceTracker> selectedChildren) {
			// Any other selection, including an empty one, clears the manipulation context so that
			// no stale handles remain.
			if (selectedChildren.Count > 0) {
				TrackerInfo info = new TrackerInfo(tracker, false);
				
				// if it's procedure panel position or rotation, we can show the position and rotation gizmos 
				string selectedChild = selectedChildren[0].LocalId;
				switch (selectedChild) {
					case "PanelPosition":
					case "PanelRotation":
						info.CustomTarget = Sync.Editor.CurrentLivePlayer.GetViewerRootTransform().GetComponent<ProcedureViewer>().GetProcedureUI().GetPanelTransform().gameObject;
						info.SetPosition("PanelPosition");
						info.SetRotation("PanelRotation");
						await Sync.SetTransformManipulationContext(info);
						break;
					case "PlacementBounds":
						// Bounds are edited on a child info whose parent target is the elements
						// root.
						info.CustomTarget = Sync.Editor.CurrentLivePlayer.ElementsParent.gameObject;
						var boundsInfo = new TrackerInfo(tracker, false);
						boundsInfo.SetBounds("PlacementBounds");
						info.SetCustomChild(boundsInfo);
						await Sync.SetTransformManipulationContext(info);
						break;
					// other data doesn't support gizmos
					default:
						await Sync.SetTransformManipulationContext(null);
						break;
				
				}
			}
			else {
				await Sync.SetTransformManipulationContext(null);
			}
		}

		/// <summary>
		/// Used whenever data is refreshed on the procedure timeline. Currently demonstrated using the panel
		/// </summary>
		public override void Refresh(object updatedObject, DetailedStateTarget timeTarget) {
			base.Refresh(updatedObject, timeTarget);
			Procedure procedureData = updatedObject as Procedure;
			ProcedurePlayer player = Sync.Editor.CurrentLivePlayer;
			ProcedureViewer viewer = player.GetViewerRootTransform().GetComponent<ProcedureViewer>();
			// The panel is repositioned only on the action timeline; the title and highlight
			// colours refresh on every timeline.
			if (timeTarget.Timeline == TimelineType.Main) {
				viewer.GetProcedureUI().RefreshPosition(procedureData);
			}

			viewer.SetTitle(procedureData);
			player.UpdateHighlightColors();
		}
	}
}
