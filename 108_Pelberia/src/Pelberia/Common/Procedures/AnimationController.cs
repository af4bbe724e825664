/*
 * Drives an Animation clip by hand: the clip is started at zero speed, and its normalized time is
 * set from a progress value mapped onto a frame range. Setup obtains the controller on the target
 * and calls Begin, which ends any earlier run, prepares the clip, clamps the frames and works out
 * a duration. The run then ends at once, waits for outside progress updates, or starts the Lerp
 * coroutine. Lerp, UpdateProgress and the ending action share the frame range, direction and
 * duration set in Begin. End detaches and invokes the ending action and the completion callback,
 * then may remove the component at end of frame.
 */
using System;
using System.Collections;
using System.Text;
using System.Threading;
using UnityEngine;
using BelvoTo.Utilities;
using Animation = UnityEngine.Animation;

namespace Pelberia.Common.Procedures
{
    public class AnimationController : MonoBehaviour
    {
        private Action _complete;
        private Action _endingAction;
        /// <summary>
        /// Set in Begin, so that End can tell whether a run has ever begun on this component.
        /// </summary>
        private AnimationController _animationController;
        private bool _loop;
        private float _duration;
        private Animation _animation;
        private AnimationState _animationState;
        private CancellationToken _finishQuickly;

        private ConfigurationAction.WrapMode _mode;
        private bool _playBackwards;
        private int _lastFrame;
        private int _startFrame;
        private int _endFrame;
        
        /// <summary>
        /// Elapsed seconds of the current loop pass, kept so OnEnable can resume from the same
        /// point.
        /// </summary>
        private float _time;
        private bool _lerping;
        private bool _wasLerping;

        /// <summary>
        /// The returned instance is the one the handler later scrubs, starts or ends.
        /// </summary>
        public static AnimationController Setup(GameObject target, AnimationConfigurationAction configuration, ProcedurePlayer procedurePlayer,CancellationToken finishQuickly, Animation animation, bool useProgress, Action complete)
        {
            var animationController = target.EnsureNonDisabledComponent<AnimationController>();
            animationController.Begin(configuration, procedurePlayer, finishQuickly, animation, useProgress, complete);
            return animationController;
        }
        
        private void Begin(AnimationConfigurationAction configuration, ProcedurePlayer procedurePlayer, CancellationToken finishQuickly, Animation animation, bool useProgress, Action complete)
        {
            // Marking the run as begun before End(false) lets End finish any earlier run on this
            // component, firing its ending action and completion callback without scheduling
            // destruction.
            _animationController = this;
            End(false);

            CoroutineRunner.StopAllCoroutines(this);

            _finishQuickly = finishQuickly;
            _complete = complete;
            _mode = configuration.Mode.GetValueOrDefault();
            _playBackwards = configuration.PlayBackwards ?? false;
            
            // Stop only waits until end of frame, then removes the controller and signals
            // completion, and it never touches the clip here.
            if (configuration.Action == AnimationConfigurationAction.ActionType.Stop)
            {
                CoroutineRunner.StartCoroutine(WaitFrame(() =>
                {
                    Destroy(this);
                    _complete?.Invoke();
                }), this);
                return;
            }
            
            _animation = animation;
            var errorMessage = PrepareAnimationAndClip(_animation, configuration, out _animationState);
            if (errorMessage == null) errorMessage = GetValidStartAndEndFrame(_animationState, configuration, out _lastFrame, out _startFrame, out _endFrame);

            // Frame errors are logged but playback continues with the clamped frames; a missing
            // clip ends the run.
            if (errorMessage != null)
            {
                Debug.LogError(errorMessage);
            }
            if (_animationState == null)
            {
                End(true);
                return;
            }

            // Runs when the run ends: progress 1 passes through the backwards flip, so a reversed
            // clip finishes on its start frame, and the pose is then sampled and the clip stopped.
            _endingAction = () =>
            {
                UpdateProgress(1f);
                _animation.Sample();
                _animation.Stop();
            };

            _loop = configuration.HasLoop();

            if (configuration.Duration != null)
            {
                _duration = configuration.Duration.Value;
            }
            else
            {
                // Plays only the chosen share of the clip, so with last frame 48, frames 0 to 23
                // give 24 / 49 of the state's length.
                var durationPercentage = (float) (_endFrame - _startFrame + 1) / (_lastFrame + 1);
                _duration = _animationState.length * durationPercentage;
                if (configuration.Speed != null) _duration /= Mathf.Max(configuration.Speed.Value, 0.00001f);
            }
            
            // Quick auto-play cuts non-looping steps to zero length, while looping steps keep
            // their timer.
            if (procedurePlayer.IsAutoPlaying == ProcedurePlayer.AutoPlayMode.Quick && !_loop) _duration = 0f;

            // Progress-driven runs stop here and move only through UpdateProgress, or through a
            // later StartLerp from the handler.
            if (useProgress)
            {
                return;
            }

            // By operator precedence this ends at once for a non-looping run with zero duration or
            // Quick auto-play, and whenever finishQuickly is already cancelled, looping or not.
            if ((Mathf.Approximately(_duration, 0f) || procedurePlayer.IsAutoPlaying == ProcedurePlayer.AutoPlayMode.Quick) && !_loop || finishQuickly.IsCancellationRequested)
            {
                End(true);
            }
            else
            {
                StartLerp();
            }
        }

