/*
 * Shows a preview button with the current color and opens a separately instantiated
 * AvatarColorPicker window when the button is clicked. Start creates the picker from the prefab,
 * finds its picker and hex input components, wires their events and starts it closed. Picker
 * changes update the preview and raise OnColorSelected, and valid hex entries move the picker and
 * raise OnColorSelected. The window is closed on a left click outside its rect or on disable, and
 * the picker's OnWindowClosed event raises OnVisibleChanged with false and the picker's color.
 * OnDestroy unhooks the listeners and destroys the instantiated picker.
 */
using global::Common.Avatar.Scripts;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using System;

namespace Pelberia.Common.JsonEditor
{
    public class DisplayColorPicker : MonoBehaviour
    {
        public UnityEvent<Color> OnColorSelected;

        [SerializeField] private Button _colorPreviewButton;
        [SerializeField] private Image _colorPreviewImage;
        [SerializeField] private GameObject _colorPickerPrefab;

        /// <summary>
        /// Instance created in Start from _colorPickerPrefab; this component owns it and destroys
        /// it in OnDestroy.
        /// </summary>
        private GameObject _colorPickerObj;
        private RectTransform _colorPickerRect;
        private AvatarColorPicker _colorPicker;
        private TMP_InputField _hexadecimalInputField;
        
        public event Action<bool, Color> OnVisibleChanged; 

        private void OnEnable()
        {
            _colorPreviewButton.onClick.AddListener(OnColorPreviewClicked);
        }

        private void OnDisable()
        {
            // The null-conditional calls in SetPickerWindowVisible let this run when Start has not
            // run yet or stopped early.
            SetPickerWindowVisible(false);
            _colorPreviewButton.onClick.RemoveListener(OnColorPreviewClicked);
        }

        private void Start()
        {
            // Instantiated without a parent. If either component lookup fails, Start returns early
            // and the rest of the wiring, including the rect used by Update, is skipped.
            _colorPickerObj = Instantiate(_colorPickerPrefab);
            _colorPicker = _colorPickerObj.GetComponentInChildren<AvatarColorPicker>();
            if (_colorPicker == null)
            {
                Debug.LogError("No AvatarColorPicker component found on ColorPickerPrefab.");
                return;
            }
            _hexadecimalInputField = _colorPickerObj.GetComponentInChildren<TMP_InputField>();
            if (_hexadecimalInputField == null)
            {
                Debug.LogError("No Hexadecimal input field component found on ColorPickerPrefab.");
                return;
            }
            _hexadecimalInputField.onSubmit.AddListener(OnHexadecimalInputFieldSubmitted);
            _hexadecimalInputField.onDeselect.AddListener(OnHexadecimalInputFieldSubmitted);

            // The rect of the picker's parent is what Update tests clicks against.
            _colorPickerRect = _colorPicker.GetParent().GetComponent<RectTransform>();
            _colorPicker.InitializeColorPicker(0, 1);
            _colorPicker.SetRelativeTransform(transform);
            _colorPicker.ColorModified += ColorPickerOnColorModified;
            _colorPicker.SetOpenState(false);

            _colorPicker.OnWindowClosed += OnWindowClosed;
        }

        private void ColorPickerOnColorModified(Color color)
        {
            SetPreviewButtonColor(color);
            Debug.Log("OnColorPickerColorChange " + color.ToString());
            OnColorSelected?.Invoke(color);
        }

        private void OnDestroy()
        {
            if (_colorPicker != null)
                _colorPicker.OnWindowClosed -= OnWindowClosed;
            
            if (_colorPickerObj == null)
                return;

            if (_hexadecimalInputField != null)
            {
                _hexadecimalInputField.onSubmit.RemoveListener(OnHexadecimalInputFieldSubmitted);
                _hexadecimalInputField.onDeselect.RemoveListener(OnHexadecimalInputFieldSubmitted);
            }
            
            if (_colorPicker != null)
                _colorPicker.ColorModified -= ColorPickerOnColorModified;
            Destroy(_colorPickerObj);
            _colorPickerObj = null;
        }

