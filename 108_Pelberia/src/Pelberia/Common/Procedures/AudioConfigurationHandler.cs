/*
 * Plays, pauses, resumes or stops a clip as one step of a procedure driven by a ProcedurePlayer.
 * InvokeAction first resolves the clip configuration. If a handler is already registered in the
 * player's AudioHandlers under "Target/ClipName", Pause, Resume and Stop act on it, and Play stops
 * it before starting fresh. A new Play loads the clip asynchronously, builds a GameObject with an
 * AudioSource, registers itself under that key and runs an Update coroutine that counts repeats.
 * Volume tracks the player's shared Volume state through a subscription. Stop either fades out and
 * then calls Cleanup, or calls Cleanup at once; Cleanup releases everything and completes the
 * task.
 */
using System;
using System.Collections;
using System.Threading;
using System.Threading.Tasks;
using Synergy.StateManager;
using UnityEngine;
using BelvoTo.Utilities;

namespace Pelberia.Common.Procedures
{
    /// <summary>
    /// Because Play stops any handler already registered under the same id before registering
    /// itself, the player holds at most one live handler per Target and ClipName pair.
    /// </summary>
    public class AudioConfigurationHandler : BaseConfigurationActionHandler
    {
        /// <summary>
        /// Typed view of the action, set in the constructor alongside the base class's untyped
        /// Configuration.
        /// </summary>
        public AudioConfigurationAction Configuration;

        private AudioSource _audioSource;
        /// <summary>
        /// Plays still to go; Update decrements it each time playback ends and replays until it
        /// reaches zero.
        /// </summary>
        private int _playCount;
        /// <summary>
        /// Whichever fade coroutine is running; Stop and Cleanup stop it before anything else
        /// touches the volume.
        /// </summary>
        private Coroutine _fadeCoroutine;
        /// <summary>
        /// Carries Stop's duration into FadeOut, since the coroutine takes no arguments.
        /// </summary>
        private float _fadeOutDuration;
        /// <summary>
        /// Null while paused, so that a paused source is not treated as finished.
        /// </summary>
        private Coroutine _handleBackgroundMusicCoroutine;
        /// <summary>
        /// Non-null only while the clip is loading, so Stop can cancel a load in progress.
        /// </summary>
        private CancellationTokenSource _loadingCancellationTokenSource;

