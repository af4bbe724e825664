#region Usings
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DG.Tweening;
using Synergy.StateManager;
using Synergy.SynergyAppState;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
#endregion

namespace Pelberia.Common
{
    /// <summary>
    /// Hover feedback for a main-menu button: on pointer enter it zooms the image and slides a
    /// subtitle in, and on exit or disable it reverses both. On iOS the zoom and subtitle effects
    /// never run.
    /// </summary>
    public class MainMenuButtonEffect : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler
    {
        #region Zoom Effect Fields

        [SerializeField]
        private float _zoomAmount = 10f;

        [SerializeField] private float _zoomDuration = 0.25f;
        [Header("Zoom effect")] [SerializeField] private RectTransform _objectToZoom;
        [SerializeField] private Ease _zoomEaseIn = Ease.InQuart;
        [SerializeField] private Ease _zoomEaseOut = Ease.OutQuart;

        #endregion

        #region Subtitle Effect Fields

        [SerializeField]
        private float _textEffectOffset = 130f;

        [SerializeField] private float _textBackgroundOffset = 60f;
        [SerializeField] private float _textBackgroundOrgValue = 50f;

        [SerializeField] private float _textEffectDuration = 0.25f;
        [Header("Text effect")] [SerializeField] private TMP_Text _subtitleText;
        [SerializeField] private TMP_Text _subtitleTwoText;
        [SerializeField] private Ease _subtitleEaseIn = Ease.InQuart;
        [SerializeField] private Ease _subtitleEaseOut = Ease.OutQuart;
        [SerializeField] private RectTransform _textParent;
        [SerializeField] private RectTransform _textBackgroundRect;
        [SerializeField] private Ease _textParentEaseIn = Ease.InQuart;
        [SerializeField] private Ease _textParentEaseOut = Ease.OutQuart;

        #endregion

        private Button _button;
        private MainMenuButtonData _buttonData;
        /// <summary>
        /// Both flags are set only by InitializeEffect, so before it runs a hover still triggers
        /// the effects.
        /// </summary>
        private bool _onPointerEnterBehaviour = true;
        private bool _onPointerExitBehaviour = true;
        private PlatformState _platformState;
        /// <summary>
        /// Resolved lazily on first use and cached afterwards, so every handler depends on the
        /// PlatformState singleton existing by then.
        /// </summary>
        private PlatformState PlatformState => _platformState ?? (_platformState = SynergyStateManager.GetSingleton<PlatformState>(false));

        private void OnDestroy()
        {
            // Drops any state-manager subscriptions registered for this component so none outlive
            // it.
            SynergyStateManager.ClearAllSubscriptions<MainMenuButtonEffect>(this);
        }

