/*
 * Runs the base checks first and then validates a play-video action. The target must resolve in
 * the live player, and its first child must carry an AbstractVideoController. StartTime must also
 * be strictly below EndTime.
 */
using UnityEngine;
using BelvoTo.ContentSystem.Viewers;

namespace Pelberia.Common.Procedures
{
	public class PlayVideoConfigurationActionSyncHandler : ConfigurationActionSyncHandler<PlayVideoConfigurationAction>
	{
		public PlayVideoConfigurationActionSyncHandler(ProcedureEditViewSync sync) : base(sync) { }

		public override string Validate(JsonEditor.TypeInstanceTracker displayTracker)
		{
			string error = base.Validate(displayTracker);
			if (error != null) return error;

			PlayVideoConfigurationAction pvcAction = displayTracker.Value as PlayVideoConfigurationAction;
			GameObject target = Sync.Editor.CurrentLivePlayer.ReferenceManager.GetGameObject(pvcAction.Target, true);

			// When the target does not resolve, the generic reference validation supplies the
			// message. If that validation finds nothing, null is returned.
			if (target == null) {
				error = ValidateReferenceField(displayTracker, "Target", out target, true);
				return error;
			}

			AbstractVideoController videoController = null;
			// Only the first child is searched. A controller on the target itself or on a later
			// child produces the no-video error.
			if (target.transform.childCount > 0)
			{
				videoController = target.transform.GetChild(0).GetComponent<AbstractVideoController>();
			}

			if (videoController == null)
			{
				return "No video found on object " + target.name;
			}

			if (pvcAction.StartTime >= pvcAction.EndTime)
			{
				return "Start time needs to be lower than end time.";
			}
			
			return null;
		}
	}
}
