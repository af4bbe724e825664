/*
 * Runs a picker and playback bar for legacy Animation states. SetupAnimControl builds one list
 * entry and one dropdown entry for each usable state, and SetActiveOption starts the chosen one.
 * Each frame, Update saves the selection, time, paused and looping flags so that a later refresh
 * call can restore them. Update also keeps the millisecond slider and the state time in step in
 * both directions, pauses a play-once clip near its end, and swaps the play/pause and loop/once
 * button pairs. OnEnable wires the buttons and slider drag events, and OnDisable unwires them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using BelvoTo.ContentSystem.Viewers;

namespace Pelberia.Common.Procedures
{
    public class ProcedureAnimController : MonoBehaviour
    {
        [Header("Anim Controls")]
        [SerializeField] private Button _playButton;
        [SerializeField] private Button _pauseButton;
        [SerializeField] private Button _loopButton;
        [SerializeField] private Button _playOnceButton;
        [SerializeField] private TextMeshProUGUI _totalTimeText;
        /// <summary>
        /// Slider units are milliseconds: SetActiveOption sets its range from 0 to the clip length
        /// times 1000.
        /// </summary>
        [SerializeField] private MouseEventsSlider _progressBar;

        [Header("Anim Select")]
        [SerializeField] private TMP_Dropdown _animSelectDropdown;

        private Animation _currentAnimation;
        private AnimationClip _currentAnimationClip;
        private AnimationState _currentAnimationState;
        private bool _isPaused;
        private bool _isLooping;
        /// <summary>
        /// While true, Update moves the state time to match the slider instead of moving the slider
        /// to match playback.
        /// </summary>
        private bool _sliderInteract;
        private List<AnimListOption> _animOptions = new List<AnimListOption>();

        /// <summary>
        /// These are written on every Update that has an active state, and are read back only when
        /// SetupAnimControl is called with refresh.
        /// </summary>
        private int _lastAnimIndex;
        private float _lastAnimTime;
        private bool _lastIsPaused;
        private bool _lastIsLooping;

        private void OnEnable()
        {
            _playButton.onClick.AddListener(OnPlayBtn);
            _pauseButton.onClick.AddListener(OnPauseBtn);
            _loopButton.onClick.AddListener(OnLoopBtn);
            _playOnceButton.onClick.AddListener(OnPlayOnceBtn);

            _animSelectDropdown.onValueChanged.AddListener(SetActiveOption);
			_progressBar.DragBegin += OnSliderDragBegin;
			_progressBar.DragEnd += OnSliderDragEnd;

			// Each enable starts unpaused and looping, but the saved snapshot fields keep their
			// values.
			_isPaused = false;
            _isLooping = true;
            _sliderInteract = false;
        }

        private void OnDisable()
		{
			_playButton.onClick.RemoveAllListeners();
			_pauseButton.onClick.RemoveAllListeners();
			_loopButton.onClick.RemoveAllListeners();
			_playOnceButton.onClick.RemoveAllListeners();
			_animSelectDropdown.onValueChanged.RemoveAllListeners();

			_progressBar.DragBegin -= OnSliderDragBegin;
			_progressBar.DragEnd -= OnSliderDragEnd;
		}

        public void SetupAnimControl(Animation[] animations, bool refresh)
		{
            if (animations.IsNullOrEmpty()) return;

			// The values are copied before the rebuild, since SetActiveOption below resets the
			// state time to zero.
			int oldIndex = _lastAnimIndex;
            float oldTime = _lastAnimTime;
			bool oldPaused = _lastIsPaused;
			bool oldLooping = _lastIsLooping;

            _animOptions.Clear();
			_animSelectDropdown.ClearOptions();

			List<string> dropdownOptions = new List<string>();

			foreach (var anim in animations)
			{
				if (anim == null)
					continue;

				// Enumerating an Animation yields its states; states with no clip are skipped in
				// both lists, so each dropdown index matches the same index in _animOptions.
				foreach (AnimationState state in anim)
				{
					if (state == null || state.clip == null)
						continue;

					AnimationClip clip = state.clip;

					string optionText = GetDisplayName(state, clip);

					_animOptions.Add(new AnimListOption
					{
						Animation = anim,
						State = state,
						Clip = clip
					});

					dropdownOptions.Add(optionText);
				}
			}

			_animSelectDropdown.AddOptions(dropdownOptions);
            
			if (refresh && _animOptions.Count > 0)
			{
				// If the new list is shorter, the old index is clamped, e.g. old index 5 with 3
				// options restores index 2.
				int restoredIndex = Mathf.Clamp(oldIndex, 0, _animOptions.Count - 1);

				_isPaused = oldPaused;
				_isLooping = oldLooping;

				// Setting the value without notifying stops the dropdown listener from calling
				// SetActiveOption a second time.
				_animSelectDropdown.SetValueWithoutNotify(restoredIndex);
				SetActiveOption(restoredIndex);

                // Restore time after the animation/state has been selected.
				_currentAnimationState.time = oldTime;
				_progressBar.value = oldTime * 1000f;

				_currentAnimationState.speed = _isPaused ? 0f : 1f;
				_currentAnimation.Sample();
			}
			else
			{
				// With an empty list, SetActiveOption rejects index 0 and nothing is selected.
				SetActiveOption(0);
			}
		}

		private void SetActiveOption(int index)
		{
			// This guard also covers an empty option list.
			if (index < 0 || index >= _animOptions.Count)
				return;

			AnimListOption option = _animOptions[index];

			_currentAnimation = option.Animation;
			_currentAnimationState = option.State;
			_currentAnimationClip = option.Clip;

			_progressBar.minValue = 0f;
            _progressBar.value = 0f;
			// For example, a 2.5 s clip gives a slider range of 0 to 2500.
			_progressBar.maxValue = _currentAnimationClip.length * 1000f;

			_currentAnimationState.time = 0f;
			// Loop is set only when looping is on; otherwise the state keeps its existing wrap
			// mode.
			if (_isLooping)
				_currentAnimationState.wrapMode = WrapMode.Loop;
			_currentAnimationState.speed = _isPaused ? 0f : 1f;

			// Makes sure the desired option is on
			_currentAnimation.clip = _currentAnimationClip;
			_currentAnimation.Play(_currentAnimationClip.name);
            _currentAnimation.Sample();
		}

        private void OnPlayBtn()
		{
			if (_currentAnimation == null ||
				_currentAnimationClip == null ||
				_currentAnimationState == null)
				return;

			// Playback restarts from zero if the animation has stopped or a play-once clip is in
			// the last 1% of the slider; otherwise it resumes from the current time.
			bool shouldRestart = !_currentAnimation.isPlaying || NearEndNotLooping();

			if (shouldRestart)
			{
				_currentAnimationState.time = 0f;
				_currentAnimation.Play(_currentAnimationClip.name);
			}

			_currentAnimationState.speed = 1f;
			_isPaused = false;
		}

		private void OnPauseBtn()
		{
			if (_currentAnimationState == null)
				return;

			// Pausing only sets the speed to zero, so the state keeps its time and the slider
			// stays where it is.
			_currentAnimationState.speed = 0f;
			_isPaused = true;
		}

		private void OnLoopBtn()
		{
			_isLooping = true;
			if (_currentAnimationState != null)
				_currentAnimationState.wrapMode = WrapMode.Loop;
		}

		private void OnPlayOnceBtn()
		{
			// Only the flag changes, and the state's wrap mode is left alone; Update then pauses
			// playback once the slider reaches 99%.
			_isLooping = false;
		}
        
        private void OnSliderDragBegin(float progress)
        {
            _sliderInteract = true;
            // Pausing at the start of a drag stops playback from moving the time while Update
            // applies the slider position.
            OnPauseBtn();
        }

        private void OnSliderDragEnd(float progress)
        {
            // Ending the drag does not resume playback, so the clip stays paused until Play is
            // pressed.
            _sliderInteract = false;
        }

		private void Update()
        {
            if (_currentAnimation == null ||
				_currentAnimationClip == null ||
				_currentAnimationState == null)
				return;

			_lastAnimIndex = _animSelectDropdown.value;
			_lastAnimTime = _currentAnimationState.time;
			_lastIsPaused = _isPaused;
			_lastIsLooping = _isLooping;
				
            float clipLength = _currentAnimationClip.length;

            // A zero-length clip skips the slider sync, the time text and the button updates, but
            // the snapshot above is still saved.
            if (clipLength <= 0f)
                return;

            if (_sliderInteract)
            {
                // The slider value is converted from milliseconds to seconds, e.g. 1500 becomes
                // 1.5.
                float sliderTime = Mathf.Clamp(
                    _progressBar.value,
                    _progressBar.minValue,
                    _progressBar.maxValue
                ) / 1000f;

                // Keep this off the end edge so it does not immediately count as NearEndNotLooping.
                _currentAnimationState.time = Mathf.Clamp(sliderTime, 0f, clipLength - 0.001f);
                _currentAnimation.Sample();
            }
            else
            {
                // Normal playback / looping display.
                // Do NOT use time = 0 at the end.
                // Legacy can report state.time == clipLength at the finished edge.
                float displayTime = Mathf.Repeat(_currentAnimationState.time, clipLength);
                // For example, with a 2 s clip and a state time of 4.5, the slider shows 500.
                _progressBar.value = displayTime * 1000f;
            }

            if (NearEndNotLooping())
            {
                OnPauseBtn();
            }

			float timeAmount = _sliderInteract
                ? Mathf.Clamp(_progressBar.value / 1000f, 0f, clipLength)
                : Mathf.Repeat(_currentAnimationState.time, clipLength);
            _totalTimeText.text = $"{FormatTimeString(timeAmount)} / {FormatTimeString(clipLength)}";

            // A stopped animation always shows Play, whatever the paused flag says.
            if (_currentAnimation.isPlaying)
			{
				_playButton.gameObject.SetActive(_isPaused);
				_pauseButton.gameObject.SetActive(!_isPaused);
			}
			else
			{
				_playButton.gameObject.SetActive(true);
				_pauseButton.gameObject.SetActive(false);
			}

			// Each pair shows the button for switching to the other mode.
			_playOnceButton.gameObject.SetActive(_isLooping);
			_loopButton.gameObject.SetActive(!_isLooping);
        }

		/// <summary>
		/// Seconds are truncated, e.g. 75.9 gives 1 minute and 75 % 60 = 15 seconds, shown as
		/// "1:15"; minutes get two digits once they reach 10.
		/// </summary>
		private string FormatTimeString(double time)
		{
			if (time < 0d)
			{
				time = 0d;
			}

			int minutes = (int)Mathf.Floor((float)time / 60f);
			string minuteString = minutes < 10 ? minutes.ToString("0") : minutes.ToString("00");

			int seconds = (int)time % 60;
			string secondString = seconds.ToString("00");

			return $"{minuteString}:{secondString}";
		}

		/// <summary>
		/// The clip name is preferred, and the state name is used only when the clip name is blank.
		/// </summary>
		private string GetDisplayName(AnimationState state, AnimationClip clip)
		{
			// AnimationState.name is the important one for legacy Animation playback/sampling.
			// AnimationClip.name is the clip asset name.
			if (string.IsNullOrWhiteSpace(clip.name))
				return state.name;

			return clip.name;
		}

		private bool NearEndNotLooping()
		{
			if (_isLooping || _progressBar == null || _progressBar.maxValue <= 0f)
				return false;

			// For example, with a max of 2000 and a value of 1980, the percent is 0.99, so this
			// returns true.
			float percent = _progressBar.value / _progressBar.maxValue;
			return percent >= 0.99f;
		}
    }

	/// <summary>
	/// Holds one dropdown entry: the owning Animation, its state and that state's clip.
	/// </summary>
	internal class AnimListOption
	{
		public Animation Animation;
		public AnimationState State;
		public AnimationClip Clip;
	}
}
