/*
 * Shows an enum value as a dropdown and writes the user's choice back through the tracker.
 * SetTracker fills the options from DropdownOptionsCache for the tracker's display type and keeps
 * the matching value array, so a dropdown index maps straight to an enum value. OnValueChanged
 * then records the chosen value as a set action through the tracker. When the field is nullable
 * and its value is null the dropdown is hidden, and RefreshToggleState applies that same
 * visibility rule again when the toggle state changes.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using System.Text;
using Pelberia.Common.Procedures;

namespace Pelberia.Common.JsonEditor
{
    public class DisplayEnum : DisplayBase
    {
        [SerializeField]
        private TMP_Dropdown _dropdown;

        private string _lastSetValue;
        /// <summary>
        /// Enum values in dropdown order, filled by SetTracker; dropdown index i selects
        /// _enumValues[i].
        /// </summary>
        private object[] _enumValues;

        public override bool IsTypeSupported(Type type, List<string> parentPrefix)
        {
            if (!base.IsTypeSupported(type, parentPrefix))
            {
                return false;
            }
            // Only enum types are accepted, and only after the base checks pass.
            return type.IsEnum;
        }

        protected override void SetupCallbacks()
        {
            base.SetupCallbacks();
            _dropdown.onValueChanged.AddListener(OnValueChanged);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            _dropdown.onValueChanged.RemoveListener(OnValueChanged);
        }

        private void OnValueChanged(int arg0)
        {
            // Reads the dropdown's current value rather than arg0; both hold the newly selected
            // index.
            int val = _dropdown.value;
            // Make sure there is no agency here so that we don't get odd errors during the course of the same frame
            // last set value does not need to be reset because that could cause it to trigger other callbacks
            DoSelect(false);
            _tracker.RecordAndPerformSetAction(_enumValues[val], false);
        }

        protected override void SetTracker(TypeInstanceTracker tracker)
        {
            base.SetTracker(tracker);
            if (_tracker.Value != null)
            {
                var (enumValues, valueToIndexMapping, dropdownOptions) = DropdownOptionsCache.GetEnumOptionDataList(_tracker.DisplayType);
                _enumValues = enumValues;
                _dropdown.options = dropdownOptions;
                // Find index of tag
                if (valueToIndexMapping.TryGetValue(_tracker.Value.ToString(), out int index))
                {
                    // SetValueWithoutNotify keeps this initial sync from firing OnValueChanged and
                    // recording a set action.
                    _dropdown.SetValueWithoutNotify(index);
                }
                else
                {
                    Debug.LogError($"[DisplayEnum] Failed to find matching enum value: {_tracker.Value}");
                }
            }
            else
            {
                _lastSetValue = null;
                _dropdown.gameObject.SetActive(false);
            }

            // Visible unless the field is nullable and currently null.
            _dropdown.gameObject.SetActive(!_nullable || _tracker.Value != null);
            // Interactable follows the read-only attribute, so a reused widget does not keep the
            // state it had before.
            _dropdown.interactable = !_tracker.CustomAttributes.ReadOnly;
            if (_dropdown.gameObject.activeInHierarchy && _tracker.CustomAttributes.ReadOnly)
            {
                _dropdown.interactable = false;
            }
        }

        protected override void RefreshToggleState()
        {
            base.RefreshToggleState();

            _dropdown.gameObject.SetActive(!_nullable || _tracker.Value != null);
            if (_dropdown.gameObject.activeInHierarchy && _tracker.CustomAttributes.ReadOnly)
            {
                _dropdown.interactable = false;
            }
        }

        public override void GetSearchString(ProcedurePlayer player, TypeInstanceTracker tracker, ref StringBuilder searchBuilder)
        {
            base.GetSearchString(player, tracker, ref searchBuilder);
            if (tracker.Value == null)
            {
                return;
            }

            // The enum name gets a leading space so it stays a separate search word.
            searchBuilder.Append(" " + tracker.Value?.ToString());
        }
    }
}
