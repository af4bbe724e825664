/*
 * Fills a TMP dropdown with the languages a ProcedurePlayer reports and keeps its selection in
 * step with the player's active language. Init hooks three sources: the player's
 * SupportedLanguagesSetup event rebuilds the options, a state subscription on ActiveLanguage moves
 * the selection, and the dropdown's change listener passes a picked code back to the player.
 * OnDestroy removes the event handler and state subscriptions again.
 */
using System.Collections.Generic;
using System.Linq;
using Synergy.StateManager;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Pelberia.Common.Procedures.UI
{
    public class LanguageChooser : MonoBehaviour
    {
        [SerializeField] TMP_Dropdown _languageSelectDropdown;

        private ProcedurePlayer _player;

        /// <summary>
        /// Codes in the same order as the dropdown options, so an option index maps to its code;
        /// null while no language list is shown.
        /// </summary>
        private List<string> _languageCodes;

        public void Init(ProcedurePlayer player)
        {
            // Removed from the previous player before adding, so a repeated Init keeps exactly one
            // handler.
            if (_player != null)
            {
                _player.SupportedLanguagesSetup -= OnSupportedLanguagesSetup;
            }
            _player = player;
            _player.SupportedLanguagesSetup += OnSupportedLanguagesSetup;

            // Clearing this object's subscriptions first keeps a repeated Init from stacking
            // UpdateDropdownValue callbacks.
            SynergyStateManager.ClearAllSubscriptions(this);
            SynergyStateManager.Subscribe<LanguageChooser>(this, UpdateDropdownValue, _player.State.ActiveLanguage);

            // Remove-then-add leaves exactly one OnLanguageSelected listener however often Init
            // runs.
            _languageSelectDropdown.onValueChanged.RemoveListener(OnLanguageSelected);
            _languageSelectDropdown.onValueChanged.AddListener(OnLanguageSelected);

            // A player whose languages are already known gets its list built now instead of
            // waiting for the next event.
            if (_player.LanguageDictionary != null)
            {
                OnSupportedLanguagesSetup(_player.LanguageDictionary, _player.SupportedLanguages, _player.State.ActiveLanguage.Value);
            }
        }

        private void OnDestroy()
        {
            if (_player != null)
            {
                _player.SupportedLanguagesSetup -= OnSupportedLanguagesSetup;
            }
            SynergyStateManager.ClearAllSubscriptions(this);
        }

        private void OnSupportedLanguagesSetup(Dictionary<string, string> languageDictionary, List<string> languageList, string chosen)
        {
            Debug.Log("OnSupportedLanguagesSetup TrackActiveLanguage " + (chosen ?? "NULL") + " list " + languageList.ToStringList());
            
            _languageSelectDropdown.interactable = true;
            Sprite flag;
            // With no languages, a disabled English entry is shown. Old options and codes are
            // cleared first.
            if (languageDictionary.Count == 0)
            {
                _languageSelectDropdown.interactable = false;
                _languageSelectDropdown.ClearOptions();
                _languageCodes = null;
                flag = _player.LocalizedFlagLibrary.TryGetFlag("us");
                _languageSelectDropdown.AddOptions(new List<TMP_Dropdown.OptionData>()
                {
                    new TMP_Dropdown.OptionData(
                        "English", 
                        flag
                    ),
                });
                return;
            }
            else
            {
                _languageSelectDropdown.ClearOptions();
                // Options follow languageList order; with a dictionary mapping "de" to "Deutsch",
                // that entry reads "Deutsch (de)". A list entry missing from the dictionary throws
                // KeyNotFoundException.
                List<TMP_Dropdown.OptionData> options = languageList.Select(
                        (language) =>
                        {
                            flag = _player.GetFlagForLanguage(language);
                            
                            return new TMP_Dropdown.OptionData(
                                languageDictionary[language] + " (" + language + ")", 
                                flag
                            );
                        })
                        .ToList(); // need to call ToList, otherwise require iteration during AddOptions
                _languageSelectDropdown.AddOptions(options);
                _languageCodes = new List<string>(languageList);
                // A single language leaves nothing to choose, so it is shown but disabled.
                if (languageDictionary.Count <= 1)
                {
                    _languageSelectDropdown.interactable = false;
                }
            }
            
            UpdateDropdownValue();
        }

        public void UpdateDropdownValue()
        {
            string chosen = _player.State.ActiveLanguage.Value;
            Debug.Log("UpdateDropdown TrackActiveLanguage " + (chosen ?? "NULL") + " codes " + (_languageCodes?.ToStringList() ?? "NULL"));
            // With no active language, no list, or a code not in the list, the current selection
            // is left as it is.
            if (chosen == null || _languageCodes == null || _languageCodes.IndexOf(chosen) == -1)
            {
                return;
            }

            // Setting without notify keeps onValueChanged from firing, so syncing from state does
            // not send the same language back through OnLanguageSelected.
            _languageSelectDropdown.SetValueWithoutNotify(_languageCodes.IndexOf(chosen));
        }

        private void OnLanguageSelected(int index)
        {
            // The index is valid for _languageCodes because the options and codes are both built
            // from the same languageList.
            _player.LanguageSelected(_languageCodes[index]);
        }
    }
}