        private string _id;
        private ProcedurePlayer _procedurePlayer;
        /// <summary>
        /// Makes progress-triggered playback happen only once.
        /// </summary>
        private bool _progressActionFired;
        /// <summary>
        /// Per-action base volume; GetVolume scales it by the shared player volume.
        /// </summary>
        private float _volume;
        /// <summary>
        /// Records that the progress threshold was crossed with completeInstantly before the
        /// AudioSource existed, so InvokeAction plays at once instead of waiting for progress.
        /// </summary>
        private bool _progressActionFiredInstantly;
        /// <summary>
        /// Key for the GuidanceInterrupted lock; PlayAudioSource locks it and Cleanup unlocks it.
        /// </summary>
        private string _interruptLockKey;
        protected override async Task InvokeAction(ProcedurePlayer procedurePlayer)
        {
            _procedurePlayer = procedurePlayer;
            _id = Configuration.Target + "/" + Configuration.ClipName;

            // The key is created on every invocation, because Cleanup unlocks with it whatever the
            // action type.
            _interruptLockKey = _procedurePlayer.State.GuidanceInterrupted.CreateKey();

            string path;
            var clipData = _procedurePlayer.GetObjectByUID<AudioContentConfiguration>(Configuration.ClipName,
                IDClass.F_File,
                out path);

            if (clipData == null)
            {
                Debug.LogError($"[AudioConfigurationHandler] Could not find audio clip with name: {Configuration.ClipName}");
                TaskCompletionSource.SetResult(false);
                return;
            }

            if (_procedurePlayer.AudioHandlers.TryGetValue(_id, out var audioHandler))
            {
                switch (Configuration.Action)
                {
                    case AudioConfigurationAction.ActionType.Play:
                        {
                            // The old playback stops without a fade. Its Cleanup removes its
                            // registry entry, and execution falls through to create new playback
                            // that re-registers under the same id.
                            audioHandler.Stop();
                            break;
                        }
                    case AudioConfigurationAction.ActionType.Pause:
                        audioHandler.Pause();
                        TaskCompletionSource.SetResult(true);
                        return;
                    case AudioConfigurationAction.ActionType.Resume:
                        audioHandler.Resume();
                        TaskCompletionSource.SetResult(true);
                        return;

                    case AudioConfigurationAction.ActionType.Stop:
                        // In quick or simulate mode the stop is instant; otherwise FadeDuration,
                        // for example 2, gives a two-second fade-out.
                        if (Quick())
                            audioHandler.Stop();
                        else
                            audioHandler.Stop(Configuration.FadeDuration);

                        TaskCompletionSource.SetResult(true);
                        return;

                    default:
                        TaskCompletionSource.SetResult(true);
                        throw new ArgumentOutOfRangeException();
                }
            }

            // Can't stop an audio clip that hasn't been played
            if (Configuration.Action != AudioConfigurationAction.ActionType.Play)
            {
                Debug.LogWarning("No audio " + _id + " found to execute " + Configuration.Action + " on ");
                TaskCompletionSource.SetResult(false);
                return;
            }

            // If we're in quick mode, and the clip doesn't loop, don't play it again
            if (Quick() && Configuration.Loop != true)
            {
                TaskCompletionSource.SetResult(true);
                return;
            }

            // Text-generated clips resolve a voice path from the UID with its prefix removed;
            // others resolve an audio path from the file name.
            var (success, resultPath) = clipData.GenerateFromText
                ? procedurePlayer.LocalizedLoader.GetVoicePath(ProcedureIDSet.RemovePrefix(clipData.UID))
                : procedurePlayer.LocalizedLoader.GetAudioPath(clipData.FileName);

            if (!success)
            {
                Debug.LogError($"[AudioConfigurationHandler] Could not find audio clip with name: {Configuration.ClipName}");
                TaskCompletionSource.SetResult(false);
                return;
            }

            // Registered before loading starts, so a Stop that arrives mid-load finds this handler
            // and can cancel the load.
            _procedurePlayer.AudioHandlers[_id] = this;

            // Prepare for async loading with cancellation
            _loadingCancellationTokenSource = new CancellationTokenSource();

            // Run loading of Audio Clip asynchronously
            var (loadSuccess, clip) = await LocalizedLoader.LoadAudioClipAsync(resultPath, _loadingCancellationTokenSource.Token);

            if (!loadSuccess)
            {
                // On cancellation the result is not set here and is left to the stopping path.
                if (_loadingCancellationTokenSource.IsCancellationRequested)
                {
                    Debug.Log($"Audio clip {Configuration.ClipName} cancelled");
                }
                else
                {
                    Debug.LogError($"[AudioConfigurationHandler] Could not load audio clip with name: {Configuration.ClipName}");
                    TaskCompletionSource.SetResult(false);
                }
                _loadingCancellationTokenSource = null;
                return;
            }

            _loadingCancellationTokenSource = null;

            // Quick-mode clips start muted; this handler unmutes them when quick playback ends.
            // Cleanup unsubscribes it.
            procedurePlayer.QuickPlayingCompleted += OnQuickPlayingCompleted;

            var audioObject = new GameObject($"AudioClip_{Configuration.ClipName}");

            // When the target exists, the source sits at the target's origin (worldPositionStays
            // is false) and spatialBlend 1 makes it fully 3D.
            if (!string.IsNullOrEmpty(Configuration.Target))
            {
                var parent = procedurePlayer.ReferenceManager.GetGameObject(Configuration.Target);

                if (parent != null)
                {
                    audioObject.transform.SetParent(parent.transform, false);
                    _audioSource = audioObject.AddComponent<AudioSource>();
                    _audioSource.spatialBlend = 1;
                }
            }

            // Fallback when no Target is given or it is not found: a plain 2D source under
            // ProcedureElementsParent.
            if (_audioSource == null)
            {
                audioObject.transform.SetParent(procedurePlayer.ProcedureElementsParent);
                _audioSource = audioObject.AddComponent<AudioSource>();
            }

            _volume = Configuration.Volume ?? 1f;
            _audioSource.clip = clip;
            _audioSource.loop = Configuration.Loop.GetValueOrDefault();
            // Quick mode may have started during the await, so non-looping clips are muted here
            // until OnQuickPlayingCompleted.
            _audioSource.mute = _procedurePlayer.IsAutoPlaying == ProcedurePlayer.AutoPlayMode.Quick && !_audioSource.loop;
            _audioSource.volume = GetVolume();
            _audioSource.pitch = Configuration.Pitch ?? 1f;
            _playCount = Configuration.PlayCount ?? 1;

            // Only non-looping clips with a positive FadeDuration fade in, from zero up to the
            // volume just set.
            if (!_audioSource.loop && (Configuration.FadeDuration != null && Configuration.FadeDuration > 0f))
            {
                _fadeCoroutine = CoroutineRunner.StartCoroutine(FadeIn());
            }

            // With UseProgress, UpdateProgress normally starts playback once the threshold is
            // reached. It plays here only if that threshold was already crossed instantly before
            // the source existed.
            if (!UseProgress || _progressActionFiredInstantly)
            {
                await PlayAudioSource();
            }

            _progressActionFiredInstantly = false;

            // Started in every case; Update waits until the source is actually playing.
            _handleBackgroundMusicCoroutine = CoroutineRunner.StartCoroutine(Update());

            // Looping clips complete at once so the procedure is not blocked; other clips complete
            // through Cleanup after their last play.
            if (_audioSource.loop)
            {
                TaskCompletionSource.SetResult(true);
            }

            // Re-applies the scaled volume whenever the shared Volume state changes; Cleanup
            // clears the subscription.
            SynergyStateManager.Subscribe(this, () =>
            {
                _audioSource.volume = GetVolume();
            }, _procedurePlayer.State.Volume);
        }

