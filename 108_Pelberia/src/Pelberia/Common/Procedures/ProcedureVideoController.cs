/*
 * Drives playback of one video action on a target object. Setup reuses or adds the component, and
 * Begin wires seek and prepare callbacks on the AbstractVideoController, then calls Prepare. Once
 * prepared, the controller sets volume and clamped start and end times, and plays either at once
 * or when StartVideo is called from progress. A per-frame coroutine watches the playhead until the
 * end time, looping back to the start if configured. Every exit path runs through End, which fires
 * the completion callback at most once per Begin.
 */
using System;
using System.Collections;
using System.Threading;
using Synergy.StateManager;
using UnityEngine;
using UnityEngine.UI;
using BelvoTo.ContentSystem.Viewers;
using BelvoTo.Utilities;

namespace Pelberia.Common.Procedures
{
    /// <summary>
    /// One instance per target is reused across actions. A new Begin ends the previous run first,
    /// which fires that run's pending completion.
    /// </summary>
    public class ProcedureVideoController : ReuseableController
    {

        private Action _complete;
        /// <summary>
        /// Set once preparation finishes. It seeks the video to the end time when End runs.
        /// </summary>
        private Action _endingAction;
        /// <summary>
        /// Non-null only after Begin. End uses it to tell whether a run was ever set up.
        /// </summary>
        private ProcedureVideoController _videoController;
        private AbstractVideoController _abstractVideoController;
        private bool _loop;
        private CancellationToken _finishQuickly;
        /// <summary>
        /// Set by StartVideo when a seek is needed. The seek-completed callback then plays and
        /// clears the flag.
        /// </summary>
        private bool _playAfterSeek;
       
        private RawImage _thumbnail;
        private bool _hasPrepared;
        private double _startTime;
        private double _endTime;
        private PlayVideoConfigurationAction _configuration;
        /// <summary>
        /// Records the cleanup argument of the last End call. It is only used in the disable and
        /// destroy logs.
        /// </summary>
        private bool _ended;

        public static ProcedureVideoController Setup(GameObject target, AbstractVideoController abstractVideoController, PlayVideoConfigurationAction configuration,
            ProcedurePlayer procedurePlayer, CancellationToken finishQuickly, bool useProgress, Action complete)
        {
            // EnsureNonDisabledComponent returns an existing live instance, so an action on a
            // target that is still playing reuses it.
            var videoController = EnsureNonDisabledComponent<ProcedureVideoController>(target);

            Debug.Log("Setting up new ProcedureVideoController " + videoController.GetInstanceID() + " abstract " + abstractVideoController.GetInstanceID() + " " + configuration?.ToString()); 

            videoController.Begin(configuration, abstractVideoController, 
                procedurePlayer, finishQuickly, useProgress, complete);
            return videoController;
        }

