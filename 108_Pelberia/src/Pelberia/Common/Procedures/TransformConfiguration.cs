/*
 * Defines an action that moves, rotates, scales or reparents a target object, together with the
 * code that animates it. TransformConfigurationAction holds the serialized settings. Its handler
 * looks up the target and parent through the player's ReferenceManager and attaches a
 * TransformController to the target. The controller either runs a timed coroutine over Duration,
 * is stepped from outside through UpdateProgress, or jumps straight to the end, and then calls
 * back so the handler can resolve its task. TransformInfo captures the start and target values
 * once and applies any fraction to the local transform; SilentExecute uses it directly, without
 * animation.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Threading.Tasks;
using UnityEngine;
using BelvoTo.Utilities;
using Pelberia.Common.JsonEditor;

namespace Pelberia.Common.Procedures
{
    [DisplayTitle("Transform Object", "TransformObject")]
    public class TransformConfigurationAction : ConfigurationAction
    {
        [DisplayTitle("Object")]
        [HideNullOption]
        [Tooltip("Insert the object to transform")]
        public string Target = "";

        [Tooltip("Desired position of the object")]
        public Vector3? Position;

        [Tooltip("Desired rotation of the object")]
        public Vector3? Rotation;

        /// <summary>
        /// When true, Position and Rotation become offsets from the cached start pose, and Scale,
        /// Parent and the relative flags are ignored.
        /// </summary>
        [BoolDefaults(true, false)]
        [Tooltip("Returns the target to its original position, rotation and parent.")]
        public bool? ToOriginalPosition;

        [Advanced]
        [BoolDefaults(true, false)]
        [Tooltip("Should position be relative to current local position of the object?")]
        public bool? IsRelativePosition;

        [Advanced]
        [BoolDefaults(true, false)]
        [Tooltip("Should rotation be relative to current local rotation of the object?")]
        public bool? IsRelativeRotation;

        [Advanced]
        [BoolDefaults(true, false)]
        [Tooltip("Should the shortest possible rotation be used to animate the transform?")]
        public bool? IsShortestDistanceRotation;

        [Tooltip("Desired scale of the object, relative to the parent.")]
        public Vector3? Scale;

        [Advanced]
        [BoolDefaults(true, false)]
        [Tooltip("Should scale be relative to current local scale of the object?")]
        public bool? IsRelativeScale;

        [Advanced]
        [BoolDefaults(false)]
        [Tooltip("Smooth the movement at the start and end in \"Once\" and \"Ping pong\" mode. Disable to move at constant speed (linear interpolation).")]
        public bool? Smooth;

        /// <summary>
        /// A null value falls back to 0.75 seconds in the controller; 0 finishes instantly unless
        /// the action loops.
        /// </summary>
        [RangeAndChange(0, float.MaxValue, 1)]
        [Tooltip("The time it takes to animate into the new position, in seconds.")]
        public float? Duration;

        /// <summary>
        /// See GetParent for how null, empty and named values differ.
        /// </summary>
        [DisplayTitle("New parent")]
        [Advanced]
        [Tooltip("Set another object as parent for the target. If enabled and left empty, the target will be parented to the root.")]
        public string Parent;

        [JsonConverter(typeof(StringEnumConverter))]
        [Tooltip("Set this transform to stop after playing once, or continually loop, or to ping-pong animate.")]
        public WrapMode? Mode;

        /// <summary>
        /// Obsolete write-only JSON property: reading true sets Mode to Loop, while false leaves
        /// Mode unchanged.
        /// </summary>
        [JsonProperty()]
        [Obsolete]
        bool? Loop
        {
            set
            {
                if (value == true)
                {
                    Mode = WrapMode.Loop;
                }
            }
        }

        public override ConfigurationActionType Type => ConfigurationActionType.Transform;

        public override Type GetHandler()
        {
            return typeof(TransformConfigurationHandler);
        }

        public override bool HasLoop()
        {
            // A null Mode is read as WrapMode's default value; anything other than Once, such as
            // Loop or PingPong, counts as looping.
            return Mode.GetValueOrDefault() != WrapMode.Once;
        }
        
        public override bool CanProgress => true;
    }
    
    public class TransformConfigurationHandler : BaseConfigurationActionHandler
    {
        public TransformConfigurationAction Configuration;

        private TransformController _transformController;
        /// <summary>
        /// Ensures that reaching the fire value starts the lerp only once.
        /// </summary>
        private bool _progressActionFired;

        /// <summary>
        /// Doesn't resolve the task itself: OnTransformCompleted does that when the controller
        /// ends, or at once if the target is missing, because Setup then invokes the callback and
        /// returns null.
        /// </summary>
        protected override async Task InvokeAction(ProcedurePlayer procedurePlayer)
        {
            GameObject target = procedurePlayer.ReferenceManager.GetGameObject(Configuration.Target, false);
            GameObject parent = GetParent(procedurePlayer);

            _transformController = TransformController.Setup(target, parent, Configuration, procedurePlayer, FinishQuickly, UseProgress, OnTransformCompleted);
        }

        private void OnTransformCompleted()
        {
            TaskCompletionSource.SetResult(true);
        }

        public TransformConfigurationHandler(TransformConfigurationAction configurationAction) : base(
            configurationAction)
        {
            Configuration = configurationAction;
        }

        /// <summary>
        /// With a fire value, progress only starts the controller's own timed lerp once the value
        /// is reached. Otherwise completeInstantly snaps to the end and destroys the controller,
        /// and any other call maps progress straight onto the transform. Nothing happens if Setup
        /// returned null.
        /// </summary>
        public override void UpdateProgress(float progress, bool completeInstantly)
        {
            if (_transformController != null)
            {
                if (Configuration.OnProgressFireValue != null)
                {
                    if (progress >= Configuration.OnProgressFireValue && !_progressActionFired)
                    {
                        _transformController.StartLerp();
                        _progressActionFired = true;
                    }
                }
                else if (completeInstantly)
                {
                    _transformController.End(true);
                }
                else
                {
                    _transformController.UpdateProgress(progress); 
                }
            }
        }

        /// <summary>
        /// Sets the state for the given progress without animating and returns null on success or
        /// an error text. A Parent id that cannot be resolved is reported only after the lerp has
        /// already been applied without reparenting.
        /// </summary>
        public override String SilentExecute(ProcedurePlayer player, RevertRecord record, float progress)
        {
            var target = player.ReferenceManager.GetGameObject(Configuration.Target, true);
            if (target == null)
            {
                return "Target not valid";
            }

            // Added while the transform is still unchanged, before TransformInfo's constructor
            // reparents it.
            record.RollbackActions.Add(new RevertTransform(target.transform));
            player.TransformsChanged = true;
            var transform = target.transform;

            var parent = GetParent(player);
             
            var info = new TransformController.TransformInfo(player, Configuration, parent, transform);
            // Forward direction; e.g. progress 0.5 puts the position halfway between start and
            // target.
            info.LerpTo(progress, false);

            if (parent == null && !string.IsNullOrEmpty(Configuration.Parent))
            {
                return "TransformConfigurationAction Parent " + Configuration.Parent + " not valid ";
            }
            return null;
        }

        /// <summary>
        /// A null Parent returns null, meaning no reparenting; an empty Parent means the procedure
        /// elements root; any other value is looked up and may also give null.
        /// </summary>
        private GameObject GetParent(ProcedurePlayer procedurePlayer)
        {
            if (Configuration.Parent == null)
            {
                return null;
            }
            else if (string.IsNullOrEmpty(Configuration.Parent))
                return procedurePlayer.ProcedureElementsParent.gameObject;
            else return procedurePlayer.ReferenceManager.GetGameObject(Configuration.Parent, false);
        }
    }

    /// <summary>
    /// Per-target component that runs one transform action at a time; Begin first ends whatever
    /// this instance was running, jumping it to its target and firing its callback.
    /// </summary>
    public class TransformController : MonoBehaviour
    {
        private bool _lerpPosition;
        private Vector3 _targetPosition;
        private bool _lerpRotation;
        private Vector3 _targetRotation;
        private bool _lerpScale;
        private Vector3 _targetScale;
        private float _duration;
        private Transform _transform;
        /// <summary>
        /// Null once End has run, so later progress calls do nothing.
        /// </summary>
        private TransformInfo _transformInfo;

        private bool _isShortestDistanceRotation;
        private Action _onTransformCompleted;
        private ProcedurePlayer _procedurePlayer;
        private bool _loop;
        private Vector3 _startPosition;
        private Vector3 _startRotation;
        private Vector3 _startScale;
        private ConfigurationAction.WrapMode _mode;
        /// <summary>
        /// Flipped at each cycle end in PingPong mode; reverses the progress passed to
        /// TransformInfo.
        /// </summary>
        private bool _playBackwards;
        private bool _smooth;

        /// <summary>
        /// For a null target the callback fires immediately and null is returned, so callers must
        /// check the result.
        /// </summary>
        public static TransformController Setup(GameObject target, GameObject parent, TransformConfigurationAction configuration, ProcedurePlayer procedurePlayer, System.Threading.CancellationToken finishQuickly, bool useProgress, Action onTransformCompleted = null)
        {
            if (target == null)
            {
                onTransformCompleted?.Invoke();
                return null;
            }

            var tc = target.EnsureNonDisabledComponent<TransformController>();

            tc.Begin(configuration, parent, onTransformCompleted, procedurePlayer, finishQuickly, useProgress);
            return tc;
        }

        /// <summary>
        /// Once cancellation is requested, non-looping actions skip or cut short their animation
        /// and jump to the end.
        /// </summary>
        private System.Threading.CancellationToken _finishQuickly;
        
        void Begin(TransformConfigurationAction configuration, GameObject parent, Action onTransformCompleted, ProcedurePlayer procedurePlayer, System.Threading.CancellationToken finishQuickly, bool useProgress)
        {
            // Finishes any earlier action on this component and fires its callback before the
            // fields are overwritten; cleanUp false keeps the component alive for reuse.
            End(false);
            
            _finishQuickly = finishQuickly;
            _transform = transform;
            _onTransformCompleted = onTransformCompleted;
            _transformInfo = new TransformInfo(procedurePlayer, configuration, parent, _transform);
            _mode = configuration.Mode.GetValueOrDefault();
            _loop = configuration.HasLoop();
            _duration = configuration.Duration ?? 0.75f;
            // Loop mode always interpolates linearly; other modes ease unless Smooth is false, and
            // a null Smooth counts as true.
            _smooth = _mode != ConfigurationAction.WrapMode.Loop && (configuration.Smooth ?? true);
            _playBackwards = false;

            //In quick autoplay mode, hide the gradient change or tranform changes
            if (configuration.OnProgressFireValue != null && procedurePlayer.IsAutoPlaying == ProcedurePlayer.AutoPlayMode.Quick && !_loop)
            {
                _duration = 0;
            }

            // Snaps to the end right away when the action is not progress-driven and, being
            // non-looping, has a duration of about zero or runs under Quick autoplay. A pending
            // cancellation also snaps non-looping actions, even progress-driven ones. E.g.
            // Duration 0, Mode Once and no progress: End(true) applies the target and destroys the
            // component.
            if (!useProgress &&
                ((Mathf.Approximately(_duration, 0) || procedurePlayer.IsAutoPlaying == ProcedurePlayer.AutoPlayMode.Quick) &&
                 !_loop) || (_finishQuickly.IsCancellationRequested && !_loop))
            {
                End(true);
                return;
            }

            // A progress-driven action waits here: the handler either calls StartLerp at the fire
            // value or feeds progress in directly.
            if (!useProgress)
            {
                StartLerp();
            }
        }

        /// <summary>
        /// If the target's own active flag is off, the action jumps to its end instead of
        /// animating.
        /// </summary>
        public void StartLerp()
        {
            if (gameObject.activeSelf)
            {
                CoroutineRunner.StartCoroutine(Lerp(), this);
            }
            else
            {
                End(true);
            }
        }


        /// <summary>
        /// Also runs after End(true) destroys the component.
        /// </summary>
        void OnDestroy()
        {
            CoroutineRunner.StopAllCoroutines(this);
        }

        /// <summary>
        /// Applies the full target state at progress 1, forward even in PingPong, and drops
        /// TransformInfo so later progress is ignored. It then stops the coroutine and optionally
        /// destroys the component. The callback is cleared before it is invoked, so a second End
        /// call cannot resolve the task again.
        /// </summary>
        public void End(bool cleanUp)
        {
            if (_transformInfo != null)
            {
                _transformInfo.LerpTo(1, false);

                _transformInfo = null;
            }

            CoroutineRunner.StopAllCoroutines(this);

            // Unity defers Destroy to the end of the frame, so the callback below still runs on
            // this instance.
            if (cleanUp)
                Destroy(this);

            var callback = _onTransformCompleted;
            _onTransformCompleted = null;
            callback?.Invoke();
        }

        public void UpdateProgress(float progress)
        {
            if (_transformInfo != null)
            {
                _transformInfo.LerpTo(progress, _playBackwards);
            }
        }

        /// <summary>
        /// Each frame adds the frame delta and feeds eased or linear progress to UpdateProgress.
        /// E.g. with Duration 2 and Smooth, time 1 gives SmoothStep(0,1,0.5)=0.5, and time 0.5
        /// gives 0.15625.
        /// </summary>
        private System.Collections.IEnumerator Lerp()
        {
            float time = 0;

            // For a looping action time is wrapped below the duration, so only a Duration of 0
            // ends the loop; cancellation does not.
            while (time < _duration && (!_finishQuickly.IsCancellationRequested || _loop))
            {
                time += Time.deltaTime;

                // time/_duration can exceed 1 on the last frame; both SmoothStep and Lerp clamp,
                // so progress tops out at 1.
                var progress = _smooth
                    ? Mathf.SmoothStep(0, 1, time / _duration)
                    : Mathf.Lerp(0, 1, time / _duration);

                UpdateProgress(progress);

                // At a cycle end PingPong flips direction and Loop restarts; Mathf.Repeat keeps
                // the overshoot, e.g. duration 1 and time 1.03 become 0.03.
                if (time >= _duration && _loop)
                {
                    if (_mode == ConfigurationAction.WrapMode.PingPong)
                    {
                        _playBackwards = !_playBackwards;
                    }

                    time = Mathf.Repeat(time, _duration);
                }

                yield return null;
            }

            // Reached when a timed run finishes, when a non-looping run is cancelled, or at once
            // when Duration is 0.
            End(true);
        }

        /// <summary>
        /// Holds the start and target local values for one action; the constructor does any
        /// reparenting, which is why the start values are read after it.
        /// </summary>
        public class TransformInfo
        {
            private Transform _transform;
            private bool _lerpPosition;
            private bool _lerpRotation;
            private bool _lerpScale;
            private bool _isShortestDistanceRotation;

            private Vector3 _targetPosition;
            private Vector3 _targetRotation;
            private Vector3 _targetScale;

            private Vector3 _startPosition;
            private Vector3 _startRotation;
            private Vector3 _startScale;

            /// <summary>
            /// With a null transform it returns early and leaves every lerp flag false, so LerpTo
            /// changes nothing.
            /// </summary>
            public TransformInfo(ProcedurePlayer player, TransformConfigurationAction configuration, GameObject parent,
                Transform transform)
            {
                _transform = transform;
                if (_transform == null)
                {
                    return;
                }

                if (configuration.ToOriginalPosition == true)
                {
                    // Restores the cached parent and start pose, with Position and Rotation as
                    // offsets; e.g. a cached position of (0,1,0) and a Position of (1,0,0) give a
                    // target of (1,1,0).
                    var cachedPosition = player.ReferenceManager.GetStartPosition(configuration.Target);

                    // worldPositionStays true keeps the world pose, so the local values change to
                    // be relative to the new parent.
                    _transform.SetParent(cachedPosition.Parent, true);
                    _targetPosition = cachedPosition.Position + (configuration.Position ?? Vector3.zero);
                    _targetRotation = cachedPosition.Rotation.eulerAngles + (configuration.Rotation ?? Vector3.zero);
                    _lerpPosition = _lerpRotation = true;
                }
                else
                {
                    if (parent != null)
                    {
                        _transform.SetParent(parent.transform, true);
                    }

                    _lerpPosition = configuration.Position != null;
                    if (_lerpPosition)
                    {
                        var p = (Vector3) configuration.Position;
                        // Relative mode adds to the current local position; e.g. local (2,0,0)
                        // plus (0,1,0) gives a target of (2,1,0).
                        _targetPosition = configuration.IsRelativePosition == true
                            ? _transform.localPosition + p
                            : p;
                    }

                    _lerpRotation = configuration.Rotation != null;
                    if (_lerpRotation)
                    {
                        var desired = (Vector3) configuration.Rotation;
                        // Current angles come from eulerAngles in the 0 to 360 range; e.g. 350
                        // plus a relative 20 gives a target of 370.
                        _targetRotation = configuration.IsRelativeRotation == true
                            ? _transform.localRotation.eulerAngles + desired
                            : desired;
                    }

                    _lerpScale = configuration.Scale != null;
                    if (_lerpScale)
                    {
                        var desired = (Vector3) configuration.Scale;
                        // Relative scale adds rather than multiplies: (1,1,1) plus (1,1,1) gives
                        // (2,2,2).
                        _targetScale = configuration.IsRelativeScale == true
                            ? _transform.localScale + desired
                            : desired;
                    }
                }

                _isShortestDistanceRotation = configuration.IsShortestDistanceRotation == true;
                // Read after any SetParent above, so these values are in the new parent's space.
                _startPosition = _transform.localPosition;
                _startRotation = _transform.localRotation.eulerAngles;
                _startScale = _transform.localScale;
            }

            /// <summary>
            /// Progress 0 gives the start and 1 the target; playBackwards mirrors the value, e.g.
            /// 0.25 becomes 0.75. Only the channels flagged in the constructor are written.
            /// </summary>
            public void LerpTo(float progress, bool playBackwards)
            {
                if (playBackwards)
                    progress = 1 - progress;

                if (_lerpPosition)
                {
                    _transform.localPosition = Vector3.Lerp(_startPosition, _targetPosition, progress);
                }

                if (_lerpRotation)
                {
                    // Slerp takes the shorter arc between the two orientations; the Euler path
                    // below lerps each angle, so going from 350 to 10 turns 340 degrees backwards
                    // instead of 20 forwards.
                    if (_isShortestDistanceRotation)
                    {
                        _transform.localRotation = Quaternion.Slerp(Quaternion.Euler(_startRotation), Quaternion.Euler(_targetRotation), progress);
                    }
                    else
                    {
                        // Do not switch to the rotations (quaternions) to interpolate! Angles might be wired!
                        _transform.localRotation = Quaternion.Euler(Vector3.Lerp(_startRotation, _targetRotation, progress));
                    }
                }

                if (_lerpScale)
                {
                    _transform.localScale = Vector3.Lerp(_startScale, _targetScale, progress);
                }
            }
        }
    }
}