        private void Update()
        {
            if (_colorPickerObj == null || _colorPicker == null || !_colorPicker.gameObject.activeInHierarchy)
                return;

            // Any left-button press outside the picker rect closes the window; the check runs only
            // while the picker is active in the hierarchy.
            if (Input.GetMouseButtonDown(0))
            {
                Vector3 mousePos = Input.mousePosition;
                if (!RectTransformUtility.RectangleContainsScreenPoint(_colorPickerRect, mousePos))
                {
                    SetPickerWindowVisible(false);
                }
            }
        }

        public void SetPreviewButtonColor(Color previewColor)
        {
            _colorPreviewImage.color = previewColor;

            UpdateColorPickerIconColor(previewColor);
            SetHexadecimalColorText(previewColor);
        }

        private void SetHexadecimalColorText(Color color)
        {
            // Set without raising the field's value-changed event. ToHtmlStringRGBA writes eight
            // hex digits with no leading '#'.
            _hexadecimalInputField?.SetTextWithoutNotify(ColorUtility.ToHtmlStringRGBA(color));
        }

        private void UpdateColorPickerIconColor(Color previewColor)
        {
            // Chooses a contrasting icon color: an average of r, g and b below 0.6 with alpha
            // above 0.4 gives white, and anything else gives black. Example: (0.2, 0.3, 0.4, 1)
            // averages 0.3 with alpha 1, so the icon is white.
            var perceivedR = previewColor.r + previewColor.g + previewColor.b;
            var pickerColor = perceivedR / 3 < 0.6f && previewColor.a > 0.4f ? Color.white : Color.black;
            // Hover and press states step toward grey: white gives 0.8 and 0.6, black gives 0.2
            // and 0.4.
            var flareMod = pickerColor == Color.white ? -1 : 1;
            _colorPreviewButton.colors = new ColorBlock()
            {
                normalColor = pickerColor,
                highlightedColor = new Color(pickerColor.r + flareMod * 0.2f, pickerColor.g + flareMod * 0.2f, pickerColor.b + flareMod * 0.2f, 1),
                pressedColor = new Color(pickerColor.r + flareMod * 0.4f, pickerColor.g + flareMod * 0.4f, pickerColor.b + flareMod * 0.4f, 1),
                selectedColor = pickerColor,
                disabledColor = pickerColor,
                colorMultiplier = 1
            };
        }

        public void SetPreviewButtonVisible(bool visible)
        {
            _colorPreviewButton.gameObject.SetActive(visible);
        }

        private void SetPickerWindowVisible(bool visible)
        {
            // Syncs the picker to the preview color whenever it is opened or closed.
            _colorPicker?.SetOpenState(visible);
            _colorPicker?.SetColor(_colorPreviewImage.color);
        }

        private void OnWindowClosed()
        {
            // Reports the picker's current color so the listener can commit it.
            OnVisibleChanged?.Invoke(false, _colorPicker.GetColor());
        }

        private void OnColorPreviewClicked()
        {
            SetPickerWindowVisible(true);
        }

        private void OnHexadecimalInputFieldSubmitted(string value)
        {
            //sanitize input
            value = value.Replace(" ", "").Trim('#');

            // Spaces and any leading or trailing '#' are removed and a single '#' is put back, so
            // '# ff 00 00' is parsed as '#ff0000'.
            if (ColorUtility.TryParseHtmlString("#" + value, out var colorout))
            {
                // A valid entry moves the picker to that color and raises OnColorSelected
                // directly.
                _colorPicker.SetColor(colorout);
                OnColorSelected?.Invoke(colorout);
                return;
            }

            // An invalid entry restores the text from the picker's current color.
            SetHexadecimalColorText(_colorPicker.GetColor());
        }
    }
}