        private void Begin(PlayVideoConfigurationAction configuration, AbstractVideoController abstractVideoController, ProcedurePlayer procedurePlayer, CancellationToken finishQuickly, bool useProgress, Action complete)
        {
            Debug.Log("Begin Video on " + configuration?.ToString() + " ID " + GetInstanceID());
            _videoController = this;
            // The ??= assignment keeps the previous video controller if there is one, so
            // End(false) unhooks callbacks on the video the earlier run used.
            _abstractVideoController ??= abstractVideoController;
            // Clears callbacks and fires any pending completion from an earlier run, on that run's
            // video controller, before the new configuration is stored.
            End(false);
            _abstractVideoController = abstractVideoController;

            _configuration = configuration;
            _finishQuickly = finishQuickly;
            _complete = complete;
            // Looping changes the quick-mode rules. A looping video is not skipped by quick mode
            // or cancellation.
            _loop = configuration.HasLoop();

            _thumbnail = abstractVideoController.ThumbnailImage;
            _hasPrepared = false;
            _playAfterSeek = false;

            // A missing volume defaults to full (1). It is later multiplied by platform and player
            // volume.
            float volume = configuration.Volume ?? 1f;

           
            
            // Stop pauses the video and completes at once. End(true) also destroys this component.
            if (configuration.Action == PlayVideoConfigurationAction.ActionType.Stop)
            {
                _abstractVideoController.Pause();
                End(true);
                return;
            }

            // Non-looping videos are skipped entirely in quick auto-play or after cancellation,
            // completing without preparing.
            if (((procedurePlayer.IsAutoPlaying == ProcedurePlayer.AutoPlayMode.Quick || finishQuickly.IsCancellationRequested) && !_loop))
            {
                _abstractVideoController.Pause();
                End(true);
                return;
            }

            Debug.Log("Set Seek on " + _configuration?.ToString() + " ID " + GetInstanceID());
            // The captured configuration is used only in the log below.
            var seekSetter = _configuration; // get reference to the configuration object to not use changed copy in seek completed
            _abstractVideoController.SetSeekCompleted(()=>
                {
                    Debug.Log("SeekCompleted on " + _configuration?.ToString() + " seeking " + _playAfterSeek
                                  + " setter " + seekSetter?.ToString());

                    // Only seeks started by StartVideo lead to playback. Other seeks, such as the
                    // end-time seek in _endingAction, do nothing here.
                    if (_playAfterSeek)
                    {
                        PlayVideo();
                        _playAfterSeek = false;
                    }
                }
                , () =>
                {
                    // The second callback ends a non-looping run if cancellation has been
                    // requested.
                    if (_finishQuickly.IsCancellationRequested && ! _loop)
                    {
                        End(true);
                    }
                }
                );

            _abstractVideoController.SetPrepareCompleted(() =>
            {
                Debug.Log("Prepare Completed hasPrepared " + _hasPrepared + " IsPrepared " + abstractVideoController.IsPrepared);

                // The one-time setup is guarded, so a repeated prepare callback does not reapply
                // volume, mute or times.
                if (!_hasPrepared)
                {
                    _hasPrepared = true;

                    _abstractVideoController.Volume = GetPlatformVolume(procedurePlayer, volume);
                    _abstractVideoController.Mute(configuration.Mute ?? false);

                    // An invalid range is only logged. Playback continues with the clamped start
                    // and end values.
                    var error = GetValidStartAndEndTime(abstractVideoController, configuration, out _startTime, out _endTime);
                    if (error != null)
                    {
                        Debug.LogError(error);
                    }

                    _endingAction = () =>
                    { 
                        _abstractVideoController.SetTime(_endTime);
                    };
                }

                // Quick mode is checked again here because cancellation may have been requested
                // while the video was preparing.
                if ((procedurePlayer.IsAutoPlaying == ProcedurePlayer.AutoPlayMode.Quick || finishQuickly.IsCancellationRequested) && !_loop)
                {
                    End(true);
                    return;
                }
                
                // In progress mode, playback waits for StartVideo from the handler's
                // UpdateProgress.
                if (useProgress)
                {
                    return;
                }
                
                StartVideo();

                // Reapplies volume whenever the player's volume state changes. End and OnDestroy
                // clear this subscription.
                SynergyStateManager.Subscribe<ProcedureVideoController>(this, () =>
                    {
                        _abstractVideoController.Volume = GetPlatformVolume(procedurePlayer, volume);
                    },
                    procedurePlayer.State.Volume);

            });
            
            _abstractVideoController.Prepare();
        }

        /// <summary>
        /// Fills both out values from the configuration, clamped to the video, and returns an error
        /// string or null. For example, with a length of 30 s and EndTime 45, the result is 0..30.
        /// StartTime 40 with no EndTime gives 40..30, which returns the error but still sets both
        /// values.
        /// </summary>
        public static string GetValidStartAndEndTime(AbstractVideoController abstractVideoController, PlayVideoConfigurationAction configuration, out double startTime, out double endTime)
        {
            double totalLength = abstractVideoController.LengthInSeconds;
            startTime = configuration.StartTime ?? 0;
            endTime = configuration.EndTime ?? totalLength;
            if (startTime < 0)
            {
                startTime = 0;
            }

            if (endTime > totalLength)
            {
                endTime = totalLength;
            }

            if (startTime > endTime)
            {
                return "PlayVideoConfigurationAction] Video system expects start time to be lower than end time.";
            }

            return null;
        }

        private void PlayVideo()
        {
            Debug.Log(_configuration.Target + " PlayVideo " + GetInstanceID() + " " + _abstractVideoController.IsPlaying + " start " + _startTime + " end " + _endTime + " loop " + _loop);
            // The thumbnail is hidden so the playing video is visible.
            if (_thumbnail != null) _thumbnail.enabled = false;
            _abstractVideoController.Play();
           
            // The coroutine is tied to this component, so StopAllCoroutines(this) in End or
            // OnDestroy stops it.
            CoroutineRunner.StartCoroutine(CheckProgress(_configuration), this);
        }

        // on progress fire value reached
        public void StartVideo()
        {
            Debug.Log(_configuration?.ToString() + " StartVideo play " + GetInstanceID() + " " + _abstractVideoController.IsPlaying + " start " + _startTime + " end " + _endTime + " loop " + _loop);
            // An inactive object ends the run at once, which fires completion and destroys the
            // component.
            if (gameObject.activeSelf == false)
            {
                End(true);
                return;
            }
            
            var current = _abstractVideoController.CurrentTimeInSeconds;
            // Playback starts only if the playhead is within 5 ms of the start time. Otherwise the
            // video seeks first, and the seek-completed callback calls PlayVideo.
            if (Math.Abs(current - _startTime) > 0.005)
            {
                Debug.Log(_configuration.Target + " StartVideo triggerseek play " + _abstractVideoController.IsPlaying  + " start " + _startTime + " end " + _endTime + " loop " + _loop + " current " + current);
                _playAfterSeek = true;
                _abstractVideoController.SetTime(_startTime);
                return;
            }

            PlayVideo();
        }

