/*
 * Drives one list entry that shows and edits the environment's spatial falloff setting held by the
 * EnvironmentSettingsManager singleton. The entry has a normal view and a distance slider view
 * that fades in on top of it; the slider appears on hover on desktop and on tap on iOS, and on
 * desktop it fades out on hover exit. Slider moves write the distance back to the manager, and the
 * manager's OnSettingsChanged event pushes outside changes into the slider. SetupListEntry
 * subscribes to that event and DeleteListEntry unsubscribes, so each setup needs a matching
 * delete. Each change ends in UpdateFalloffVisuals, which picks the icons and colors from the
 * current distance.
 */
using System.Collections.Generic;
using Common.Audio.Scripts;
using Synergy.StateManager;
using Synergy.SynergyAppState;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using BelvoTo.ContentSystem;
using BelvoTo.Utilities;

public class ContentListEnvironmentSpatialFalloffEntry : ContentListBaseEntry
{
    /// <summary>
    /// Which view is shown: Normal alone, or DistanceSlider faded in while the normal view stays
    /// active underneath.
    /// </summary>
    private enum Mode
    {
        Normal,
        DistanceSlider
    }
    
    [Header("General")]
    [SerializeField] private GameObject _normalMode;
    [SerializeField] private GameObject _distanceMode;
    [SerializeField] private CanvasGroup _distanceModeCanvasGroup;
    
    [Header("Slider")]
    [SerializeField] private Slider _slider;
    [SerializeField] private Image _sliderBarImage;
    [SerializeField] private Image _sliderKnobImage;
    [SerializeField] private TMP_Text _distanceText;
    [SerializeField] private Color _sliderNormalColor = Color.white;
    [SerializeField] private Color _sliderMutedColor = Color.white;
    
    /// <summary>
    /// Upper bounds in meters, checked in list order; the position of the first bound the distance
    /// does not exceed picks the sprite at the same position in _distanceIcons, and the last icon
    /// is used when the distance is above every bound.
    /// </summary>
    [Header("Distance Thresholds")]
    [SerializeField] private List<int> _distanceThresholds;

    [Header("Distance Icons")]
    [SerializeField] private Image _distanceImage1;
    [SerializeField] private Image _distanceImage2;
    [SerializeField] private Sprite _offIcon;
    [SerializeField] private List<Sprite> _distanceIcons;
    
    private Mode _mode;
    /// <summary>
    /// The fade that is running, if any; it is killed before a new one starts so two fades never
    /// fight over the canvas group alpha.
    /// </summary>
    private Sequence _distanceModeFadeTween;
    private PlatformState _platformState;

    async void Start()
    {
        // The slider spans 10 to 100 meters, and UpdateFalloffVisuals treats 100 as falloff off.
        _slider.minValue = 10;
        _slider.maxValue = 100;
        // The platform state arrives asynchronously; the tap and hover handlers read it to decide
        // which input opens the slider.
        _platformState = await SynergyStateManager.GetSingletonAsync<PlatformState>(this);
    }
    
    private void OnEnable()
    {
        // Each time the object is enabled the entry returns to the normal view, so a reused entry
        // never opens with the slider showing.
        Reset();
    }

    public void SetupListEntry()
    {
        Reset();
        SetupCurrentMode();
        // This handler stays registered until DeleteListEntry removes it; calling SetupListEntry
        // twice registers it twice.
        MonoSingleton<EnvironmentSettingsManager>.Instance.OnSettingsChanged += OnSettingsChanged;
    }

    private void Reset()
    {
        _mode = Mode.Normal;
        _normalMode.SetActive(true);
        _distanceMode.SetActive(false);
    }

    public override void DeleteListEntry()
    {
        MonoSingleton<EnvironmentSettingsManager>.Instance.OnSettingsChanged -= OnSettingsChanged;
        base.DeleteListEntry();
    }

    public void OnDistanceButtonPressed()
    {
        // Toggles falloff on the manager, then refreshes icons and colors to match.
        MonoSingleton<EnvironmentSettingsManager>.Instance.SpatialFalloffEnabled =
            !MonoSingleton<EnvironmentSettingsManager>.Instance.SpatialFalloffEnabled;
        
        UpdateFalloffVisuals();
    }

    public void OnListItemPressed()
    {
        // When on iOS, the entry is tapped - not hovered - and the falloff slider should appear.
        if (!_platformState.IsIOS.Value)
        {
            return;
        }
        
        SwitchMode(Mode.DistanceSlider);
    }
    
    public void OnHoverEnter()
    {
        // On desktop, the entry is hovered and the falloff slider should appear. On iOS it should appear on tap and thus needs to be here.
        if (_platformState.IsIOS.Value)
        {
            return;
        }
        
        SwitchMode(Mode.DistanceSlider);
    }
    
