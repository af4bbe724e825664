/*
 * Collapsible display for concrete, non-generic class values, with an optional callout read from a
 * named field or property of the value. SetTracker reads the callout by reflection, and SetCallout
 * writes it either into a LabelInputField, which also receives a title from
 * GetDerivedDisplayTitle, or into a plain text with placeholder styling. The same callout feeds
 * the search string and search highlighting. GetAdditionalTrackers adds an advanced toggle row
 * when the type has advanced fields.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Common.CVI;
using Pelberia.Common.Procedures;
using TMPro;
using UnityEngine;

namespace Pelberia.Common.JsonEditor
{
    public class DisplayFoldable : DisplayChildHolder
    {
        [SerializeField]
        protected TMP_Text _calloutText;
        [SerializeField]
        protected string _callOutFieldName;
        [SerializeField]
        protected string _calloutPlaceholder;
        [SerializeField]
        protected LabelInputField _labelInputField;

        /// <summary>
        /// Taken from _calloutText in DoInit; null when no callout text is assigned.
        /// </summary>
        protected StylableText _calloutStylableText;

        public LabelInputField LabelInputField => _labelInputField;

        public override bool IsTypeSupported(Type type, List<string> parentPrefix)
        {
            if (!base.IsTypeSupported(type, parentPrefix))
            {
                return false;
            }

            // Abstract and generic types are rejected here, so list types such as List<T> go to
            // other displays.
            return type.IsClass && !type.IsAbstract && !type.IsGenericType;
        }

        protected override void TriggerSetOfNewValue()
        {
            base.TriggerSetOfNewValue();
            // A newly set value opens the foldable so its children show at once.
            ChangeExpand(true, false);
        }

        protected override void SetTracker(TypeInstanceTracker tracker)
        {
            base.SetTracker(tracker);

            // Without a configured field name no callout is read and the label is left as it is.
            if (!string.IsNullOrEmpty(_callOutFieldName))
            {
                string callout = GetCalloutFromTracker(_tracker);
                SetCallout(callout, _calloutPlaceholder);
            }
        }

        protected virtual void SetCallout(string callout, string placeholder)
        {
            if (_labelInputField != null)
            {
                _labelInputField.SetText(callout, placeholder, GetDerivedDisplayTitle());
            }
            else
            {
                // An empty callout with a placeholder shows the _calloutPlaceholder field in
                // italic secondary colour; otherwise italic is cleared and primary colour
                // restored, so a reused widget loses the placeholder look.
                if (string.IsNullOrEmpty(callout) && !string.IsNullOrEmpty(_calloutPlaceholder))
                {
                    callout = _calloutPlaceholder;
                    _calloutText.fontStyle |= FontStyles.Italic;
                    _calloutStylableText.TextColor = StylableComponent.CviColor.SecondaryText;
                }
                else
                {
                    _calloutText.fontStyle &= ~FontStyles.Italic;
                    _calloutStylableText.TextColor = StylableComponent.CviColor.PrimaryText;
                }

                _calloutText.text = callout;
            }
        }

        /// <summary>
        /// Title handed to the label input field; subclasses derive it from the value, and the base
        /// returns null.
        /// </summary>
        protected virtual string GetDerivedDisplayTitle()
        {
            return null;
        }

        protected override void DoInit()
        {
            base.DoInit();

            _calloutStylableText = _calloutText?.GetComponent<StylableText>();
        }

        private string GetCalloutFromTracker(TypeInstanceTracker tracker)
        {
            if (tracker.Value == null)
            {
                return null;
            }

            if (string.IsNullOrEmpty(_callOutFieldName))
            {
                return null;
            }

            Type type = tracker.Value.GetType();
            // GetField and GetProperty called with only a name find public members only; a field
            // wins over a property of the same name, and a null member value yields a null
            // callout.
            FieldInfo fieldInfo = type.GetField(_callOutFieldName);
            if (fieldInfo != null)
            {
                return fieldInfo.GetValue(tracker.Value)?.ToString();
            }

            PropertyInfo propertyInfo = type.GetProperty(_callOutFieldName);
            if (propertyInfo != null)
            {
                return propertyInfo.GetValue(tracker.Value)?.ToString();
            }

            return null;
        }

        public override List<(object, AdditionalTrackerPosition)> GetAdditionalTrackers(TypeInstanceTracker tracker)
        {
            // A root tracker gets extra rows only when it shows a Procedure.
            if (tracker.Parent == null && tracker.DisplayType != typeof(Procedure))
            {
                return null;
            }

            // There is no advanced toggle for null values, for types without advanced fields, or
            // when GetLimitedNames returns a list.
            if (tracker.Value == null || tracker.TypeInfo.AdvancedFields.Count == 0 || GetLimitedNames() != null)
            {
                return null;
            }

            return new List<(object, AdditionalTrackerPosition)>()
            {
                (new AdvancedToggle.DummyAdvancedToggleClass(), AdditionalTrackerPosition.AdvancedToggle)
            };
        }

        protected override void HighlightHitsInSearchFields(string[] searchWords)
        {
            base.HighlightHitsInSearchFields(searchWords);

            DoHighlightWords(_calloutText, searchWords);
            
            if (_labelInputField != null)
            {
                DoHighlightWords(_labelInputField.InputField, searchWords);
            }
        }

        protected override void ClearHighlights()
        {
            base.ClearHighlights();
            ClearHighlightWords(_calloutText);
            if (_labelInputField != null)
            {
                ClearHighlightWords(_labelInputField.InputField);
            }
        }

        public override void GetSearchString(ProcedurePlayer player, TypeInstanceTracker tracker, ref System.Text.StringBuilder searchBuilder)
        {
            base.GetSearchString(player, tracker, ref searchBuilder);
            if (tracker.Value == null)
            {
                return;
            }

            string callout = GetCalloutFromTracker(tracker);
            // Search uses the same placeholder fallback as the visible label, so text shown on
            // screen can be found.
            if (string.IsNullOrEmpty(callout) && !string.IsNullOrEmpty(_calloutPlaceholder))
            {
                callout = _calloutPlaceholder;
            }

            searchBuilder.Append(" " + callout);
        }

        protected override void RefreshToggleState()
        {
            base.RefreshToggleState();
            if (_labelInputField != null)
            {
                // The label input field is active only while this display is selected.
                _labelInputField.SetActive(IsSelected());
            }
        }
    }
}
