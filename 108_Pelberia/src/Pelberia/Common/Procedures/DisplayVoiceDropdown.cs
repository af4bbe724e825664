/*
 * Lists text-to-speech voices for the locale of the parent LanguageSetting, using each voice's
 * ShortName as both the label and the stored string. The dropdown is reactivated after the base
 * SetTracker and RefreshToggleState. An empty selection is stored as null.
 */
using System.Collections.Generic;
using Pelberia.Common.JsonEditor;
using Pelberia.Common.Localization;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    /// <summary>
    /// Dropdown for Text-to-Speech voices based on a given locale available in the LanguageSettings
    /// </summary>
    public class DisplayVoiceDropdown : DisplayGenericDropdown<VoiceDescription, string>
    {
        protected override async void SetTracker(TypeInstanceTracker tracker)
        {
            base.SetTracker(tracker);

            // Reactivated after the base call so the dropdown stays visible whatever the base
            // setup did to it.
            _dropdown.gameObject.SetActive(true);
        }

        protected override void SetValue(string value)
        {
            // An empty selection is written as null rather than ""; for example, choosing a blank
            // option clears the value.
            _tracker.RecordAndPerformSetAction(string.IsNullOrEmpty(value) ? null : value);
        }

        protected override void RefreshToggleState()
        {
            base.RefreshToggleState();

            // Same as in SetTracker: the dropdown is forced visible after the base toggle refresh.
            _dropdown.gameObject.SetActive(true);
        }

        protected override async void RefreshOptions()
        {
            ProcedureEditor procedureEditor = _tracker.Window.Manager.GetComponent<ProcedureEditor>();
            LanguageSetting langSetting = _tracker.Parent.Value as LanguageSetting;

            // Without a LanguageSetting parent there is no locale, so the options are left as they
            // were.
            if (langSetting == null)
            {
                return;
            }

            // A null locale also leaves the existing options untouched.
            if (langSetting.Locale != null)
            {
                // Refresh the list of voices for a given locale
                List<VoiceDescription> voices = ProcedureLanguageData.GetVoicesForLanguage(langSetting.Locale);

                // ShortName serves as both the display text and the stored value, with no custom
                // equality supplied.
                DoRefreshOptions(voices,
                    voice => voice.ShortName,
                    voice => voice.ShortName,
                    null,
                    true);
            }
        }
    }
}
