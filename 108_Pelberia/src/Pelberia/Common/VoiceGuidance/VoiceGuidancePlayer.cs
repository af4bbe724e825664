/*
 * Plays localized voice-guidance clips for a procedure player and publishes the matching speech
 * text. Init must run first, because almost every member reads the shared procedure state it
 * stores. A typical step has two calls. StopPreviousSpeak resolves the text and file path and
 * stops the current clip. Play then loads the clip, waits briefly, and polls the AudioSource until
 * the clip ends. Each play is tied to Stop through a shared completion source and cancellation
 * source, and VoiceCompleter lets a caller await the ClipFinished event.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Common.Procedures;
using Synergy.StateManager;
using UnityEngine;

namespace Pelberia.Common.VoiceGuidance
{
    public class VoiceGuidancePlayer : MonoBehaviour
    {
        [SerializeField] AudioSource _audioSource;
        /// <summary>
        /// Created for each play by Play or RepeatLast. TriggerFinishedEvent completes it with true
        /// when the clip ends naturally or a silent load finishes, and with false on a load failure
        /// or cancellation. Stop awaits it so that it returns only after the play loop has
        /// finished.
        /// </summary>
        private TaskCompletionSource<bool> _completionSource;
        /// <summary>
        /// In Play this is linked to the caller's finishQuickly token, so cancelling either one
        /// ends the load, the initial delay and both polling loops.
        /// </summary>
        private CancellationTokenSource _stopPlaySource;
        /// <summary>
        /// Set once a clip is assigned. RepeatLast requires it, and Stop uses it to decide whether
        /// to stop and destroy the clip.
        /// </summary>
        private bool _hasClipLoaded;
        private string _lastGuidanceSpeech;
        private LocalizedLoader _localizedLoader;
        private ProcedurePlayerState _playerState;
        private VoiceGuidanceState _voiceGuidanceState;
        /// <summary>
        /// Guards against re-entry into Stop: a second call made while one is running returns at
        /// once, without waiting for the first.
        /// </summary>
        private bool _stopping;

        /// <summary>
        /// Milliseconds to wait between assigning the clip and playing it or reporting a silent
        /// load; the wait can be cancelled.
        /// </summary>
        [SerializeField] private int _waitAmount = 100;

        public event Action ClipFinished;
        public event Action<string> VoiceGuidanceSpeechUpdated; //Called for the GuidanceSpeakText

        /// <summary>
        /// True in Loading and PreparingToPlay as well as Playing, so it also covers the time spent
        /// waiting for an interruption to end.
        /// </summary>
        public bool IsPlayingOrLoading => _voiceGuidanceState != VoiceGuidanceState.Idle;

        /// <summary>
        /// Both subscriptions use this object as owner, which lets OnDestroy remove them together.
        /// </summary>
        internal void Init(LocalizedLoader localizedLoader, ProcedurePlayer procedurePlayer)
        {
            _localizedLoader = localizedLoader;
            _playerState = procedurePlayer.State;

            SynergyStateManager.Subscribe(this, OnProcedureVolumeChanged, _playerState.Volume);
            SynergyStateManager.Subscribe(this, OnGuidanceInterruptedChanged, _playerState.GuidanceInterrupted);
        }

        private void OnEnable()
        {
            AudioSettings.OnAudioConfigurationChanged += OnAudioConfigChanged;
        }

        private void OnDisable()
        {
            AudioSettings.OnAudioConfigurationChanged -= OnAudioConfigChanged;
        }

        /// <summary>
        /// The clip is cleared and reassigned and the volume reapplied after an output device
        /// change. Playback restarts from the beginning, because Stop resets the position, and only
        /// if the clip was playing and the state is Playing.
        /// </summary>
        private void OnAudioConfigChanged(bool deviceWasChanged)
        {
            if (deviceWasChanged)
            {
                Debug.Log("[VoiceGuidance] Audio device was changed. Resetting AudioSource.");

                if (_audioSource == null)
                    return;

                bool wasPlaying = _audioSource.isPlaying;
                AudioClip clipToRestore = _audioSource.clip;

                _audioSource.Stop();
                _audioSource.clip = null;
                _audioSource.clip = clipToRestore;

                ResetVolume();
                
                if (wasPlaying && _voiceGuidanceState == VoiceGuidanceState.Playing)
                {
                    Debug.Log("[VoiceGuidance] Restarting playback after device change.");
                    _audioSource.Play();
                }
            }
        }

        #region Playing
        /// <summary>
        /// Stop a previous speak and then prepare for the next one
        /// </summary>
        public async Task<string> StopPreviousSpeak(string newGuidanceName, ProcedurePlayer.AutoPlayMode isAutoPlaying, CancellationToken finishQuickly, bool forceSilentLoad)
        {
            // Returns null when the name or its speech text is missing; in that case nothing is
            // stopped and the text is not updated. Returns "" after stopping when no audio should
            // play, and otherwise returns the path to pass to Play.
            Debug.Log("VoiceGuidance stop previous speak. "+finishQuickly.IsCancellationRequested);
            if (string.IsNullOrEmpty(newGuidanceName))
                return null;

            //It's not always defined
            if (!_localizedLoader.GetSpeechInDictionaries(newGuidanceName, out string guidanceSpeech) || string.IsNullOrEmpty(guidanceSpeech))
                return null;

            _lastGuidanceSpeech = guidanceSpeech;
            // The text is shown before any audio work, so the caption updates even when there is
            // no voice file.
            ShowVoiceGuidanceText();

            var (foundAudioFile, filePath) = _localizedLoader.GetVoicePath(newGuidanceName);

            // Awaiting Stop lets the previous play finish its completion source before Play
            // replaces it.
            await Stop();

            // For example, in Quick auto-play with forceSilentLoad false, the result is "" even
            // when the file exists. With forceSilentLoad true, the path is returned so that Play
            // can load the clip without playing it.
            if (!foundAudioFile || (!forceSilentLoad && isAutoPlaying == ProcedurePlayer.AutoPlayMode.Quick) || finishQuickly.IsCancellationRequested)
            {
                Debug.Log("VoiceGuidance quick return. " + finishQuickly.IsCancellationRequested);
                return "";
            }

         
            return filePath;
        }

        public async Task Play(string filePath, string guidanceName, CancellationToken finishQuickly, bool forceSilentLoad)
        {
            _completionSource = new TaskCompletionSource<bool>();
            _stopPlaySource = CancellationTokenSource.CreateLinkedTokenSource(finishQuickly);
            _voiceGuidanceState = VoiceGuidanceState.Loading;
            var stopMeToken = _stopPlaySource.Token;

            // GuidanceSpeakPlaying is already true during loading, before any sound is heard.
            _playerState.GuidanceSpeakPlaying.Set(true);

            Debug.Log("Voiceguidance loading clip " + filePath);

            var (success, clip) = await LocalizedLoader.LoadAudioClipAsync(filePath, stopMeToken);
            if (!success || clip == null)
            {
                Debug.LogWarning($"[VoiceGuidance] Failed to load audio clip for ID: {guidanceName}");
                // FinishIdle still raises ClipFinished and completes the source with false, so
                // anyone awaiting Stop or a VoiceCompleter is released.
                FinishIdle();
                return;
            }

            clip.name = guidanceName;
            _audioSource.clip = clip;
            _hasClipLoaded = true;

            Debug.Log("Set voice clip " + guidanceName);

            try
            {
                // A cancellation during this delay throws TaskCanceledException, and the catch
                // below turns it into an idle finish.
                await Task.Delay(_waitAmount, stopMeToken);
            }
            catch (TaskCanceledException)
            {
                Debug.LogWarning("[VoiceGuidance] Initial delay was cancelled.");
                FinishIdle();
                return;
            }
            
            // A silent load leaves the clip assigned with _hasClipLoaded set and reports success
            // without playing, so RepeatLast can play the clip later.
            if (forceSilentLoad)
            {
               FinishSuccess();                
               return;
            }

            await DoPlayAsync();
        }

        /// <summary>
        /// Shared by Play and RepeatLast. Both callers must set _stopPlaySource and
        /// _completionSource before calling it.
        /// </summary>
        private async Task DoPlayAsync()
        {
            _voiceGuidanceState = VoiceGuidanceState.PreparingToPlay;
            _playerState.GuidanceSpeakPlaying.Set(true);

            if (_stopPlaySource.IsCancellationRequested)
            {
                FinishIdle();
                return;
            }

            var stopMeToken = _stopPlaySource.Token;

            // If guidance is interrupted, playback waits in 10 ms steps until the interruption
            // ends or the play is cancelled.
            while (_playerState.GuidanceInterrupted.Value && !stopMeToken.IsCancellationRequested)
            {
                await Task.Delay(10);
            }

            if (stopMeToken.IsCancellationRequested)
            {
                FinishIdle();
                return;
            }

            ResetVolume();
            _audioSource.Play();
            _voiceGuidanceState = VoiceGuidanceState.Playing;

            Debug.Log("[VoiceGuidance] Started playback.");

            // The loop keeps going while guidance is interrupted, even though FadeOut has paused
            // the audio, so a pause is not mistaken for the end of the clip.
            while ((_audioSource.isPlaying || _playerState.GuidanceInterrupted.Value) && !stopMeToken.IsCancellationRequested)
            {
                await Task.Delay(10);
            }
            
            // Check if we stopped because audio ended or because we were cancelled
            if (_audioSource.isPlaying)
            {
                Debug.Log("[VoiceGuidance] Playback didn't stop normally. Forcing stop.");
                _audioSource.Stop();
                FinishIdle();
            }
            else
            {
                FinishSuccess();
            }
        }


        private void FinishSuccess()
        {
            TriggerFinishedEvent(true);
        }

        private void FinishIdle()
        {
           TriggerFinishedEvent(false);
        }
        
        /// <summary>
        /// ClipFinished is cleared before it is invoked, so each subscriber is called at most once
        /// and must subscribe again for the next clip. TrySetResult means a second finish on the
        /// same source does not throw.
        /// </summary>
        private void TriggerFinishedEvent(bool success)
        {
            _voiceGuidanceState = VoiceGuidanceState.Idle;
            _playerState.GuidanceSpeakPlaying.Set(false);

            var del = ClipFinished; //Copy or it thinks it's null for some reason
            ClipFinished = null;
            del?.Invoke();

            if (_completionSource != null)
            {
                _completionSource.TrySetResult(success);
            }
            else
            {
                Debug.LogWarning("[VoiceGuidance] CompletionSource is null. This should not happen.");
            }
        }
        #endregion Playing
        
        /// <summary>
        /// async void: callers cannot await this method or observe its exceptions. It does nothing
        /// unless a clip is loaded and the player is idle.
        /// </summary>
        public async void RepeatLast() //called by clicking on the speaker
        {
            if (!_hasClipLoaded || _voiceGuidanceState != VoiceGuidanceState.Idle)
                return;

            // keepClip true keeps the loaded clip, so it can be replayed without loading it again.
            await Stop(true);
            
            //Cancel while we were stopping
            if (_completionSource is { Task: { IsCompleted: false } } || _voiceGuidanceState != VoiceGuidanceState.Idle)
                return;
            
            _completionSource = new TaskCompletionSource<bool>();
            // This source is not linked to any caller token, so only Stop can cancel the replay.
            _stopPlaySource = new CancellationTokenSource();
            await DoPlayAsync();
        }

        #region Update
        private void ShowVoiceGuidanceText()
        {
            // When guidance is disabled, an empty string is sent instead of the stored speech.
            VoiceGuidanceSpeechUpdated?.Invoke(_playerState.GuidanceEnabled.Value ? _lastGuidanceSpeech : "");
        }

        /// <summary>
        /// Unlike ShowVoiceGuidanceText, this sends the text whatever the state of GuidanceEnabled.
        /// It sends "" when the id is empty or not found.
        /// </summary>
        public void ApplyFromEdit(string id)
        {
            _lastGuidanceSpeech = "";

            if (string.IsNullOrEmpty(id) == false
                && _localizedLoader.GetSpeechInDictionaries(id, out string guidanceSpeech))
            {
                _lastGuidanceSpeech = guidanceSpeech;
            }

            VoiceGuidanceSpeechUpdated?.Invoke(_lastGuidanceSpeech);
        }
        #endregion

        public async Task Reset()
        {
            _lastGuidanceSpeech = "";
            ShowVoiceGuidanceText();

            await Stop();
        }
        
        public async Task Stop(bool keepClip = false)
        {
            if (_stopping)
                return;

            _stopping = true;
            try
            {
                if (_completionSource != null)
                {
                    _stopPlaySource?.Cancel();
                    // Cancelling and then awaiting makes sure the play loop has run
                    // TriggerFinishedEvent before the state below is reset.
                    await _completionSource.Task;
                }

                _stopPlaySource?.Dispose();
                _stopPlaySource = null;
                _voiceGuidanceState = VoiceGuidanceState.Idle;

                _playerState.GuidanceSpeakPlaying.Set(false);
                _completionSource = null;

                // The finally block still clears _stopping on this early return.
                if (!_hasClipLoaded || keepClip)
                    return;

                _audioSource.Stop();
                _hasClipLoaded = false;

                if (_audioSource.clip != null)
                {
                    // The clip is destroyed as well as unassigned, so the AudioClip object is
                    // released and not only detached.
                    Destroy(_audioSource.clip);
                    _audioSource.clip = null;
                }
            }
            finally
            {
                _stopping = false;
            }
        }

        public void UpdateGuidance()
        {
            ShowVoiceGuidanceText();
            ResetVolume();
        }

        private void OnProcedureVolumeChanged()
        {
            ResetVolume();
        }
        
        private void OnGuidanceInterruptedChanged()
        {
            Debug.Log("Guidance interrupted: " + _playerState.GuidanceInterrupted.Value);

            // An interruption fades the clip out and pauses it. The end of an interruption
            // restarts the clip, but only while the state is Playing.
            if (_playerState.GuidanceInterrupted.Value)
            {
                InterruptGuidance();
            }
            else
            {
                ResumeGuidance();
            }
        }
        
        private void InterruptGuidance()
        {
            if (_voiceGuidanceState == VoiceGuidanceState.Playing && _audioSource != null)
            {
                StartCoroutine(FadeOut());
            }
        }
        
        private void ResumeGuidance()
        {
            if (_voiceGuidanceState == VoiceGuidanceState.Playing && _audioSource != null)
            {
                ResetVolume();
                // Playback resumes from the start, not from where the fade paused it.
                _audioSource.time = 0;
                _audioSource.Play();
            }
        }
        
        private System.Collections.IEnumerator FadeOut()
        {
            float fadeOutSeconds = 0.2f;
            float startTime = Time.time;

            while (Time.time - startTime <= fadeOutSeconds)
            {
                // Stop coroutine if voiceguidance is disabled or no longer interrupted
                if (!_playerState.GuidanceEnabled.Value || _voiceGuidanceState != VoiceGuidanceState.Playing || !_playerState.GuidanceInterrupted.Value)
                {
                    yield break;
                }

                // This frame's factor is applied to the already reduced volume, so the decay
                // compounds. For example, at 0.1 s into the 0.2 s fade, the current volume is
                // halved.
                float newVolume = _audioSource.volume * (1.0f - (Time.time - startTime) / fadeOutSeconds);
                _audioSource.volume = Mathf.Max(0f, newVolume);
                yield return null;
            }

            // After the pause the volume is restored to the configured level, so the next Play is
            // audible at once.
            _audioSource.Pause();
            ResetVolume();
        }
        
        private void ResetVolume()
        {
            // When guidance is disabled the clip still plays at volume 0, so the play loop still
            // waits for it to end.
            _audioSource.volume = _playerState.GuidanceEnabled.Value ? _playerState.Volume.Value : 0;
        }

        private enum VoiceGuidanceState
        {
            Idle,
            Loading,
            PreparingToPlay,
            Playing
        }

        private void OnDestroy()
        {
            // Clearing subscriptions is skipped while the application is quitting.
            if (Synergy.SynergyAppState.PlatformState.IsQuitting)
                return;
            
            SynergyStateManager.ClearAllSubscriptions(this);
        }

        /// <summary>
        /// A completer is returned only when mustComplete is true; false or null gives null, so
        /// callers must check for null.
        /// </summary>
        public VoiceCompleter PrepareWaitIfPlaying(bool? mustComplete)
        {
            if (mustComplete == true)
                return new VoiceCompleter(this);

            return null;
        }

        public class VoiceCompleter
        {
            private TaskCompletionSource<bool> _source;
            private VoiceGuidancePlayer _player;
            
            public VoiceCompleter(VoiceGuidancePlayer guidancePlayer)
            {
                _player = guidancePlayer;
                
                // The completer subscribes only if something is playing or loading when it is
                // created. Otherwise DoWaitAsync returns at once.
                if (_player.IsPlayingOrLoading)
                {
                    _source = new TaskCompletionSource<bool>();
                    _player.ClipFinished += OnVoiceClipFinished;
                }
            }

            private void OnVoiceClipFinished()
            {
                _player.ClipFinished -= OnVoiceClipFinished;
                _source.TrySetResult(true);
            }

            /// <summary>
            /// Cancellation unsubscribes the handler and completes the wait with false, so the
            /// caller stops waiting while the clip keeps playing. The registration is disposed when
            /// the wait ends.
            /// </summary>
            public async Task DoWaitAsync(CancellationToken cancelToken)
            {
                if (_source == null)
                    return;

                if (cancelToken.IsCancellationRequested)
                {
                    _source.TrySetResult(false);
                    return;
                }

                await using var registration = cancelToken.Register(() =>
                {
                    _player.ClipFinished -= OnVoiceClipFinished;
                    _source.TrySetResult(false);
                });

                await _source.Task;
            }
        }
    }
}
