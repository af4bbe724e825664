/*
 * Turns horizontal mouse drags over a number input field into value changes, like a scrub slider.
 * SetupToTracker reads whole-number mode, range and step size from the field's tracker, then
 * parses the current text. A pointer down re-parses the text and starts a drag. Each drag event
 * adds mouse movement times sensitivity, clamps and rounds as needed, rewrites the text and raises
 * OnValueUpdateEvent. Update notices the button release, ends the drag, can write the value to the
 * tracker and raises OnValueSubmitEvent.
 */
using System;
using System.ComponentModel;
using System.Globalization;

using UnityEngine;
using UnityEngine.EventSystems;

using TMPro;

using BelvoTo.ContentSystem.DataManagement;

namespace Pelberia.Common.JsonEditor
{
    public class DisplayNumberValueSlider : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerEnterHandler, IPointerExitHandler
    {
        public event Action<float> OnValueUpdateEvent;
        public event Action<float> OnValueSubmitEvent;

        [SerializeField]
        private TMP_InputField _numberInputField;

        [SerializeField]
        private DisplayBase _displayFieldReference;

        [SerializeField]
        private Texture2D _cursorTexture;

        [SerializeField]
        private bool _setFieldReferenceValueDirectly = true;

        [SerializeField]
        private GameObject _optionalIcon;

