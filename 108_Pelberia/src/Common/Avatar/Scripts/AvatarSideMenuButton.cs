/*
 * Switches a side-menu button between a selected and a deselected icon and background. On iOS it
 * also keeps the button from tinting on hover or press while selected. Awake fetches the platform
 * state asynchronously and then shows the deselected look. The first selection records the
 * button's original highlight and pressed colours, and deselecting restores them.
 */
using Synergy.StateManager;
using Synergy.SynergyAppState;
using UnityEngine;
using UnityEngine.UI;
using Vuplex.WebView;

namespace Common.Avatar.Scripts
{
    public class AvatarSideMenuButton : MonoBehaviour
    {
        [SerializeField] Image _image = null;

        [SerializeField] Sprite _selectedIcon = null;
        [SerializeField] Sprite _deselectIcon = null;
        [SerializeField] Button _button;

        [SerializeField] GameObject _backgroundImage = null;

        PlatformState _platformState;
        Color _originalHighlightColor;
        Color _originalPressedColor;

        /// <summary>
        /// As an async void method, Awake calls Deselect only after the platform state has
        /// resolved.
        /// </summary>
        async void Awake()
        {
            _platformState = await SynergyStateManager.GetSingletonAsync<PlatformState>(this);
            Deselect();
        }

        public Button GetButton()
        {
            return _button;
        }
        
        public void Select()
        {
            _image.sprite = _selectedIcon;
            _backgroundImage.SetActive(true);
            ApplyIosSelectBehavior();
        }

        private void ApplyIosSelectBehavior()
        {
            // The null check covers Select being called before Awake's await has finished.
            if (_platformState == null || _platformState.IsIOS.Value == false)
            {
                return;
            }

            var colors = _button.colors;
            // Recorded only once, so later Select calls do not overwrite the originals with the
            // normal colour set below.
            if (_originalHighlightColor == default)
            {
                _originalHighlightColor = colors.highlightedColor;
            }

            if (_originalPressedColor == default)
            {
                _originalPressedColor = colors.pressedColor;
            }

            // Copying the normal colour hides the hover and press tint while the button is
            // selected.
            colors.highlightedColor = colors.normalColor;
            colors.pressedColor = colors.normalColor;
            // ColorBlock is a struct, so the changed copy must be assigned back to the button.
            _button.colors = colors;
        }

        public void Deselect()
        {
            _image.sprite = _deselectIcon;
            _backgroundImage.SetActive(false);
            ApplyIosDeselectBehavior();
        }

        private void ApplyIosDeselectBehavior()
        {
            // Nothing is restored off iOS or before any original colour was recorded.
            if (_platformState.IsIOS.Value == false || (_originalHighlightColor == default && _originalPressedColor == default))
            {
                return;
            }

            var colors = _button.colors;
            colors.highlightedColor = _originalHighlightColor;
            colors.pressedColor = _originalPressedColor;
            _button.colors = colors;
        }
    }
}
