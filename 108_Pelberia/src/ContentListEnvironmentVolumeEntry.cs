/*
 * Shows and edits the environment audio volume and mute state held by EnvironmentSettingsManager.
 * It has two visual layers: the normal layer is always on, and a slider layer fades in over it.
 * The slider layer opens on hover on most platforms and on tap on iOS, and it fades out on hover
 * exit. SetupListEntry syncs the slider, builds the current mode and subscribes to outside setting
 * changes, and DeleteListEntry removes that subscription. Every change, whether from the button,
 * the slider or outside, ends in UpdateVolumeVisuals, which redraws the icons, colors and
 * percentage text from the manager's values.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Synergy.SynergyAppState;
using BelvoTo.ContentSystem;
using System.Collections.Generic;
using BelvoTo.Utilities;
using Common.Audio.Scripts;
using System;
using Common.CVI;
using Synergy.StateManager;

public class ContentListEnvironmentVolumeEntry : ContentListBaseEntry
{
    /// <summary>
    /// Slider mode shows slider by hovering over entry. Normal mode only shows the volume value without the slider
    /// </summary>
    private enum Mode { Normal, VolumeSlider }

    [Header("General")]
    [SerializeField] private GameObject _normalMode = default;
    [SerializeField] private GameObject _sliderMode = default;
    [SerializeField] private CanvasGroup _sliderModeCanvasGroup = default;
    [Header("Slider")]
    [SerializeField] private Slider _slider = default;
    [SerializeField] private Image _sliderBarImage = default;
    [SerializeField] private Image _sliderKnobImage = default;
    [SerializeField] private Color _sliderNormalColor = Color.white;
    [SerializeField] private Color _sliderMutedColor = Color.white;
    [SerializeField] private TMP_Text _volumeText = default;
    [Header("Volume Thresholds")]
    [SerializeField] private List<int> _volumeThresholds = default;
    [Header("Volume Icons")]
    [SerializeField] private Image _audioImage1 = default;
    [SerializeField] private Image _audioImage2 = default;
    [SerializeField] private Sprite _mutedIcon = default;
    [SerializeField] private List<Sprite> _audioIcons = default;

    /// <summary>
    /// Which layer is wanted; Reset and SwitchMode set it, and SetupCurrentMode acts on it.
    /// </summary>
    private Mode _mode;
    /// <summary>
    /// The running fade of the slider layer, kept so that the next mode switch can kill it first.
    /// </summary>
    private Sequence _volumeModeFadeTween;
    private PlatformState _platformState;

    private async void Start()
    {
        // Filled asynchronously; the hover and tap handlers read IsIOS from it.
        _platformState = await SynergyStateManager.GetSingletonAsync<PlatformState>(this);
    }

    private void OnEnable()
    {
        // Each time the object is enabled, the slider layer is hidden at once, without a fade.
        Reset();
    }

    public void SetupListEntry()
    {
        Reset();
        SetupCurrentMode();

        EnvironmentSettingsManager.Instance.OnSettingsChanged += OnSettingsChanged;
    }

    private void Reset()
    {
        _mode = Mode.Normal;
        _normalMode.SetActive(true);
        _sliderMode.SetActive(false);
    }

    public override void DeleteListEntry()
    {
        EnvironmentSettingsManager.Instance.OnSettingsChanged -= OnSettingsChanged;

        base.DeleteListEntry();
    }

    public void OnVolumeButtonPressed()
    {
        // Toggling mute leaves the stored volume untouched, so unmuting restores the previous
        // level.
        EnvironmentSettingsManager.Instance.EnvironmentAudioMuted = !EnvironmentSettingsManager.Instance.EnvironmentAudioMuted;

        UpdateVolumeVisuals();
    }

    public void OnListItemPressed()
    {
        // On iOS a tap opens the slider because there is no hover; the hover handlers below return
        // early there instead.
        if (!_platformState.IsIOS.Value)
            return;

        SwitchMode(Mode.VolumeSlider);
    }

    public void OnHoverEnter()
    {
        if (_platformState.IsIOS.Value)
            return;

        SwitchMode(Mode.VolumeSlider);
    }

    public void OnHoverExit()
    {
        if (_platformState.IsIOS.Value)
            return;

        SwitchMode(Mode.Normal);
    }

    public void OnSliderValueChanged(float value)
    {
        // Dragging the slider always unmutes, so the new level is heard at once.
        if (EnvironmentSettingsManager.Instance.EnvironmentAudioMuted)
        {
            EnvironmentSettingsManager.Instance.EnvironmentAudioMuted = false;
        }

        EnvironmentSettingsManager.Instance.EnvironmentAudioVolume = _slider.value;

        UpdateVolumeVisuals();
    }

    /// <summary>
    /// Apply module settings, if changed from outside the module
    /// </summary>
    private void OnSettingsChanged(EnvironmentSettings environmentSettings)
    {
        // SetValueWithoutNotify keeps this from firing OnSliderValueChanged, which would write the
        // value straight back into the manager.
        _slider.SetValueWithoutNotify(environmentSettings.EnvironmentAudioVolume);

        UpdateVolumeVisuals();
    }

    private void SwitchMode(Mode mode)
    {
        _mode = mode;

        SetupCurrentMode();
    }

    private void SetupCurrentMode()
    {
        _slider.SetValueWithoutNotify(EnvironmentSettingsManager.Instance.EnvironmentAudioVolume);

        // abort other tweens
        _volumeModeFadeTween?.Kill(false);
        _volumeModeFadeTween = null;

        _normalMode.SetActive(true);

        if (_mode == Mode.VolumeSlider)
        {
            // Alpha starts at 0 so the layer fades in from hidden over 0.1 seconds.
            _sliderModeCanvasGroup.alpha = 0;
            _sliderMode.SetActive(true);

            _volumeModeFadeTween = DOTween.Sequence()
                .Append(DOTween.To(() => _sliderModeCanvasGroup.alpha, alpha => _sliderModeCanvasGroup.alpha = alpha, 1, 0.1f));
        }
        else
        {
            // The slider layer stays active until the fade to 0 finishes, and only then is it
            // deactivated.
            _volumeModeFadeTween = DOTween.Sequence()
                .Append(DOTween.To(() => _sliderModeCanvasGroup.alpha, alpha => _sliderModeCanvasGroup.alpha = alpha, 0, 0.1f))
                .Play()
                .OnComplete(() => _sliderMode.SetActive(false));
        }

        UpdateVolumeVisuals();
    }

    private void UpdateVolumeVisuals()
    {
        // A volume between 0 and 1 becomes a whole percentage: 0.347 gives 34.7, which rounds to
        // 35.
        var volume = Mathf.Round(EnvironmentSettingsManager.Instance.EnvironmentAudioVolume * 100);

        // Muted audio, or a level that rounds to 0 (0.004 gives 0.4, which rounds to 0), shows the
        // muted icon and color, while the text still shows the number.
        if (EnvironmentSettingsManager.Instance.EnvironmentAudioMuted || volume <= 0)
        {
            _audioImage1.sprite = _mutedIcon;
            _audioImage2.sprite = _mutedIcon;

            _sliderBarImage.color = _sliderMutedColor;
            _sliderKnobImage.color = _sliderMutedColor;
            _volumeText.color = _sliderMutedColor;
        }
        else
        {
            // Picks the first threshold the percentage does not exceed: with thresholds 33 and 66,
            // a value of 35 gives index 1, and above every threshold the last icon is used.
            var iconIndex = _audioIcons.Count - 1;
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

        _volumeText.text = volume.ToString("F0");
    }
}
