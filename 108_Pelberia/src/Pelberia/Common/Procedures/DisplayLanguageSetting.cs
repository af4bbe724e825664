/*
 * Foldable display for one language setting that shows the locale's name and flag. When delete is
 * clicked, it refuses if that locale is the player's active language. Otherwise it asks for
 * confirmation, and on Delete it records a DeleteBundleActionRecord for the locale's data folder
 * on the window's undo stack.
 */
using System.IO;
using Common.CVI;
using Pelberia.Common.JsonEditor;
using Synergy.Modules.PopupSystem;
using Synergy.StateManager;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using BelvoTo.Utilities;

namespace Pelberia.Common.Procedures
{
    public class DisplayLanguageSetting : DisplayFoldable
    {
        [SerializeField]
        private TMP_Text _languageName;
        [SerializeField]
        private Image    _flagHolder;

        private StateField<string> _procedureFolder;

        protected override void SetTracker(TypeInstanceTracker tracker)
        {
            base.SetTracker(tracker);
            // The procedure-folder state is kept here so that DeleteLanguage can build the folder
            // path later.
            _procedureFolder = _viewer.State.EditorProcedureFolder;

            string locale = ((LanguageSetting) _tracker.Value).Locale;
            if (_languageName != null)
            {
                _languageName.text = ProcedureLanguageData.GetNameFromLocale(locale);
            }
            if (_flagHolder != null)
            {
                _flagHolder.sprite = _player.GetFlagForLanguage(locale);
            }
        }

        protected override void OnDeleteClicked()
        {
            Debug.Log("OnDeleteClick " + _tracker.DisplayType);
            LanguageSetting language = (LanguageSetting)_tracker.Value;
            string locale = language.Locale;
            string languageName = ProcedureLanguageData.GetNameFromLocale(locale);
            // If the locale has no known name, the popups show the locale code instead.
            if (string.IsNullOrEmpty(languageName))
            {
                languageName = locale;
            }

            // can't delete the currently active language, need to switch to another one first
            if (_player.State.ActiveLanguage.Value == locale)
            {
                MonoSingleton<PopupManager>.Instance.CallRequestPopup(new RequestPopupSettings
                {
                    Buttons = new System.Collections.Generic.List<PopupButton>
                    {
                        new PopupButton("Ok", null, StylableButton.ColorTheme.dark)
                    },
                    Header = "Delete language",
                    Message =
                        $"The language {languageName} is currently active -\nswitch to another language to delete this one",
                    MessageType = PopupManager.MessageType.Warning
                });
                return;
            }
            // Only the Delete button has an action, so Cancel just closes the popup.
            MonoSingleton<PopupManager>.Instance.CallRequestPopup(new RequestPopupSettings
            {
                Header = "Delete language",
                Message = $"Are you sure you wish to delete the language {languageName} and all texts associated with it?",
                MessageType = PopupManager.MessageType.Question,
                ColorTheme = SynergyPopup.ColorTheme.Green,
                Buttons = new System.Collections.Generic.List<PopupButton>
                {
                    new PopupButton("Cancel", null, StylableButton.ColorTheme.dark),
                    new PopupButton("Delete", () => DeleteLanguage(locale), StylableButton.ColorTheme.dark)
                }
            });
        }

        private void DeleteLanguage(string locale)
        {
            // For example, folder "P" and locale "de" give "P/data/de", using the platform's path
            // separator.
            string languageDataFolderPath = Path.Combine((string)_procedureFolder, "data", locale);

            var action = new DeleteBundleActionRecord(_tracker, languageDataFolderPath, _player);
            _tracker.Window.UndoStack.RecordAndPerformAction(action);
        }
    }
}