        /// <summary>
        /// Shared by every call and cleared at its start, so the returned string holds only that
        /// call's messages.
        /// </summary>
        private static StringBuilder _errorMessageBuilder = new StringBuilder();

        public static string GetValidStartAndEndFrame(AnimationState animationState, AnimationConfigurationAction configuration, out int lastFrame, out int startFrame, out int endFrame)
        {
            // The product is truncated to an int, so a 2.5 s clip at 24 fps gives last frame 60.
            lastFrame = (int) ((configuration.FrameRate ?? 24f) * animationState.clip.length);
            startFrame = configuration.StartFrame ?? 0;
            endFrame = configuration.EndFrame ?? lastFrame;
            if (startFrame < 0) startFrame = 0;
            _errorMessageBuilder.Clear();
            if (endFrame > lastFrame)
            {
                endFrame = lastFrame;
                _errorMessageBuilder.Append($"End frame should not be higher than the last frame ({lastFrame}) in the animation");
            }
            if (startFrame > lastFrame)
            {
                startFrame = lastFrame;
                if(_errorMessageBuilder.Length > 0) _errorMessageBuilder.AppendLine();
                _errorMessageBuilder.Append($"Start frame should not be higher than the last frame ({lastFrame}) in the animation ");
            }
            // This runs after the two upper clamps, so a StartFrame that is too high first drops
            // to the last frame and then, if needed, to EndFrame.
            if (startFrame > endFrame)
            {
                startFrame = endFrame;
                if(_errorMessageBuilder.Length > 0) _errorMessageBuilder.AppendLine();
                _errorMessageBuilder.Append("Start frame should not be higher than end frame. If you want to play backwards, enable the Play backwards option instead");
            }
            // The out values always hold the clamped frames, even when messages are returned.
            if (_errorMessageBuilder.Length > 0) return _errorMessageBuilder.ToString();
            return null;
        }
        
        public void StartLerp()
        {
            // Checks only the object's own active flag, and when it is inactive the run ends at
            // once instead of starting a timer.
            if (gameObject.activeSelf)
            {
                CoroutineRunner.StartCoroutine(Lerp(_duration), this);
            }
            else
            {
                End(true);
            }
        }
        