        IEnumerator CheckProgress(PlayVideoConfigurationAction configuration)
        {
            // The value -1 makes the loop condition true on entry, whatever the end time.
            double progress = -1;
            // Runs until the playhead reaches the end time. Cancellation stops the loop only when
            // the video is not looping.
            while (progress < _endTime && (!_finishQuickly.IsCancellationRequested || _loop))
            {
                if (Time.frameCount % 100 == 0)
                {
                    Debug.Log(_configuration?.ToString() + " progress " + progress + " play " + _abstractVideoController.IsPlaying + " start " + _startTime + " end " + _endTime + " loop " + _loop);
                }

                progress = _abstractVideoController.CurrentTimeInSeconds;
                // When looping, the video seeks back to the start, and progress resets to -1 so
                // the while condition holds on the next pass.
                if (progress >= _endTime && _loop)
                {
                   Debug.Log("Resetting progress to start " + _configuration?.ToString() + " progress " + progress + " play " + _abstractVideoController.IsPlaying + " start " + _startTime + " end " + _endTime + " loop " + _loop);
                    _abstractVideoController.SetTime(_startTime);
                    progress = -1;
                }

                yield return null;

                _abstractVideoController.LoopState = _loop;

                // A stopped video gets up to 10 more frames to start playing. If it is still
                // stopped, the loop exits and the run ends.
                if (_abstractVideoController.IsPlaying == false)
                {
                    var playing = false;
                    for (int i = 0; i < 10; i++)
                    {
                        yield return null;
                        if (_abstractVideoController.IsPlaying)
                        {
                            playing = true;
                            Debug.Log("Started playing after " + i + " frames " + configuration?.ToString());
                            break;
                        }
                    }

                    if (!playing)
                    {
                        Debug.Log("Stayed stopped " + configuration?.ToString());
                        break;
                    }
                }

                
            }
            
            Debug.Log("original conf " + configuration?.ToString());
            Debug.Log(" Loop exited" + _configuration?.ToString()
                                     + " progress " + progress + " play " + _abstractVideoController.IsPlaying +
                                     " start " + _startTime + " end " + _endTime + " loop " + _loop + " cancel " + _finishQuickly.IsCancellationRequested);
            
            // Every way out of the loop pauses the video and ends the run with cleanup.
            _abstractVideoController.Pause();
           
            End(true);
        }

        /// <summary>
        /// Ends the current run. It stops the coroutine and detaches prepare and seek callbacks so
        /// they cannot fire for the old run. It then seeks to the end time, invokes completion, and
        /// drops the volume subscription. With cleanup true, it also destroys the component.
        /// </summary>
        public void End(bool cleanup)
        {
            _ended = cleanup;
            // Before any Begin there is nothing to unhook or complete.
            if (_videoController == null)
            {
                return;
            }

            Debug.Log("End Video on " + _configuration?.ToString() + " destroy " + cleanup + " id " + GetInstanceID());
            CoroutineRunner.StopAllCoroutines(this); 
            _abstractVideoController.SetPrepareCompleted(null);
            Debug.Log("Clearing Seek ID " + GetInstanceID());
            _abstractVideoController.SetSeekCompleted(null, null);

            // The callbacks are copied and the fields cleared before invoking. A nested or later
            // End therefore cannot fire the same completion twice.
            var endingAction = _endingAction;
            var complete = _complete;

            _endingAction = null;
            _complete = null;
            
            _abstractVideoController.Pause();
            if (endingAction != null)
            {
                Debug.Log("Endingaction executed on " + _configuration.Target);
            }

            // Seeks the video to the end time computed at preparation. This only happens if
            // preparation has completed.
            endingAction?.Invoke();

            if (complete != null)
            {
                Debug.Log("complete executed on " + _configuration.Target);
            }
            complete?.Invoke();
            
            SynergyStateManager.ClearAllSubscriptions(this);

            if (cleanup)
            {
                MarkAndDestroy();
            }
        }

        private void OnDisable()
        {
            Debug.Log("Disable of " + GetInstanceID() + " ended " + _ended);
        }

        /// <summary>
        /// Stops coroutines and subscriptions even when the component is destroyed without End
        /// having run.
        /// </summary>
        private void OnDestroy()
        {
            Debug.Log("Destroy ID " + GetInstanceID() + " ended " + _ended);
            CoroutineRunner.StopAllCoroutines(this);
            SynergyStateManager.ClearAllSubscriptions(this);
        }
        
        /// <summary>
        /// The result is the product of the platform volume, the player's volume state and the
        /// action volume. For example, 0.8 × 0.5 × 1 gives 0.4. It expects a
        /// PlatformVideoVolumeChanger on the same GameObject as the video controller.
        /// </summary>
        private float GetPlatformVolume(ProcedurePlayer procedurePlayer, float volume)
        {
            return _abstractVideoController.GetComponent<PlatformVideoVolumeChanger>().GetPlatformVolume() 
                   * procedurePlayer.State.Volume.Value * volume;
        }
    }
}
