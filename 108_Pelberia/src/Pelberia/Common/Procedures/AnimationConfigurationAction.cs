/*
 * Describes a procedure step that plays or stops a clip on the Animation held by a scene object's
 * AnimationReference, and runs it through AnimationConfigurationHandler. The handler looks up and
 * checks the target, then hands timing to an AnimationController. The controller's completion
 * callback resolves the step's task with true, and each failed check resolves it with false
 * instead. Progress updates from the player either trigger a delayed start or scrub the controller
 * directly. SilentExecute poses the object at a given progress without playback, after recording
 * its transforms for rollback.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UnityEngine;
using BelvoTo.Utilities;
using Pelberia.Common.JsonEditor;
using Animation = UnityEngine.Animation;
using Object = UnityEngine.Object;

namespace Pelberia.Common.Procedures
{
    [DisplayTitle("Play Animation", "PlayAnimation")]
    public class AnimationConfigurationAction : ConfigurationAction
    {
        /// <summary>
        /// The name is looked up through the player's ReferenceManager, and the GameObject it
        /// resolves to must carry an AnimationReference or the step fails.
        /// </summary>
        [Tooltip("Insert the animated object here")]
        [HideNullOption]
        [DisplayTitle("Object")]
        public string Target = "";

        /// <summary>
        /// Empty means the Animation's default clip is used, and the name check in InvokeAction is
        /// skipped.
        /// </summary>
        [HideNullOption]
        [Tooltip("Select the animation from the object to use")]
        public string AnimationName = "";
        /// <summary>
        /// Only Stop is tested for, so a null Action plays just like Play.
        /// </summary>
        [Tooltip("Play the animation, or stop the animation if still playing from a previous step.")]
        [JsonConverter(typeof(StringEnumConverter))]
        public ActionType? Action = ActionType.Play;

        [Tooltip("Play once, loop continually until stopped or ping-pong-loop until stopped")]
        [JsonConverter(typeof(StringEnumConverter))]
        public WrapMode? Mode;

        [Tooltip("Will play the animation in reverse")]
        [BoolDefaults(true, false, "True", "False")]
        public bool? PlayBackwards;

        /// <summary>
        /// When set, this replaces the length computed from the frame range, and Speed is then not
        /// applied.
        /// </summary>
        [RangeAndChange(0f, float.MaxValue, 1f), Advanced]
        [Tooltip("Amount of time to play the animation in seconds. Overrules speed.")]
        public float? Duration;

        /// <summary>
        /// The frame-derived duration is divided by this value, floored at 0.00001 so the division
        /// never uses zero.
        /// </summary>
        [RangeAndChange(0.00001f, int.MaxValue, 1f), Advanced]
        [Tooltip("Adjust the animation playback rate. Ignored if a duration is set.")]
        public float? Speed;

        /// <summary>
        /// AnimationController.GetValidStartAndEndFrame clamps this to zero or above and to no more
        /// than the last frame, and pulls a start past EndFrame back to EndFrame.
        /// </summary>
        [RangeAndChange(0, int.MaxValue, 1f), Advanced]
        [Tooltip("Key frame the animation clip should start playing from.")]
        public int? StartFrame;

        [RangeAndChange(0, int.MaxValue, 1f), Advanced]
        [Tooltip("Key frame the animation clip should stop at.")]
        public int? EndFrame;

        /// <summary>
        /// This value is multiplied by the clip length to get the last frame number, with 24 used
        /// when null, so a 2 s clip at 30 gives frame 60.
        /// </summary>
        [RangeAndChange(0, int.MaxValue, 1f), Advanced]
        [Tooltip("Adjust to match frame numbers with modelling software that use a different frame rate than the default 24 frames per second.\n\n" + "<b>Note:</b> To make the animation play faster or slower, adjust speed instead.")]
        public float? FrameRate;

        public enum ActionType
        {
            Play,
            Stop,
        }

        public override ConfigurationActionType Type => ConfigurationActionType.Animation;

        public override Type GetHandler()
        {
            return typeof(AnimationConfigurationHandler);
        }

        /// <summary>
        /// A null Mode counts as the enum's zero value, so looping is reported only when Mode is
        /// set to another member.
        /// </summary>
        public override bool HasLoop()
        {
            return Mode.GetValueOrDefault() != default(ConfigurationAction.WrapMode);
        }

        public override bool CanProgress => true;
    }

    public class AnimationConfigurationHandler : BaseConfigurationActionHandler
    {
        public new AnimationConfigurationAction Configuration;
        private AnimationController _animationController;
        /// <summary>
        /// Keeps the progress threshold from starting playback more than once.
        /// </summary>
        private bool _progressActionFired = false;

        public AnimationConfigurationHandler(AnimationConfigurationAction configuration) :
            base(configuration)
        {
            this.Configuration = configuration;
        }

        /// <summary>
        /// Each failed lookup logs, resolves the task with false and returns before any controller
        /// exists, while on success the task resolves later from the controller's completion
        /// callback.
        /// </summary>
        protected override async Task InvokeAction(ProcedurePlayer procedurePlayer)
        {
            var target = procedurePlayer.ReferenceManager.GetGameObject(Configuration.Target);
            if (target == null)
            {
                Debug.LogError("[AnimationConfigurationHandler] No target object " + (Configuration.Target ?? "NULL"));
                TaskCompletionSource.SetResult(false);
                return;
            }

            var animationReference = target.GetComponent<AnimationReference>();
            if (animationReference == null)
            {
                Debug.LogError("[AnimationConfigurationHandler] Failed to find AnimationReference");
                TaskCompletionSource.SetResult(false);
                return;
            }

            
            // A non-empty name must exist as a state on the Animation, and a null Animation fails
            // this check too.
            if (!string.IsNullOrEmpty(Configuration.AnimationName))
            {
                var checkClip = animationReference.Animation == null ? null : animationReference.Animation[Configuration.AnimationName];
                if (checkClip == null)
                {
                    Debug.LogError("[AnimationConfigurationHandler] Failed to find AnimationName");
                    TaskCompletionSource.SetResult(false);
                    return;
                }
            }
            
            // Begin uses FinishQuickly and UseProgress to decide whether the clip ends at once,
            // runs its own timer or waits for UpdateProgress.
            _animationController = AnimationController.Setup(target, Configuration, procedurePlayer, FinishQuickly, animationReference.Animation, UseProgress, () =>
            {
                TaskCompletionSource.SetResult(true);
            });
        }

        public override void UpdateProgress(float progress, bool completeInstantly)
        {
            if (_animationController != null)
            {
                // With a fire value set, progress acts only as a trigger: the first value at or
                // above it starts timed playback, and no scrubbing follows.
                if (Configuration.OnProgressFireValue.HasValue)
                {
                    if (progress >= Configuration.OnProgressFireValue.Value && _progressActionFired == false)
                    {
                        _animationController.StartLerp();
                        _progressActionFired = true;
                    }
                    return;
                }
                // Otherwise progress scrubs the pose directly, or jumps to the end and schedules
                // the controller's removal.
                if (completeInstantly)
                {
                    _animationController.End(true);
                }
                else
                {
                    _animationController.UpdateProgress(progress);
                }
            }
        }
        
        /// <summary>
        /// Poses the target synchronously, without a controller or coroutine, and returns null on
        /// success or a short error message.
        /// </summary>
        public override string SilentExecute(ProcedurePlayer player, RevertRecord record, float progress)
        {
            var target = player.ReferenceManager.GetGameObject(Configuration.Target, true);
            if (target == null) return "Target not valid";

            var animationReference = target.GetComponent<AnimationReference>();
            if (animationReference == null) return "No animationReference found";

            var animation = animationReference.Animation;
            if (animation == null) return "No animation found in AnimationReference";

            // The revert entry is added before any pose change so the hierarchy can be restored,
            // and TransformsChanged marks that transforms moved.
            record.RollbackActions.Add(new RevertTransformHierarchy(target.transform));
            player.TransformsChanged = true;

            if (Configuration.Action == AnimationConfigurationAction.ActionType.Stop)
            {    
                animation.Stop();
                return null;
            }
            
            var errorMessage = AnimationController.PrepareAnimationAndClip(animation, Configuration, out var animationState);
            if (errorMessage != null) return errorMessage;
            errorMessage = AnimationController.GetValidStartAndEndFrame(animationState, Configuration, out var lastFrame, out var startFrame, out var endFrame);

            // Flips the mapping so progress 0 lands on EndFrame and 1 on StartFrame.
            if (Configuration.PlayBackwards == true)
            {
                progress = 1f - progress;
            }

            // With StartFrame 12, EndFrame 36, last frame 48 and progress 0.5 this gives 24 / 48 =
            // 0.5, and a zero last frame selects the clip end instead of dividing by zero.
            float normalized = lastFrame == 0
                ? 1
                : Mathf.Clamp01(Mathf.Lerp(startFrame, endFrame, progress) / lastFrame);
            animationState.normalizedTime = normalized;

            animation.Sample();
            
            // Undoes the flip so the check uses the caller's progress, which means the Animation
            // stops only once that reaches exactly 1.
            if ((Configuration.PlayBackwards == true ? 1f - progress : progress) == 1) animation.Stop();
            
            return null;
        }
    }
}