        /// <summary>
        /// Example: Volume 0.5 with shared volume 0.8 gives 0.4.
        /// </summary>
        private float GetVolume()
        {
            return _volume * _procedurePlayer.State.Volume.Value;
        }

        private void OnQuickPlayingCompleted()
        {
            if (_audioSource != null)
            {
                _audioSource.mute = false;
            }
        }

        /// <summary>
        /// Checks if <see cref="FinishQuickly"/> is called or the puppeteering
        /// is actively finishing hidden actions quickly to complete substeps.
        /// </summary>
        /// <returns></returns>
        private bool Quick() => FinishQuickly.IsCancellationRequested || _procedurePlayer.IsAutoPlaying == ProcedurePlayer.AutoPlayMode.Quick || _procedurePlayer.IsAutoPlaying == ProcedurePlayer.AutoPlayMode.Simulate;

        /// <summary>
        /// The Update coroutine is stopped first, so the paused, non-playing source is not counted
        /// as a finished play and cleaned up.
        /// </summary>
        private void Pause()
        {
            if (_audioSource == null) return;
            if (_handleBackgroundMusicCoroutine != null) CoroutineRunner.StopCoroutine(_handleBackgroundMusicCoroutine);
            _handleBackgroundMusicCoroutine = null;
            _audioSource.Pause();
        }

        /// <summary>
        /// Update is restarted before UnPause; its opening wait covers the moment before isPlaying
        /// turns true.
        /// </summary>
        private void Resume()
        {
            if (_audioSource == null) return;
            if (_handleBackgroundMusicCoroutine != null) CoroutineRunner.StopCoroutine(_handleBackgroundMusicCoroutine);
            _handleBackgroundMusicCoroutine = CoroutineRunner.StartCoroutine(Update());
            _audioSource.UnPause();
        }

        /// <summary>
        /// A null or zero duration fails the lifted comparison "duration &gt; 0", so the handler
        /// cleans up at once; a positive value fades out first.
        /// </summary>
        public void Stop(float? duration = null)
        {
            _loadingCancellationTokenSource?.Cancel();

            if (_fadeCoroutine != null) CoroutineRunner.StopCoroutine(_fadeCoroutine);

            if (duration > 0)
            {
                _fadeOutDuration = duration.Value;
                _fadeCoroutine = CoroutineRunner.StartCoroutine(FadeOut());
            }
            else
            {
                Cleanup();
            }
        }

        /// <summary>
        /// Releases the guidance lock, stops coroutines, destroys the loaded clip and its object,
        /// unsubscribes and unregisters. It then completes the task unless that already happened.
        /// </summary>
        public void Cleanup()
        {
            _procedurePlayer.State.GuidanceInterrupted.UnlockForKey(_interruptLockKey);

            if (_fadeCoroutine != null) CoroutineRunner.StopCoroutine(_fadeCoroutine);
            if (_handleBackgroundMusicCoroutine != null) CoroutineRunner.StopCoroutine(_handleBackgroundMusicCoroutine);

            if (_audioSource != null)
            {
                _audioSource.Stop();
                UnityEngine.Object.Destroy(_audioSource.clip);
                UnityEngine.Object.Destroy(_audioSource.gameObject);
            }

            _procedurePlayer.QuickPlayingCompleted -= OnQuickPlayingCompleted;

            _procedurePlayer.AudioHandlers.Remove(_id);

            SynergyStateManager.ClearAllSubscriptions(this);

            // Looping clips and the early exit paths have already set the result, and a second
            // SetResult would throw InvalidOperationException.
            if(!CompletedTask.IsCompleted)
                TaskCompletionSource.SetResult(true);
        }

