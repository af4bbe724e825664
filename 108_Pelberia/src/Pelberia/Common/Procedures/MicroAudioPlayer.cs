/*
 * Plays one audio file through the AudioSource on the same GameObject, controlled by play and
 * pause buttons and one or two draggable progress sliders. SetAudioToPath, or OnEnable, starts an
 * asynchronous load through AudioService.ImportAudioClip without playing it. Each load owns the
 * CancellationTokenSource kept in _lastPlayTokenSource, and only the latest load that has not been
 * cancelled may install its clip. Every frame, Update refreshes the buttons, the slider positions
 * and the time text from the AudioSource, but it leaves slider values alone while a drag is in
 * progress. Ending a drag seeks the clip, and disabling the component stops playback, cancels any
 * load and destroys the clip.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using BelvoTo.ContentSystem.Viewers;
using Pelberia.Common.Localization;

namespace Pelberia.Common.Procedures
{
    public class MicroAudioPlayer : MonoBehaviour
    {
        [SerializeField] private Button _playButton;
        [SerializeField] private Button _pauseButton;
        [SerializeField] private MouseEventsSlider _progressBar;
        [SerializeField] private MouseEventsSlider _altProgressBar;
        [SerializeField] private TMP_Text _positionOfTotalField;
        [SerializeField] private GameObject _dragInfoParent;
        [SerializeField] private TMP_Text _dragInfoText;

        private AudioSource _audioSource;
        /// <summary>
        /// Non-null only while a load is in flight. UpdatePlayButtonDisplay reads it to disable the
        /// play button, and OnEnable reads it to avoid starting a second load.
        /// </summary>
        private CancellationTokenSource _lastPlayTokenSource;
        /// <summary>
        /// Needed because AudioSource.isPlaying is false both when paused and when stopped, so this
        /// flag is what tells the two apart.
        /// </summary>
        private bool _isPaused;
        /// <summary>
        /// Set between DragBegin and DragEnd so that per-frame updates do not pull the slider away
        /// from the user's pointer.
        /// </summary>
        private bool _dragging;

        private string _audioPath;

        /// <summary>
        /// Awaited with false before every play-button press, so subscribers can update the file
        /// before DoPlay runs.
        /// </summary>
        public event Func<bool, Task> OnRefreshFileSource;

        void Awake()
        {
            // The AudioSource must be on the same GameObject, because every other method uses
            // _audioSource without a null check.
            _audioSource = GetComponent<AudioSource>();
            _playButton.onClick.AddListener(OnPlayPressed);
            _pauseButton.onClick.AddListener(OnPausePressed);

            _progressBar.DragBegin += OnSliderInteractionStart;
            _progressBar.DragEnd += OnSliderInteractionEnd;

            if (_altProgressBar != null)
            {
                _altProgressBar.DragBegin += OnSliderInteractionStart;
                _altProgressBar.DragEnd += OnSliderInteractionEnd;
            }
        }

        void OnDestroy()
        {
            if (_playButton != null)
            {
                _playButton.onClick.RemoveListener(OnPlayPressed);
            }

            if (_pauseButton != null)
            {
                _pauseButton.onClick.RemoveListener(OnPausePressed);
            }

            if (_progressBar != null)
            {
                _progressBar.DragBegin -= OnSliderInteractionStart;
                _progressBar.DragEnd -= OnSliderInteractionEnd;
            }

            if (_altProgressBar != null)
            {
                _altProgressBar.DragBegin -= OnSliderInteractionStart;
                _altProgressBar.DragEnd -= OnSliderInteractionEnd;
            }
        }

        void OnDisable()
        {
            StopAndClear();
        }

        /// <summary>
        /// A call with the same path and forceUpdate false does nothing. While the component is
        /// disabled, the path is only stored, because StopAndClear has already run and OnEnable
        /// will start the load. Because the method is async void, exceptions are logged here and
        /// never reach the caller.
        /// </summary>
        public async void SetAudioToPath(string audioPath, bool forceUpdate)
        {
            try
            {
                if (_audioPath != audioPath || forceUpdate)
                {
                    StopAndClear();
                    _audioPath = audioPath;
                    if (enabled)
                    {
                        await StartLoadAndPlay(_audioPath, play: false);
                    }
                    UpdatePlayButtonDisplay();
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        void OnEnable()
        {
            // OnDisable clears _audioPath, so this reload mostly happens when SetAudioToPath was
            // called while the component was disabled.
            if (_audioPath != null && _lastPlayTokenSource == null)
            {
                _ = StartLoadAndPlay(_audioPath, play: false);
            }

            UpdatePlayButtonDisplay();
        }

        async Task StartLoadAndPlay(string audioPath, bool play = true)
        {
            if (audioPath == null)
            {
                return;
            }
            // The token source is both the cancellation handle and this call's identity, and the
            // check after the await compares it against the field.
            var myTokenSource = _lastPlayTokenSource = new CancellationTokenSource();

            (var clip, var errMsg) = await AudioService.ImportAudioClip(audioPath, myTokenSource.Token);

            if (myTokenSource.IsCancellationRequested || myTokenSource != _lastPlayTokenSource)
            {
                // if we are cancelled and there is no new one supplanting us, then destroy
                if (errMsg == null && clip != null)
                {
                    Destroy(clip);
                }
                UpdatePlayButtonDisplay();
                return;
            }

            // Clearing the field marks loading as finished, which lets UpdatePlayButtonDisplay
            // make the play button interactable again.
            _lastPlayTokenSource = null;

            if (errMsg != null)
            {
                SetErrorState("Failed to load " + Path.GetFileName(audioPath) + ": " + errMsg);
                return;
            }

            // The previous clip is stopped but not destroyed here. StopAndClear is the method that
            // destroys clips.
            _audioSource.Stop();
            _audioSource.clip = clip;
            _audioSource.time = 0;
            if (play)
            {
                _audioSource.Play();
                // I don't know why but it doesn't stay playing after stop and (re)load via play unless we do this...
                _audioSource.UnPause();
            }
            _isPaused = false;

            UpdatePlayButtonDisplay();
        }

        void SetErrorState(string errMsg)
        {
            Debug.LogError(errMsg);
        }

        /// <summary>
        /// Cancelling and nulling the token source makes any pending StartLoadAndPlay fail its
        /// identity check and destroy the clip it loaded, instead of installing it.
        /// </summary>
        void StopAndClear()
        {
            if (_lastPlayTokenSource != null)
            {
                _lastPlayTokenSource.Cancel();
                _lastPlayTokenSource = null;
            }
            _audioPath = null;
            _isPaused = false;
            _audioSource.Stop();
            if (_audioSource.clip != null)
            {
                Destroy(_audioSource.clip);
                _audioSource.clip = null;
            }
        }

        async void OnPlayPressed()
        {
            if (OnRefreshFileSource != null)
            {
                await OnRefreshFileSource(false);
            }

            await DoPlay();
        }

        /// <summary>
        /// When a clip is loaded, playback resumes or restarts in place. When there is none,
        /// _audioPath is loaded with play set to true, and the call returns after the load
        /// finishes.
        /// </summary>
        public async Task DoPlay()
        {
            if (_audioSource.clip != null)
            {
                if (_isPaused)
                {
                    _audioSource.UnPause();
                    _isPaused = false;
                }

                // The time is saved and written back around Play, so a position set while stopped,
                // for example by a slider drag, is kept instead of being lost at the restart.
                if (!_audioSource.isPlaying || _audioSource.time == 0)
                {
                    var t = _audioSource.time;
                    _audioSource.Play();
                    _audioSource.time = t;
                }

                return;
            }
            await StartLoadAndPlay(_audioPath);
            UpdatePlayButtonDisplay();
        }

        void OnPausePressed()
        {
            if (_audioSource.clip != null && _audioSource.isPlaying && !_isPaused)
            {
                _audioSource.Pause();
                _isPaused = true;
            }
            UpdatePlayButtonDisplay();
        }

        private void Update()
        {
            UpdatePlayButtonDisplay();

            if (_altProgressBar != null)
            {
                // Only one slider is shown at a time, and the alternate slider takes precedence
                // whenever it is active.
                _progressBar.gameObject.SetActive(
                    !_altProgressBar.isActiveAndEnabled);
            }
        }

        void UpdatePlayButtonDisplay()
        {
            // With no clip, the controls show a reset state: play is visible, pause is hidden and
            // the slider sits at 0. Play stays disabled while a load is running.
            if (_audioSource.clip == null)
            {
                _playButton.gameObject.SetActive(true);
                _pauseButton.gameObject.SetActive(false);
                _progressBar.SetValueWithoutNotify(0);
                if (_lastPlayTokenSource != null) // we are loading a new clip
                {
                    _playButton.interactable = false;
                }
                else
                {
                    _playButton.interactable = true;
                }
                UpdateTextToProgress();
                return;
            }
            var isPlaying = _audioSource.isPlaying && !_isPaused;
            _playButton.interactable = true;
            _playButton.gameObject.SetActive(!isPlaying);
            _pauseButton.gameObject.SetActive(isPlaying);

            // Slider ranges are in seconds, so slider values map directly onto AudioSource.time.
            _progressBar.maxValue = _audioSource.clip.length;

            if (_altProgressBar != null)
            {
                _altProgressBar.maxValue = _audioSource.clip.length;
            }

            if (!_dragging)
            {
                if (_audioSource.isPlaying)
                {
                    _progressBar.SetValueWithoutNotify(_audioSource.time);
                    if (_altProgressBar != null)
                    {
                        _altProgressBar.SetValueWithoutNotify(_audioSource.time);
                    }
                }
                else
                {
                    _progressBar.SetValueWithoutNotify(_audioSource.time);
                    if (_altProgressBar != null)
                    {
                        _altProgressBar.SetValueWithoutNotify(_audioSource.time);
                    }
                }
            }
            
            UpdateTextToProgress();
        }

        void UpdateTextToProgress()
        {
            // The text follows the slider rather than the AudioSource, so during a drag it shows
            // the position being dragged to.
            var timeOut = _progressBar.value;
            if (_positionOfTotalField != null)
            {
                _positionOfTotalField.text = MinuteSecondFormat(timeOut) + " / " + MinuteSecondFormat(_progressBar.maxValue);
            }

            if (_dragInfoParent != null)
            {
                _dragInfoParent.SetActive(_dragging);
                // Formats seconds with up to two decimals, for example 12.5 becomes "12.5" and 7
                // becomes "7".
                _dragInfoText.text = timeOut.ToString("0.##", CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Truncates to whole seconds. For example, 125.7 floors to 125, which gives 125 / 60 = 2
        /// minutes and 125 % 60 = 5 seconds, so the result is "2:05".
        /// </summary>
        string MinuteSecondFormat(float progress)
        {
            var floorSec = Mathf.FloorToInt(progress);
            var sec = floorSec % 60;
            return (floorSec / 60).ToString("0", CultureInfo.InvariantCulture) + ":" + sec.ToString("00", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Receives the slider's final value in seconds and seeks the clip there. If nothing was
        /// playing, the clip is put into the paused state so the seek takes effect.
        /// </summary>
        void OnSliderInteractionEnd(float time)
        {
            _dragging = false;

            if (_audioSource.clip != null)
            {
                // audiosource doesn't move the timer until you press play, so we do the unpause-pause
                // sequence (minimum one sample) so the user gets visual feedback.
                if (!_audioSource.isPlaying && !_isPaused)
                {
                    _audioSource.Play();
                    _audioSource.Pause();
                    _isPaused = true;
                }
                if (_audioSource.clip.length > 0.02f) // clamp range breaks if close or larger than clip length
                {
                    // For a 10 s clip the time is clamped to at most 9.999 s, so the seek never
                    // reaches the clip's end. Clips of 0.02 s or shorter are not seeked at all.
                    time = Mathf.Clamp(time, 0f, _audioSource.clip.length - 0.001f);
                    _audioSource.time = time;
                }
            }
        }

        void OnSliderInteractionStart(float obj)
        {
            _dragging = true;
        }
    }
}
