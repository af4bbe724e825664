/*
 * Edits the list of languages in a procedure and imports or exports its speech as Excel files. The
 * dropdown offers every known language name that has a locale, each shown with a flag. Picking one
 * either shows an error popup, if that locale is already in the procedure, or creates a bundle
 * folder in a new empty temp path and records an undoable insert of a new LanguageSetting. The
 * import and export buttons open a file browser limited to .xlsx and pass the chosen path to the
 * editor. PopulateDropdown fills _options, and NewElementSelected reads it by index, so it must
 * run first.
 */
using Pelberia.Common.JsonEditor;
using Pelberia.Common.Procedures;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TMPro;
using Synergy.Modules.PopupSystem;
using Common.CVI;
using UnityEngine;
using UnityEngine.UI;
using BelvoTo.Utilities;
using SimpleFileBrowser;
using System;

public class DisplayLanguageList : DisplayFoldableList
{

    [SerializeField] private Button _importButton;
    [SerializeField] private Button _exportButton;

    /// <summary>
    /// Button listeners are added each time a tracker is set and are removed only in OnDestroy.
    /// </summary>
    protected override void SetTracker(TypeInstanceTracker tracker)
    {
        base.SetTracker(tracker);
        _importButton.onClick.AddListener(OnImportButtonPressed);
        _exportButton.onClick.AddListener(OnExportButtonPressed);
    }

    protected override void OnDestroy()
    {
        _importButton.onClick.RemoveListener(OnImportButtonPressed);
        _exportButton.onClick.RemoveListener(OnExportButtonPressed);
    }

    /// <summary>
    /// Matches the dropdown's options one for one, so a selected index can be mapped back to a
    /// language name.
    /// </summary>
    private List<TMP_Dropdown.OptionData> _options;

    protected override bool PopulateDropdown(TMP_Dropdown chooseNewElementDropdown)
    {
        chooseNewElementDropdown.ClearOptions();
        LocalizedFlagLibrary flags = _player.LocalizedFlagLibrary;
        _options = new List<TMP_Dropdown.OptionData>();
        // Names with no locale are skipped, so indexes here can differ from indexes in
        // AllLanguageNames.
        foreach (string l in ProcedureLanguageData.AllLanguageNames)
        {
            var option = new TMP_Dropdown.OptionData();
            option.text = l;
            string locale = ProcedureLanguageData.GetLocaleFor(l);
            if (locale != null)
            {
                // The flag is looked up by the country part of the locale, not by the language
                // name.
                option.image = flags.TryGetFlag(ProcedureLanguageData.GetCountry(locale));
                _options.Add(option);
            }
        }
        chooseNewElementDropdown.options = _options;

        return true;
    }


    protected override async Task NewElementSelected(int index)
    {
        if (index >= 0 && index < _options.Count)
        {
            string language = _options[index].text;
            string locale = ProcedureLanguageData.GetLocaleFor(language);
            var NewLanguageSetting = new LanguageSetting
            {
                Locale = locale,
            };
            
            // The duplicate test compares locale strings exactly against the languages already in
            // the procedure.
            if (_player.State.Procedure.Value.Languages.Any(oldLs => oldLs.Locale == locale))
            {
                PopupManager popups = MonoSingleton<PopupManager>.Instance;

                var request = new RequestPopupSettings
                {
                    Buttons = new List<PopupButton>
                    {
                        new PopupButton("Ok", null, StylableButton.ColorTheme.Dark)
                    },
                    Header = "Add language",
                    Message = "The language " + locale + " has already been added",
                    MessageType = PopupManager.MessageType.Error
                };
                popups.CallRequestPopup(request);
                return;
            }

            // The bundle folder is created in a fresh empty temp path before the record exists,
            // and the record receives both that path and the folder name.
            string bundleTemp = ProcedureContentUtility.GetEmptyTempPath();

            string bundleName = _player.LocalizedLoader.CreateBundleFolder(locale, bundleTemp);

            var record = new InsertBundleActionRecord(_tracker, typeof(LanguageSetting), NewLanguageSetting, bundleTemp, bundleName, _player, locale, true);
           
            // The insert goes through the window's undo stack, so it can be undone like other
            // edits.
            _tracker.Window.UndoStack.RecordAndPerformAction(record, false);
            // The dropdown is reset without notifying listeners, so this method does not run
            // again. The same language can then be picked again.
            _chooseNewElementDropdown.SetValueWithoutNotify(-1);
        }
    }

    private async void OnImportButtonPressed()
    {
        FileBrowser.SetFilters(false, new FileBrowser.Filter[] { new FileBrowser.Filter("Excel", ".xlsx") });
        FileBrowser.SetDefaultFilter(".xlsx");

        // Turns the callback-based dialog into an awaitable result. A confirmed pick gives its
        // first path, and a cancel gives null.
        var resultTask = new TaskCompletionSource<string>();
        FileBrowser.ShowLoadDialog(
            selection =>
            {
                var path = selection[0];
                resultTask.SetResult(path);
            },
            () => { resultTask.SetResult(null); },
            FileBrowser.PickMode.Files,
            false,
            null,
            null,
            "Import Excel file",
            "Import");
        // A null path means the dialog was cancelled, so nothing is imported.
        string path = await resultTask.Task;
        if (path == null)
        {
            return;
        }

        await _tracker.Window.Manager.Editor.ImportSpeech(path);
    }

    private async void OnExportButtonPressed()
    {
        FileBrowser.SetFilters(false, new FileBrowser.Filter[] { new FileBrowser.Filter("Excel", ".xlsx") });
        FileBrowser.SetDefaultFilter(".xlsx");

        // Works like the import dialog but uses the save dialog. A null result means the export is
        // skipped.
        var resultTask = new TaskCompletionSource<string>();
        FileBrowser.ShowSaveDialog(
            selection =>
            {
                var path = selection[0];
                resultTask.SetResult(path);
            },
            () => { resultTask.SetResult(null); },
            FileBrowser.PickMode.Files,
            false,
            null,
            null,
            "Export Excel file",
            "Export");
        string path = await resultTask.Task;
        if (path == null)
        {
            return;
        }

        await _tracker.Window.Manager.Editor.ExportSpeech(path);
    }
}