        /// <summary>
        /// Linear ramp from 0 to the current volume. Example: a target of 0.4 and a duration of 2
        /// give 0.2 after one second. A FinishQuickly request jumps straight to the target.
        /// </summary>
        IEnumerator FadeIn()
        {
            float targetVolume = _audioSource.volume;
            var t = 0f;
            var fadeDuration = Configuration.FadeDuration ?? 0.25f;
            while (t < fadeDuration && !FinishQuickly.IsCancellationRequested)
            {
                t += Time.deltaTime;

                _audioSource.volume = Mathf.Lerp(0, targetVolume, Mathf.Clamp01(t / fadeDuration));

                yield return null;
            }
            _audioSource.volume = targetVolume;
            _fadeCoroutine = null;
        }

        /// <summary>
        /// Ramps linearly from the current volume to 0; Mathf.Lerp clamps t, so overshoot in the
        /// last frame yields 0. Cleanup always follows, even when a FinishQuickly request ends the
        /// fade early.
        /// </summary>
        IEnumerator FadeOut()
        {
            float startVolume = _audioSource.volume;

            var t = 0f;
            var fadeDuration = _fadeOutDuration;
            while (t < fadeDuration && !FinishQuickly.IsCancellationRequested)
            {
                t += Time.deltaTime;

                _audioSource.volume = Mathf.Lerp(startVolume, 0, t / fadeDuration);
                yield return null;
            }

            Cleanup();
        }

        /// <summary>
        /// Example with PlayCount 3: play and end gives 2, replay; end gives 1, replay; end gives
        /// 0, break, then Cleanup. When the configuration reports a loop, Cleanup is left to an
        /// explicit Stop.
        /// </summary>
        IEnumerator Update()
        {
            yield return new WaitUntil(() => _audioSource.isPlaying || FinishQuickly.IsCancellationRequested || IsGameObjectDisabledAndShouldStopAction());


            while (true)
            {
                if (IsGameObjectDisabledAndShouldStopAction())
                {
                    Cleanup();
                    yield break;
                }

                while (_audioSource != null && _audioSource.isPlaying)
                {
                    if (FinishQuickly.IsCancellationRequested || IsGameObjectDisabledAndShouldStopAction())
                    {
                        break;
                    }

                    yield return null;
                }

                _playCount--;

                if (_playCount <= 0 || FinishQuickly.IsCancellationRequested)
                    break;

                _audioSource.Play();
            }

            if (!Configuration.HasLoop())
                Cleanup();
        }

        /// <summary>
        /// True only when the source exists, its object is inactive in the hierarchy, for example
        /// because the target parent is disabled, and the action is not looping.
        /// </summary>
        private bool IsGameObjectDisabledAndShouldStopAction()
            => _audioSource != null && !_audioSource.gameObject.activeInHierarchy && !Configuration.HasLoop();

        public AudioConfigurationHandler(AudioConfigurationAction configurationAction) : base(configurationAction)
        {
            Configuration = configurationAction;
        }

        /// <summary>
        /// Example: with OnProgressFireValue 0.5, the first call with progress 0.6 plays the clip.
        /// This path calls Play directly, without PlayAudioSource's guidance lock and delay.
        /// </summary>
        public override void UpdateProgress(float progress, bool completeInstantly)
        {
            if (Configuration.OnProgressFireValue.HasValue && progress >= Configuration.OnProgressFireValue.Value && !_progressActionFired)
            {
                if (_audioSource != null)
                {
                    _audioSource.Play();
                    _progressActionFired = true;
                }
                else
                {
                    // it's possible that the UpdateProgress is called before the audio source was created, so
                    // we don't know whether the progress fired has been triggered yet.
                    if (completeInstantly)
                    {
                        _progressActionFiredInstantly = true;
                    }
                }
            }
        }

        /// <summary>
        /// When InterruptGuidance is set, guidance is locked and playback waits 250 ms. The null
        /// check uses Unity's overloaded comparison, which also catches a source destroyed by
        /// Cleanup during that delay.
        /// </summary>
        private async Task PlayAudioSource()
        {
            if (Configuration.InterruptGuidance.HasValue && Configuration.InterruptGuidance.Value)
            {
                _procedurePlayer.State.GuidanceInterrupted.LockForKey(_interruptLockKey);
                //Give time for the user to become aware. 
                await Task.Delay(250);
            }

            if (_audioSource != null)
            {
                _audioSource.Play();
            }
        }

        /// <summary>
        /// Silent execution does nothing for audio and records no revert data.
        /// </summary>
        public override string SilentExecute(ProcedurePlayer player, RevertRecord record, float progress)
        {
            return null;
        }
    }
}