        public void End(bool cleanup)
        {
            if (_animationController == null) return;
            CoroutineRunner.StopAllCoroutines(this);

            // Both callbacks are detached before being invoked, so a nested End or a Begin started
            // from a callback cannot run them twice.
            var endingAction = _endingAction;
            var callback = _complete;
            _endingAction = null;
            _complete = null;
            _wasLerping = false;
            _lerping = false;

            endingAction?.Invoke();
            callback?.Invoke();
            
            
            // With cleanup the component removes itself at end of frame, while End(false) keeps it
            // for reuse.
            if (cleanup) CoroutineRunner.StartCoroutine(WaitFrame(() =>
            {
                Destroy(this);
            }), this);
        }

        /// <summary>
        /// Maps elapsed / duration to progress each frame, and stops at the duration or, for
        /// non-looping runs only, once finishQuickly is cancelled.
        /// </summary>
        IEnumerator Lerp(float duration, float time = 0f)
        {
            _lerping = true;
            _time = time;
            while (_time < duration && (!_finishQuickly.IsCancellationRequested || _loop))
            {
                _time += Time.deltaTime;
                float time01 = _time / duration;
                if (duration == 0f) time01 = 1;
                UpdateProgress(time01);
                // At each wrap PingPong snaps to the end just reached and reverses direction,
                // while other modes jump back to the start; Repeat keeps the overshoot, so 2.03 s
                // of a 2 s run continues at 0.03 s.
                if (_time >= duration && _loop)
                {
                    if (_mode == ConfigurationAction.WrapMode.PingPong)
                    {
                        UpdateProgress(_playBackwards ? 0f : 1f, false);
                        _playBackwards = !_playBackwards;
                    }
                    else UpdateProgress(_playBackwards ? 1f : 0f, false);
                    _time = Mathf.Repeat(_time, duration);
                }
                yield return null;
            }
            
            End(true);
        }

        private void OnDestroy()
        {
            CoroutineRunner.StopAllCoroutines(this);
        }
        

        private void OnDisable()
        {
            _wasLerping = _lerping;
            _lerping = false;
        }

        private void OnEnable()
        {
            // Restarts the clip and resumes the timer from the saved _time rather than from zero.
            if (_wasLerping)
            {
                _animation.Play(_animationState.name);
                CoroutineRunner.StartCoroutine(Lerp(_duration, _time), this);
                _wasLerping = false;
            }
        }

        public void UpdateProgress(float progress, bool checkBackwards = true)
        {
            // There is nothing to pose before a clip has been prepared, or during a Stop run.
            if (_animationState == null) return;
            // checkBackwards false lets Lerp pass raw positions at loop wraps.
            if (_playBackwards & checkBackwards)
            {
                progress = 1f - progress;
            }
            
            // With start 12, end 36, last frame 48 and progress 0.25 this gives 18 / 48 = 0.375,
            // and a zero last frame selects the clip end instead of dividing by zero.
            float normalized = _lastFrame == 0 
                ? 1 
                : Mathf.Clamp01(Mathf.Lerp(_startFrame, _endFrame, progress) / _lastFrame);
            _animationState.normalizedTime = normalized;
        }

        private IEnumerator WaitFrame(Action callback)
        {
            yield return new WaitForEndOfFrame();
            callback();
        }

        public static string PrepareAnimationAndClip(Animation animation, AnimationConfigurationAction configuration,
            out AnimationState animationState)
        {
            // The named clip is used when a name is given, and the Animation's default clip
            // otherwise.
            var animationClip = !string.IsNullOrEmpty(configuration.AnimationName)
                ? animation.GetClip(configuration.AnimationName)
                : animation.clip;
            if (animationClip == null)
            {
                animationState = null;
                return "Could not find clip named \"" + (configuration.AnimationName ?? "\"\"");
            }

            animationState = animation[animationClip.name];
            // Speed 0 freezes the clip so only the normalizedTime set by the controller moves it,
            // and ClampForever holds the pose at the ends.
            animationState.speed = 0f;
            animation.wrapMode = WrapMode.ClampForever;
            animation.Play(animationState.name);
            return null;
        }
    }
}
