using Pelberia.Common.JsonEditor;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    /// <summary>
    /// Connective tissue for the AnimationConfigurationAction and the EditView
    /// </summary>
    public class AnimationConfigurationActionSyncHandler : ConfigurationActionSyncHandler<AnimationConfigurationAction>
    {
        public AnimationConfigurationActionSyncHandler(ProcedureEditViewSync sync) : base(sync)
        {
        }

        public override string Validate(TypeInstanceTracker displayTracker)
        {
            // First run any base class validation
            string error = base.Validate(displayTracker);
            // A base-class error returns first, so the target and clip checks below assume the
            // base fields are valid.
            if (error != null) return error;

            AnimationConfigurationAction acfg = displayTracker.Value as AnimationConfigurationAction;

            // Make sure the target is valid
            GameObject currentTarget = Sync.Editor.CurrentLivePlayer.ReferenceManager.GetGameObject(acfg.Target, true);
            // When the target cannot be resolved, the reference-field validation produces the
            // error message.
            if (currentTarget == null) return ValidateReferenceField(displayTracker, "Target", out currentTarget, true);

            // Save the name for future errors
            string targetName = currentTarget.name;

            // Find animation component on the target
            AnimationReference aRef = currentTarget.GetComponent<AnimationReference>();
            if (aRef == null) return "No animation found on object " + targetName;
            UnityEngine.Animation anim = aRef.Animation;
            if (anim == null) return "No animation found on object " + targetName;

            // Get the clip we're configuring here, and we'll use that clip for frame count data too.
            AnimationClip clip = null;
            // A named clip must exist on the Animation; with no name given, the default clip is
            // used and must be set.
            if (!string.IsNullOrEmpty(acfg.AnimationName))
            {
                clip = anim.GetClip(acfg.AnimationName);
                if (clip == null) return "Object " + targetName + " does not have an animation named \"" + acfg.AnimationName + "\"";
            }
            else
            {
                clip = anim.clip;
                if (clip == null) return "Target " + targetName + " has no animation chosen, and no default animation";
            }

            // Update the animation information
            error = AnimationController.GetValidStartAndEndFrame(anim[clip.name], acfg, out int minFrame, out int maxFrame, out int absoluteMaxFrame);
            if (error != null) return error;

            return null;
        }
    }
}
