/*
 * Shows a ContentConfiguration in the editor, with a callout text read by reflection from a
 * configured member of the tracked value. The same callout is highlighted during search and
 * appended to the search string, so matches in it are found. The panel hides its delete button and
 * adds an advanced-toggle tracker when the type has advanced fields. Deleting goes through a
 * confirmation popup before the base delete runs.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Pelberia.Common.JsonEditor;
using UnityEngine.UI;
using System.Text;
using System.Linq;
using System.Reflection;
using Common.CVI;
using Synergy.Modules.PopupSystem;

namespace Pelberia.Common.Procedures
{
    public class DisplayContentConfiguration : DisplayChildHolder
    {
        [SerializeField] private TMP_Text _calloutText;
        /// <summary>
        /// Name of a public field or property on the tracked value; a field of that name takes
        /// precedence over a property.
        /// </summary>
        [SerializeField] private string _callOutFieldName;
        
        public override bool IsTypeSupported(Type type, List<string> parentPrefix)
        {
            if (!base.IsTypeSupported(type, parentPrefix))
            {
                return false;
            }

            return type == typeof(ContentConfiguration);
        }

        protected override void SetTracker(TypeInstanceTracker tracker)
        {
            base.SetTracker(tracker);

            if (_calloutText != null)
            {
                string calloutText = GetCalloutFromTracker(_tracker);
                _calloutText.text = calloutText;
            }
            
            // The delete button is hidden for every tracker this panel shows, before the
            // fixed-width elements are re-laid out.
            _deleteButton.gameObject.SetActive(false);
            
            UpdateFixedWidthElementsVisibility();
        }

        /// <summary>
        /// Returns null when the value is null, no name is configured, or no member matches;
        /// otherwise it returns the member's value as a string, or null for a null value. Example:
        /// with the name "Title" and a field Title holding "Intro", the result is "Intro".
        /// </summary>
        private string GetCalloutFromTracker(TypeInstanceTracker tracker)
        {
            if (tracker.Value != null)
            {
                if (string.IsNullOrEmpty(_callOutFieldName))
                {
                    return null;
                }

                Type type = tracker.Value.GetType();
                FieldInfo field = type.GetField(_callOutFieldName);
                
                if (field != null)
                {
                    return field.GetValue(tracker.Value)?.ToString();
                }
                
                PropertyInfo property = type.GetProperty(_callOutFieldName);
                
                if (property != null)
                {
                    return property.GetValue(tracker.Value)?.ToString();
                }
                
                Debug.Log("Could not find field " + _callOutFieldName + " in type " + type);
                return null;
            }

            return null;
        }

        /// <summary>
        /// Yields a single dummy tracker placed as the advanced toggle only for a child value whose
        /// type has advanced fields and no limited-name filter; otherwise null, meaning no extra
        /// trackers.
        /// </summary>
        public override List<(object, AdditionalTrackerPosition)> GetAdditionalTrackers(TypeInstanceTracker tracker)
        {
            //NOTE: null checks because of base class call
            if (tracker.Parent == null || tracker.Value == null || tracker.TypeInfo.AdvancedFields.Count == 0 || GetLimitedNames() != null)
            {
                return null;
            }
            
            return new List<(object, AdditionalTrackerPosition)>
            {
                (new AdvancedToggle.DummyAdvancedToggleClass(), AdditionalTrackerPosition.AdvancedToggle)
            };
        }

        /// <summary>
        /// Also highlights the callout label, so hits that come from the callout text in
        /// GetSearchString are visible.
        /// </summary>
        protected override void HighlightHitsInSearchFields(string[] searchWords)
        {
            base.HighlightHitsInSearchFields(searchWords);
            DoHighlightWords(_calloutText, searchWords);
        }

        protected override void ClearHighlights()
        {
            base.ClearHighlights();
            ClearHighlightWords(_calloutText);
        }
        
        public override void GetSearchString(ProcedurePlayer player, TypeInstanceTracker tracker, ref StringBuilder searchBuilder)
        {
            base.GetSearchString(player, tracker, ref searchBuilder);
            
            if (tracker.Value == null)
            {
                return;
            }

            string callout = GetCalloutFromTracker(tracker);
            // A null callout appends just a space, since concatenating null in C# adds an empty
            // string.
            searchBuilder.Append(" " + callout);
        }

        /// <summary>
        /// Replaces the immediate delete: the base delete runs only from the popup's Delete button,
        /// while Cancel has a null action.
        /// </summary>
        protected override void OnDeleteClicked()
        {
            RequestPopupSettings newPopup = new RequestPopupSettings() { Header = "Delete content" };
            newPopup.Message = "Are you sure you wish to delete this content from the procedure?";
            newPopup.MessageType = Synergy.Modules.PopupSystem.PopupManager.MessageType.Secondary;
            newPopup.ColorTheme = Synergy.Modules.PopupSystem.SynergyPopup.ColorTheme.Light;
            newPopup.BlockingBackgroundSettings = new BlockingBackgroundSettings() { DisplayBlockingBackground = true }; 
            newPopup.Buttons = new List<Synergy.Modules.PopupSystem.PopupButton>() 
            {
                { new Synergy.Modules.PopupSystem.PopupButton("Cancel", null, StylableButton.ColorTheme.Secondary) },
                { new Synergy.Modules.PopupSystem.PopupButton("Delete", () => { base.OnDeleteClicked(); }, StylableButton.ColorTheme.Secondary) }
            };
            Synergy.Modules.PopupSystem.RequestPopupSettings popup = newPopup;
            PopupManager.Instance.CallRequestPopup(popup);
        }
    }
}
