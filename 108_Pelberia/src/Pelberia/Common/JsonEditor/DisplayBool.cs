/*
 * Edits a bool value held by a TypeInstanceTracker through a Toggle and an optional text label.
 * SetTracker reads the tracker's custom attributes into a default, a null rule and two labels,
 * stores the current value and redraws. Changes to the toggle reach OnValueChanged, which writes
 * through the tracker's RecordAndPerformSetAction and redraws. RefreshDisplay hides the toggle
 * when a nullable value is null and the null option is in use. Otherwise it shows the stored
 * value, or the opposite of the default for a null value. TriggerSetOfNewValue writes the
 * configured default, and RefreshToggleState redraws after the base state changes.
 */
using System;
using System.Collections.Generic;
using Pelberia.Common.Procedures;
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 0219

namespace Pelberia.Common.JsonEditor
{
    public class DisplayBool : DisplayBase
    {
        [SerializeField] private Toggle _boolToggle;
        [SerializeField] private TMPro.TMP_Text _boolText;

        /// <summary>
        /// Value captured in SetTracker from the tracker and compared against the toggle state, so
        /// a toggle change that matches it is ignored; a null here never equals a toggle state.
        /// </summary>
        private bool? _lastSetValue;
        private bool _defaultNewValue;
        private bool _nullMeansPrevious;
        private string _trueText;
        private string _falseText;
        /// <summary>
        /// True when the attributes supply bool defaults and null does not mean previous;
        /// RefreshDisplay then never shows the value as null and keeps the base null toggle hidden.
        /// </summary>
        private bool _hideNullOptionAlways;

        public override bool IsTypeSupported(Type type, List<string> parentPrefix)
        {
            if (!base.IsTypeSupported(type, parentPrefix))
                return false;
            return type == typeof(bool);
        }

        protected override void SetupCallbacks()
        {
            base.SetupCallbacks();
            _boolToggle.onValueChanged.AddListener(OnValueChanged);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            _boolToggle.onValueChanged.RemoveListener(OnValueChanged);
        }

        /// <summary>
        /// Listener for the toggle's onValueChanged; the argument is ignored and the state is read
        /// back from the toggle itself.
        /// </summary>
        private void OnValueChanged(bool arg0)
        {
            bool isOn = _boolToggle.isOn;

            if (_tracker == null)
                return;

            if (isOn == _lastSetValue)
                return;
            
            bool? valueToSet = isOn;
            
            // When display and value types differ, choosing the opposite of the default stores
            // null instead, unless null means previous. Example: default true and the user turns
            // the toggle off, so false equals !true and null is recorded.
            if (_tracker.DisplayType != _tracker.ValueType && valueToSet == !_defaultNewValue && !_nullMeansPrevious)
                valueToSet = null;
            
            _tracker.RecordAndPerformSetAction(valueToSet);
            RefreshDisplay();
        }
        
        protected override void SetTracker(TypeInstanceTracker tracker)
        {
            base.SetTracker(tracker);

            var attributes = tracker.CustomAttributes;
            if (attributes.HasBoolDefaults)
            {
                _defaultNewValue = attributes.DefaultNewValue;
                _nullMeansPrevious = attributes.NullMeansPrevious;
                _trueText = attributes.TrueName;
                _falseText = attributes.FalseName;
                // A null that means previous needs the null option, so the option is hidden only
                // when null carries no such meaning.
                _hideNullOptionAlways = !_nullMeansPrevious;
            }
            else
            {
                // Without attributes the new-value default is true, the labels are plain True and
                // False, and the null option stays available.
                _defaultNewValue = true;
                _nullMeansPrevious = false;
                _trueText = "True";
                _falseText = "False";
                _hideNullOptionAlways = false;
            }
            
            if (_tracker.Value != null)
                _lastSetValue = (bool)_tracker.Value;
            else
                _lastSetValue = null;

            RefreshDisplay();
        }

        private void RefreshDisplay()
        {
            // A null is shown as null only for a nullable field whose null option is in use; any
            // other null falls through to the toggle branch.
            bool valueIsNull = _nullable && !_hideNullOptionAlways && _tracker.Value == null;
            if (valueIsNull)
            {
                _boolToggle.gameObject.SetActive(false);
            }
            else
            {
                _boolToggle.gameObject.SetActive(false);
                // A stored bool is shown as it is, while a null shows the opposite of the default.
                // Example: default true with a null value gives an unchecked toggle labelled with
                // the false text.
                bool useTrueState = _tracker.Value is bool val ? val : !_defaultNewValue;
                // Set without notify so redrawing does not re-enter OnValueChanged and record
                // another action.
                _boolToggle.SetIsOnWithoutNotify(useTrueState);

                if (_boolText != null)
                {
                    _boolText.text = useTrueState ? _trueText : _falseText;
                    _boolText.gameObject.SetActive(!valueIsNull);
                }
            }
            
            _boolToggle.gameObject.SetActive(!valueIsNull);
            if (_hideNullOptionAlways)
                _nullToggle.gameObject.SetActive(false);
        }

        protected override void TriggerSetOfNewValue()
        {
            bool source = _defaultNewValue;
            _tracker.RecordAndPerformSetAction(source);
        }

        protected override void RefreshToggleState()
        {
            base.RefreshToggleState();
            RefreshDisplay();
        }
    }
}