    public void OnHoverExit()
    {
        // On desktop, the entry is hovered and the falloff slider should disappear on exit. On iOS it disappears automatically after some time and thus needs to be here.
        if (_platformState.IsIOS.Value)
        {
            return;
        }
        
        SwitchMode(Mode.Normal);
    }

    public void OnSliderValueChanged(float value)
    {
        // Moving the slider turns falloff back on if it was off, so a drag always takes effect.
        if (!MonoSingleton<EnvironmentSettingsManager>.Instance.SpatialFalloffEnabled)
        {
            MonoSingleton<EnvironmentSettingsManager>.Instance.SpatialFalloffEnabled = true;
        }
        
        MonoSingleton<EnvironmentSettingsManager>.Instance.SpatialFalloffDistance = _slider.value;

        UpdateFalloffVisuals();
    }

    private void OnSettingsChanged(EnvironmentSettings environmentSettings)
    {
        // SetValueWithoutNotify keeps the slider from firing OnSliderValueChanged, which would
        // write the same value back to the manager.
        _slider.SetValueWithoutNotify(environmentSettings.SpatialFalloffDistance);
        UpdateFalloffVisuals();
    }
    
    private void SwitchMode(Mode mode)
    {
        _mode = mode;
        SetupCurrentMode();
    }

    private void SetupCurrentMode()
    {
        // Syncs the slider with the manager before the slider view may become visible.
        _slider.SetValueWithoutNotify(MonoSingleton<EnvironmentSettingsManager>.Instance.SpatialFalloffDistance);
        // Kill(false) stops the fade without jumping to its end, so the OnComplete of a pending
        // fade-out does not hide a slider that is being shown again.
        _distanceModeFadeTween?.Kill(false);
        _distanceModeFadeTween = null;
        
        // The normal view stays active in both modes; only the distance view is faded in or out.
        _normalMode.SetActive(true);
        
        if (_mode == Mode.DistanceSlider)
        {
            // Starts fully transparent and fades the distance view to alpha 1 over 0.1 seconds.
            _distanceModeCanvasGroup.alpha = 0;
            _distanceMode.SetActive(true);
            _distanceModeFadeTween = DOTween.Sequence().Append(DOTween.To(
                () => _distanceModeCanvasGroup.alpha,
                alpha => _distanceModeCanvasGroup.alpha = alpha, 1,
                0.1f));
        }
        else
        {
            // Fades the distance view to alpha 0 over 0.1 seconds and deactivates it only when the
            // fade completes.
            _distanceModeFadeTween = DOTween.Sequence()
                .Append(DOTween.To(
                    () => _distanceModeCanvasGroup.alpha,
                    alpha => _distanceModeCanvasGroup.alpha = alpha, 0,
                    0.1f))
                .Play()
                .OnComplete(() => { _distanceMode.SetActive(false); });
        }
        
        UpdateFalloffVisuals();
    }

    private void UpdateFalloffVisuals()
    {
        // Disabled falloff, or a distance at the 100 meter slider maximum, shows the off icon and
        // muted colors on the bar, knob and text.
        if (!MonoSingleton<EnvironmentSettingsManager>.Instance.SpatialFalloffEnabled || MonoSingleton<EnvironmentSettingsManager>.Instance.SpatialFalloffDistance >= 100)
        {
            _distanceImage1.sprite = _offIcon;
            _distanceImage2.sprite = _offIcon;
            _sliderBarImage.color = _sliderMutedColor;
            _sliderKnobImage.color = _sliderMutedColor;
            _distanceText.color = _sliderMutedColor;
        }
        else
        {
            // Fallback is the last icon. With thresholds 25, 50, 75 and four icons, a distance of
            // 40 first fits under 50 at position 1, so icon 1 is used; a distance of 90 fits under
            // none and keeps icon 3.
            int index = _distanceIcons.Count - 1;
            for (int i = 0; i < _distanceThresholds.Count; i++)
            {
                if (MonoSingleton<EnvironmentSettingsManager>.Instance.SpatialFalloffDistance <= _distanceThresholds[i])
                {
                    index = i;
                    break;
                }
            }
        
            _distanceImage1.sprite = _distanceIcons[index];
            _distanceImage2.sprite = _distanceIcons[index];
            _sliderBarImage.color = _sliderNormalColor;
            _sliderKnobImage.color = _sliderNormalColor;
            _distanceText.color = _sliderNormalColor;
        }    
        // The label is written in both branches, rounded to whole meters: 37.6 shows as "38m".
        _distanceText.text = $"{MonoSingleton<EnvironmentSettingsManager>.Instance.SpatialFalloffDistance:F0}m";
    }
}