        /// <summary>
        /// Call this before any pointer or disable event reaches the component, because the
        /// handlers read _button without a null check.
        /// </summary>
        public void InitializeEffect(Button button, MainMenuButtonData buttonData)
        {
            _button = button;
            _buttonData = buttonData;
            bool isIOS = PlatformState.IsIOS.Value;
            _onPointerEnterBehaviour = !isIOS;
            _onPointerExitBehaviour = !isIOS;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (!_onPointerEnterBehaviour)
            {
                return;
            }
            // Checked again live, so hover is still suppressed if the iOS flag changes after
            // initialization.
            if (PlatformState.IsIOS.Value)
            {
                return;
            }
            // Both animations are started and not awaited, so a quick exit starts reverse tweens
            // while the forward ones are still running.
            ZoomImage(true);
            FadeText(true);
            if (_subtitleTwoText != null)
            {
                _subtitleTwoText.color = _button.colors.highlightedColor;
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (!_onPointerExitBehaviour)
            {
                return;
            }
            ResetAllEffects();
        }

        private void OnDisable()
        {
            ResetAllEffects();
        }

        /// <summary>
        /// Also runs from OnDisable, so a button hidden while hovered returns to its rest layout
        /// and color.
        /// </summary>
        void ResetAllEffects()
        {
            if (!PlatformState.IsIOS.Value)
            {
                ZoomImage(false);
                FadeText(false);
            }
            if (_subtitleTwoText != null)
            {
                _subtitleTwoText.color = _button.colors.normalColor;
            }
        }

        /// <summary>
        /// Grows the rect by pushing both corners outward, so _zoomAmount 10 makes it 20 units
        /// wider and 20 taller; zooming out puts the corners back at zero offset.
        /// </summary>
        private async Task ZoomImage(bool zoomIn)
        {
            // A non-interactable button neither zooms nor un-zooms, so a button disabled while
            // zoomed stays zoomed.
            if (!_button.interactable)
            {
                return;
            }

            var tweens = new List<Tweener>
            {
                DOTween.To(() => _objectToZoom.offsetMin, offset => _objectToZoom.offsetMin = offset,
                        zoomIn ? new Vector2(-_zoomAmount, -_zoomAmount) : Vector2.zero, _zoomDuration)
                    .SetEase(zoomIn ? _zoomEaseIn : _zoomEaseOut),
                DOTween.To(() => _objectToZoom.offsetMax, offset => _objectToZoom.offsetMax = offset,
                        zoomIn ? new Vector2(_zoomAmount, _zoomAmount) : Vector2.zero, _zoomDuration)
                    .SetEase(zoomIn ? _zoomEaseIn : _zoomEaseOut)
            };

            await WaitForTweens(tweens);
        }

        /// <summary>
        /// Fades the subtitle alpha, moves the text parent up by _textEffectOffset, and stretches
        /// the background's bottom edge down to -_textBackgroundOffset. Fading out restores the
        /// bottom edge to _textBackgroundOrgValue, not to its value before the hover.
        /// </summary>
        private async Task FadeText(bool fadeIn)
        {
            if (!_button.interactable)
            {
                return;
            }

            var tweens = new List<Tweener>
            {
                // Fade Subtitle color
                DOTween.To(() => _subtitleText.color, color => _subtitleText.color = color,
                        fadeIn ? new Color(0.584f, 0.584f, 0.584f, 1) : new Color(0.584f, 0.584f, 0.584f, 0f),
                        _textEffectDuration)
                    .SetEase(fadeIn ? _subtitleEaseIn : _subtitleEaseOut),
                // Change offset of the text parent

                DOTween.To(() => _textParent.offsetMax, offset => _textParent.offsetMax = offset,
                        fadeIn ? new Vector2(0, _textEffectOffset) : Vector2.zero,
                        _textEffectDuration)
                    .SetEase(fadeIn ? _textParentEaseIn : _textParentEaseOut),
                DOTween.To(() => _textParent.offsetMin, offset => _textParent.offsetMin = offset,
                        fadeIn ? new Vector2(0, _textEffectOffset) : Vector2.zero,
                        _textEffectDuration)
                    .SetEase(fadeIn ? _textParentEaseIn : _textParentEaseOut),
                DOTween.To(() => _textBackgroundRect.offsetMin,
                        offset => _textBackgroundRect.offsetMin = offset,
                        fadeIn
                            ? new Vector2(_textBackgroundRect.offsetMin.x, -_textBackgroundOffset)
                            : new Vector2(_textBackgroundRect.offsetMin.x, _textBackgroundOrgValue),
                        _textEffectDuration)
                    .SetEase(fadeIn ? _textParentEaseIn : _textParentEaseOut)
            };

            await WaitForTweens(tweens);
        }

        /// <summary>
        /// Completes once every tween has called OnComplete. An empty list never completes, and a
        /// tween killed before finishing keeps the task pending forever.
        /// </summary>
        private Task WaitForTweens(List<Tweener> tweens)
        {
            var taskCompletionSource = new TaskCompletionSource<bool>();
            int completedTweens = 0;

            Action onComplete = () =>
            {
                completedTweens++;
                if (completedTweens == tweens.Count)
                {
                    taskCompletionSource.SetResult(true);
                }
            };

            foreach (var tween in tweens)
            {
                // Each call to OnComplete replaces any earlier completion callback on that tween.
                tween.OnComplete(() => onComplete());
            }

            return taskCompletionSource.Task;
        }

        /// <summary>
        /// On iOS there is no hover reset, so a press returns the second subtitle to its normal
        /// color.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            if (PlatformState.IsIOS.Value && _subtitleTwoText != null)
            {
                _subtitleTwoText.color = _button.colors.normalColor;
            }
        }
    }
}
