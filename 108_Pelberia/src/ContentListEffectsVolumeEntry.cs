/*
 * Runs one list entry that shows and edits the shared environment audio level held by
 * EnvironmentAudioManager. The entry flips between a normal view and a slider view, fading the
 * slider in or out over 0.1 seconds; desktop opens it on hover and iOS on press. The slider and
 * the mute button write to the manager. The manager's OnVolumeChanged event, subscribed in
 * SetupListEntry and removed in DeleteListEntry, pulls remote changes back into the slider. Icons,
 * colours and the percent text are rebuilt each time from the manager's current values.
 */
using Common.Audio.Scripts;
using DG.Tweening;
using System.Collections.Generic;
using Synergy.SynergyAppState;
using Synergy.StateManager;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using BelvoTo.Utilities;

public class ContentListEffectsVolumeEntry : ContentListBaseEntry
{
    private enum Mode
    {
        Normal,
        VolumeSlider
    }

    [Header("Header Mode")] [SerializeField]
    private GameObject _headerMode;

    [Header("Volume Mode")] [SerializeField]
    private GameObject _volumeModeParent;

    [SerializeField] private GameObject _normalMode;
    [SerializeField] private GameObject _volumeMode;
    [SerializeField] private CanvasGroup _volumeModeCanvasGroup;

    [Header("Volume Slider")] [SerializeField]
    private Slider _slider;

    [SerializeField] private Image _sliderBarImage;
    [SerializeField] private Image _sliderKnobImage;
    [SerializeField] private Color _sliderNormalColor = Color.white;
    [SerializeField] private Color _sliderMutedColor = Color.white;
    [SerializeField] private TMP_Text _volumeText;

    /// <summary>
    /// Ascending percent limits: the first limit that the rounded volume does not exceed picks the
    /// icon at the same index.
    /// </summary>
    [Header("Volume Thresholds")]
    [SerializeField] private List<int> _volumeThresholds;

    [Header("Volume Icons")]
    [SerializeField] private Image _audioImage1;
    [SerializeField] private Image _audioImage2;
    [SerializeField] private Sprite _mutedIcon;
    [SerializeField] private List<Sprite> _audioIcons;

    private Mode _mode;
    private Sequence _volumeModeFadeTween;
    private PlatformState _platformState;

    /// <summary>
    /// The press and hover handlers read _platformState, which is set only after this await
    /// completes.
    /// </summary>
    private async void Start()
    {
        _platformState = await SynergyStateManager.GetSingletonAsync<PlatformState>(this);
    }

    private void OnEnable()
    {
        Reset();
    }

    public void SetupListEntry(bool header = false)
    {
        Reset();

        // A header entry shows only the header object and hides the whole volume area.
        _headerMode.SetActive(header);
        _volumeModeParent.SetActive(!header);
        _normalMode.SetActive(true);
        _volumeMode.SetActive(false);

        SetupCurrentMode();

        // Only remote changes reach this entry through the event, since the manager raises it only
        // for updates from other players.
        EnvironmentAudioManager.Instance.OnVolumeChanged += OnVolumeChanged;
    }

    private void Reset()
    {
        _mode = Mode.Normal;
        _normalMode.SetActive(true);
        _volumeMode.SetActive(false);
    }

    public override void DeleteListEntry()
    {
        EnvironmentAudioManager.Instance.OnVolumeChanged -= OnVolumeChanged;
        
        base.DeleteListEntry();
    }

    public void OnVolumeButtonPressed()
    {
        // The manager applies the toggle and broadcasts it but does not raise OnVolumeChanged for
        // local changes, so the visuals are refreshed here.
        EnvironmentAudioManager.Instance.Muted = !EnvironmentAudioManager.Instance.Muted;
        UpdateVolumeVisuals();
    }

    public void OnListItemPressed()
    {
        // Toggle slider on press on mobile
        if (!_platformState.IsIOS.Value)
        {
            return;
        }

        SwitchVolumeMode(_mode == Mode.VolumeSlider ? Mode.Normal : Mode.VolumeSlider);
    }

