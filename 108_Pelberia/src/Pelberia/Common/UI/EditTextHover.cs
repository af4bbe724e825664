/*
 * Shows an edit cue (an icon, an extra raycast target and underlined texts) while the pointer is
 * over the element, but only while SetActive(true) has been called. Hover state is tracked on its
 * own, so enabling while the pointer is already inside shows the cue at once, and disabling hides
 * it even during a hover.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Pelberia.Common.UI
{
    public class EditTextHover : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private TMP_Text[] _texts;
        [SerializeField] private Image _icon;
        [SerializeField] private Image _extraRaycastTarget;
        [SerializeField] private TMP_InputField _inputField;

        private bool _enabled;
        private bool _hovering;

        public void OnPointerEnter(PointerEventData eventData)
        {
            _hovering = true;
            if (_enabled)
            {
                ShowHover();
            }
        }

        private void ShowHover()
        {
            _icon.enabled = true;
            _extraRaycastTarget.enabled = true;
            foreach (var text in _texts)
            {
                // Adds underline with a bitwise OR, keeping the text's other styles.
                text.fontStyle |= FontStyles.Underline;
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            _hovering = false;
            // Pointer exit hides the cue whether or not the cue is enabled.
            HideHover();
        }

        private void HideHover()
        {
            _icon.enabled = false;
            _extraRaycastTarget.enabled = false;
            foreach (var text in _texts)
            {
                // Clears only the underline bit.
                text.fontStyle &= ~FontStyles.Underline;
            }
        }

        /// <summary>
        /// This sets the enabled flag only; it does not change the GameObject's active state.
        /// </summary>
        public void SetActive(bool state)
        {
            _enabled = state;
            if (_enabled && _hovering)
            {
                ShowHover();
                return;
            }
            HideHover();
        }
    }
}