        [SerializeField]
        private float _baseSensitivity = 0.1f; // x increase in value per x10px on screen
        /// <summary>
        /// Shift multiplies by 5 and Alt by 0.25, and Shift wins when both are held; with base 0.1
        /// and factor 1, a 10px drag adds 1 normally, 5 with Shift and 0.25 with Alt.
        /// </summary>
        private float _sensitivity => _baseSensitivity * _sensitivityFactor * (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift) ? 5 : Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt) ? 0.25f : 1);

        private bool _hasRange;
        /// <summary>
        /// These limits are applied only when _hasRange is true; otherwise dragged values are never
        /// clamped.
        /// </summary>
        private float _minValue = -99999.99f;
        private float _maxValue = 99999.99f;
        private float _changeValue = 0.01f;

        private readonly Vector2 _cursorIconOffset = new Vector2(16, 16);

        private bool _isDragging, _isHovering;
        private float _lastMouseX;
        
        /// <summary>
        /// _currentValue is the shown value, while _currentFloatValue keeps the unrounded drag
        /// total so rounding loses no movement: in whole-number mode, steps of +0.3 give totals
        /// 0.3, 0.6, 0.9 and shown values 0, 1, 1.
        /// </summary>
        private float _currentValue;
        private float _currentFloatValue;
        
        private float _sensitivityFactor = 1f;

        private bool _wholeNumbers;

        public void SetupToTracker()
        {
            if (!CheckValid())
            {
                return;
            }

            _wholeNumbers = _numberInputField.contentType == TMP_InputField.ContentType.IntegerNumber;

            TypeInstanceTracker tracker = _displayFieldReference?.Tracker;
            if (tracker != null)
            {
                if (tracker.DisplayType == typeof(int) || tracker.DisplayType == typeof(long))
                {
                    _wholeNumbers = true;
                }

                _hasRange = tracker.CustomAttributes.HasRange;
                if (_hasRange)
                {
                    _minValue = tracker.CustomAttributes.RangeMin;
                    _maxValue = tracker.CustomAttributes.RangeMax;
                    _changeValue = tracker.CustomAttributes.RangeSensitivity;
                }

                // A ranged field scales drag speed by its own step size; SetSensitivityFactor can
                // replace this until the next setup.
                _sensitivityFactor = _hasRange ? _changeValue : 1;
            }

            TryParseCurrentValue();
        }

        private bool CheckValid()
        {
            // Check for null input field or no ValueType
            if (_numberInputField == null ||
                (_displayFieldReference != null &&
                 (_displayFieldReference.Tracker.DisplayType == typeof(string) ||
                  _displayFieldReference.Tracker.CustomAttributes.ReadOnly)))
            {
                // Once disabled, Unity stops calling Update, so only a later SetupToTracker call
                // can enable the component again.
                enabled = false;

                if (_optionalIcon != null)
                {
                    _optionalIcon.SetActive(false);
                }

                return false;
            }

            if (_optionalIcon != null)
            {
                _optionalIcon.SetActive(true);
            }

            enabled = true;
            return true;
        }

        private void Update()
        {
            if (!CheckValid())
            {
                return;
            }

            // Release is found by polling the left button each frame, so it is caught even when
            // the pointer has left the element.
            if (_isDragging && !Input.GetMouseButton(0))
            {
                _isDragging = false;
                
                // If the pointer is still over the element the drag cursor stays; OnPointerExit
                // skipped the reset while dragging, so it is done here.
                if (!_isHovering)
                {
                    Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
                }

                UpdateCurrentValue();

                if (_displayFieldReference != null && _setFieldReferenceValueDirectly)
                {
                    _displayFieldReference.Tracker.RecordAndPerformSetAction(_currentValue);
                }

                OnValueSubmitEvent?.Invoke(_currentValue);
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (_numberInputField == null ||
                (_displayFieldReference != null && _displayFieldReference.Tracker.ValueType == typeof(string)))
            {
                return;
            }

            TryParseCurrentValue();

            // Without the threshold, OnDrag fires from the first pixel of movement, so small drags
            // are not lost.
            eventData.useDragThreshold = false;

            _isDragging = true;

            _lastMouseX = eventData.position.x;

            eventData.Use();
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (!_isDragging)
            {
                return;
            }

            // The delta is measured from the previous event, so a modifier key pressed mid-drag
            // changes only later movement.
            float deltaMouseX = (eventData.position.x - _lastMouseX);
            
            _lastMouseX = eventData.position.x;

            float difference = deltaMouseX * _sensitivity;
            
            _currentValue += difference;
            _currentFloatValue += difference;

            UpdateCurrentValue();
            
            eventData.Use();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            _isHovering = true;
            
            if (_cursorTexture == null)
            {
                return;
            }

            Cursor.SetCursor(_cursorTexture, _cursorIconOffset, CursorMode.Auto );
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            _isHovering = false;

            // The custom cursor stays during a drag; Update restores the default cursor on
            // release.
            if (_isDragging)
            {
                return;
            }

            Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto );
        }

        public void SetSensitivityFactor(float sensitivityFactor)
        {
            _sensitivityFactor = sensitivityFactor;
        }

        /// <summary>
        /// Empty or unparsable text resets the value to 0 and writes "0" back; invariant culture
        /// means only '.' works as a decimal point.
        /// </summary>
        private void TryParseCurrentValue()
        {
            float parsedValue = 0;
            if (string.IsNullOrWhiteSpace(_numberInputField.text))
            {
                _currentValue = 0;
                _numberInputField.text = "0";
            }
            else if (!float.TryParse(_numberInputField.text, NumberStyles.Float, CultureInfo.InvariantCulture,
                out parsedValue))
            {
                _currentValue = 0;
                _numberInputField.text = "0";
                Debug.LogWarning($"{nameof(DisplayNumberValueSlider)}: Could not parse the value in the input field", this);
            }
            else
            {
                _currentValue = parsedValue;
            }

            // Mid-drag the unrounded total is kept; OnPointerDown parses before setting
            // _isDragging, so each drag starts in sync.
            if (!_isDragging)
            {
                _currentFloatValue = _currentValue;
            }
        }
        
        private void UpdateCurrentValue()
        {
            if (_hasRange)
            {
                _currentValue = Mathf.Clamp(_currentValue, _minValue, _maxValue);
                _currentFloatValue = Mathf.Clamp(_currentFloatValue, _minValue, _maxValue);
            }

            // Holding Ctrl rounds a float field for as long as it is held.
            bool applyWholeNumber = _wholeNumbers || 
                                    Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
            if (applyWholeNumber)
            {
                _currentValue = Mathf.Round(_currentFloatValue);
            }
            else
            {
                // Keeping the total equal to the shown value lets a later Ctrl press round from
                // the current value.
                _currentFloatValue = _currentValue;
            }

            // The long cast covers the range of long fields. Float text is shown to 5 digits of
            // precision.
            _numberInputField.text = applyWholeNumber ? ((long)_currentValue).ToString(CultureInfo.InvariantCulture) : 
                InputLimiter.FloatToPrecision(_currentValue, 5);

            // Raised on every drag step and once more on release, before OnValueSubmitEvent.
            OnValueUpdateEvent?.Invoke(_currentValue);
        }
    }
}
