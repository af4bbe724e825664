using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using TMPro;

using Pelberia.Common.UI;

using BelvoTo.UnityUtil;

namespace Pelberia.Common.JsonEditor
{
    /// <summary>
    /// A custom input field that can show derived display text in its placeholder and grows to fit its text.
    /// </summary>
    public class LabelInputField : MonoBehaviour
    {
        public TMP_InputField InputField => _inputField;

        [SerializeField]
        private TMP_InputField _inputField;

        [SerializeField]
        private TMP_Text _placeholder;

        [SerializeField]
        private GameObject _dragHandle;

        [SerializeField]
        private EditTextHover _editTextHover;

        [SerializeField]
        private LayoutElement _minWidthLayoutElement;

        /// <summary>
        /// Extra width in pixels added to the measured text width, to leave room for padding and
        /// controls.
        /// </summary>
        private const float _buffer = 80;

        private Color _initialPlaceholderColor;
        private FontStyles _initialPlaceholderFontStyles;
        private float _initialMinWidth;

        /// <summary>
        /// A displayed placeholder text to fill the input field when the value is empty.
        /// </summary>
        private string _derivedDisplayText;

        private bool _wasEditing;

        private void Awake()
        {
            // The starting style is saved so it can be put back after derived text has been shown
            // in the text's own style.
            _initialPlaceholderColor = _placeholder.color;
            _initialPlaceholderFontStyles = _placeholder.fontStyle;

            if (_minWidthLayoutElement != null)
            {
                // The minimum width from the layout stays the lower limit. Without a layout
                // element, resizing is turned off.
                _initialMinWidth = _minWidthLayoutElement.minWidth;
            }

            _inputField.onValueChanged.AddListener(OnTextChanged);
            _inputField.onEndEdit.AddListener(OnEndEdit);
        }

        private void OnPointerEnter(PointerEventData eventdata)
        {
        }

        private void OnEndEdit(string arg0)
        {
            // Scrolls the text back to its start after editing, so a long value shows its
            // beginning.
            _inputField.MoveTextStartSynergy();
        }

        private void OnDestroy()
        {
            _inputField.onValueChanged.RemoveListener(OnTextChanged);
            _inputField.onEndEdit.RemoveListener(OnEndEdit);
        }

        private void Update()
        {
            // No event is raised when focus changes, so it is polled here. The refresh runs only
            // on the frame where focus flips.
            if (_wasEditing != _inputField.isFocused)
            {
                _wasEditing = _inputField.isFocused;
                RefreshInputField();
            }
        }

        /// <summary>
        /// Sets the input field with/without a placeholder 
        /// </summary>
        /// <param name="text">Text to be displayed in the input field</param>
        /// <param name="placeholder">Default text displayed in the input field</param>
        /// <param name="derivedDisplayText">Displayed text in the input field but not actually a value</param>
        public void SetText(string text, string placeholder, string derivedDisplayText = null)
        {
            _derivedDisplayText = derivedDisplayText;
            _inputField.text = text;
            // Derived text takes the placeholder's place. It shows only while the field's text is
            // empty and is never written into the value.
            _placeholder.text = string.IsNullOrWhiteSpace(derivedDisplayText)
                ? placeholder
                : derivedDisplayText;
            RefreshInputField();
        }

        /// <summary>
        /// Sets the interactable state of the input field for when the selection is hovered in grouping / selection mode.
        /// </summary>
        /// <param name="state">Whether the input field is interactable</param>
        public void SetActive(bool state)
        {
            _inputField.interactable = state;
            _dragHandle.SetActive(!state);
            // The null-conditional is a plain reference check on a Unity object. A destroyed but
            // not null component would still be called.
            _editTextHover?.SetActive(state);
            UpdateMinWidth();
        }

        private void OnTextChanged(string value)
        {
            RefreshInputField();
        }

        private void RefreshInputField()
        {
            UpdatePlaceholderStyle();
            UpdateMinWidth();
        }

        private void UpdatePlaceholderStyle()
        {
            // When not focused, derived text is drawn in the same style as real text, so it reads
            // as the value. When focused, it goes back to looking like a placeholder.
            if (!string.IsNullOrWhiteSpace(_derivedDisplayText) && !_inputField.isFocused)
            {
                _placeholder.color = _inputField.textComponent.color;
                _placeholder.fontStyle = _inputField.textComponent.fontStyle;
            }
            else
            {
                _placeholder.color = _initialPlaceholderColor;
                _placeholder.fontStyle = _initialPlaceholderFontStyles;
            }
        }

        private void UpdateMinWidth()
        {
            if (_minWidthLayoutElement == null)
            {
                return;
            }

            // The width is measured from whichever text is visible, which is the placeholder when
            // the field is empty.
            TMP_Text textComponent = !string.IsNullOrEmpty(_inputField.text) ? _inputField.textComponent : _placeholder;
            Vector2 textBounds = textComponent.GetPreferredValues(textComponent.text);

            // The preferred width is set, not the minimum, and it never goes below the layout's
            // starting minimum. For example, with a start of 120 and text measuring 30, the result
            // is max(120, 110) = 120.
            _minWidthLayoutElement.preferredWidth = Mathf.Max(_initialMinWidth, textBounds.x + _buffer);
        }
    }
}