    public void OnHoverEnter()
    {
        // Only use hover on computers
        if (_platformState.IsIOS)
        {
            return;
        }

        SwitchVolumeMode(Mode.VolumeSlider);
    }

    public void OnHoverExit()
    {
        // Only use hover on computers
        if (_platformState.IsIOS)
        {
            return;
        }

        SwitchVolumeMode(Mode.Normal);
    }

    public void OnSliderValueChanged(float value)
    {
        // Moving the slider unmutes first, which sends a mute message at once, ahead of the
        // delayed volume message.
        if (EnvironmentAudioManager.Instance.Muted)
        {
            EnvironmentAudioManager.Instance.Muted = false;
        }

        EnvironmentAudioManager.Instance.Volume = _slider.value;
        UpdateVolumeVisuals();
    }

    private void OnVolumeChanged(float volume, bool muted)
    {
        // SetValueWithoutNotify keeps a remote change from calling OnSliderValueChanged and
        // sending the value back out.
        _slider.SetValueWithoutNotify(volume);
        UpdateVolumeVisuals();
    }

    private void SwitchVolumeMode(Mode mode)
    {
        _mode = mode;
        SetupCurrentMode();
    }

    private void SetupCurrentMode()
    {
        // Synced without notifying, so opening or closing the view sends no volume change.
        _slider.SetValueWithoutNotify(EnvironmentAudioManager.Instance.Volume);

        // A running fade is killed so that, after a quick hover in and out, an old fade-out cannot
        // hide the slider once it has reopened.
        _volumeModeFadeTween?.Kill();
        _volumeModeFadeTween = null;

        _normalMode.SetActive(true);

        if (_mode == Mode.VolumeSlider)
        {
            _volumeModeCanvasGroup.alpha = 0f;
            _volumeMode.SetActive(true);

            _volumeModeFadeTween = DOTween.Sequence()
                                          .Append(DOTween.To(() => _volumeModeCanvasGroup.alpha,
                                                             alpha => _volumeModeCanvasGroup.alpha = alpha,
                                                             1f,
                                                             0.1f));
        }
        else
        {
            // The slider view is deactivated only when the fade-out completes; a fade that is
            // killed never runs that step.
            _volumeModeFadeTween = DOTween.Sequence()
                                          .Append(DOTween.To(() => _volumeModeCanvasGroup.alpha,
                                                             alpha => _volumeModeCanvasGroup.alpha = alpha,
                                                             0f,
                                                             0.1f))
                                          .Play()
                                          .OnComplete(() =>
                                          {
                                              _volumeMode.SetActive(false);
                                          });
        }

        UpdateVolumeVisuals();
    }

    private void UpdateVolumeVisuals()
    {
        // Rounded to whole percent, so 0.004 shows as 0 and uses the muted look, matching how the
        // manager silences sources.
        float volume = Mathf.Round(EnvironmentAudioManager.Instance.Volume * 100f);

        if (EnvironmentAudioManager.Instance.Muted || volume <= 0)
        {
            // Show off icons
            _audioImage1.sprite = _mutedIcon;
            _audioImage2.sprite = _mutedIcon;
            _sliderBarImage.color = _sliderMutedColor;
            _sliderKnobImage.color = _sliderMutedColor;
            _volumeText.color = _sliderMutedColor;
        }
        else
        {
            // Starts at the last icon for volumes above every limit. With limits 33 and 66 and
            // three icons, 10 picks icon 0, 50 picks icon 1, and 80 falls through to icon 2.
            int iconIndex = _audioIcons.Count - 1;
            for (int i = 0; i < _volumeThresholds.Count; i++)
            {
                if (volume <= _volumeThresholds[i])
                {
                    iconIndex = i;
                    break;
                }
            }

            _audioImage1.sprite = _audioIcons[iconIndex];
            _audioImage2.sprite = _audioIcons[iconIndex];
            _sliderBarImage.color = _sliderNormalColor;
            _sliderKnobImage.color = _sliderNormalColor;
            _volumeText.color = _sliderNormalColor;
        }

        _volumeText.text = $"{volume:F0}";
    }
}
