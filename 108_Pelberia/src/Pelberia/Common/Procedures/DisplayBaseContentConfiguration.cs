/*
 * Shows one content configuration of type T in the editor, tracks which language variants of its
 * file exist, and lets the user import, replace or delete the variant for a language or the shared
 * "common" file. SetupCallbacks caches the manager and, when flag tabs exist, subscribes to the
 * player's mode and active language. MultiLanguageSetTracker then stores the content type and
 * importer and syncs the flag tabs to the current language. RefreshPathToChoice is the hub: it
 * resolves the file for the current locale, falls back to "common", calls PresentFile and toggles
 * the variant buttons and indicators. All import and delete actions read the shared _locale field,
 * so it must hold the intended language before they run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Common.CVI;
using Pelberia.Common.JsonEditor;
using Synergy.StateManager;
using Synergy.SynergyAppState;
using BelvoTo.Synergy.Shared;
using TMPro;
using BelvoTo.ContentSystem;
using BelvoTo.InternalBackend;

namespace Pelberia.Common.Procedures
{
    public class DisplayBaseContentConfiguration<T> : DisplayFoldable where T : BaseContentConfiguration
    {
        [SerializeField] protected Button _replaceButton;
        [SerializeField] protected PopupMenuDropdown _replaceDropdown;
        [SerializeField] protected FlagTabHolder _flagTabHolder;

        [SerializeField] protected GameObject _variantMenu;
        [SerializeField] protected Button _addNewVariantButton;
        [SerializeField] protected Button _replaceVariantButton;
        [SerializeField] protected Button _deleteVariantButton;
        [SerializeField] protected Button _addLanguageVariantsButton;

        [SerializeField] protected TMP_Text _activeLanguageText;
        [SerializeField] protected TMP_Text _activeLanguageSubText;
        [SerializeField] protected TMP_Text _commonImportedFileNameText;

        [SerializeField] protected ImageLoaderAndDisplayer _imageLoaderAndDisplayer;

        [SerializeField] private SynergyTooltipTrigger _variantTooltip;
        [SerializeField] private SynergyTooltipTrigger _commonTooltip;

        /// <summary>
        /// Language that the variant actions target; "common" is the shared slot, and
        /// OnReplaceClicked forces it before replacing.
        /// </summary>
        protected string _locale = "common";
        /// <summary>
        /// Set by MultiLanguageSetTracker; while it is ContentType.DONT_USE, RefreshPathToChoice
        /// does nothing. It also picks the backend browser's content type and the "Using shared
        /// ..." wording.
        /// </summary>
        private ContentType _contentType;
        protected ProcedureContentImport _contentImporter;

        /// <summary>
        /// Set in SetupCallbacks just before the ActiveLanguage subscription, so
        /// OnActiveLanguageChanged ignores exactly one call.
        /// </summary>
        private bool _skipOneLanguageChange;
        /// <summary>
        /// True once the user opened the variant UI by hand, so it stays open even with no
        /// variants; cleared on collapse and when a different tracker is set.
        /// </summary>
        private bool _flagTabTemporarilyShown;

        protected JsonEditorManager _manager;
        protected ProcedureEditor _procedureEditor;

        protected override void SetupCallbacks()
        {
            base.SetupCallbacks();

            // Needs _tracker already set by the base call; the ProcedureEditor is taken from the
            // manager's GameObject.
            _manager = _tracker.Window.Manager;
            _procedureEditor = _manager.GetComponent<ProcedureEditor>();

            if (_flagTabHolder != null)
            {
                //NOTE: when initially subscribing to ActiveLanguage, it will invoke the callback instantly, but sometimes too early (secondary editor?), causing all variant indicators to turn off
                //Fix: using this boolean to disable the callback for one initial invocation
                _skipOneLanguageChange = true;
                
                // Mode changes reach OnPlayerReloaded, which refreshes only in PostRenderFix mode.
                SynergyStateManager.Subscribe<DisplayBaseContentConfiguration<T>>(this, OnPlayerReloaded, _player.State.Mode);
                SynergyStateManager.Subscribe<DisplayBaseContentConfiguration<T>>(this, OnActiveLanguageChanged, _player.State.ActiveLanguage);
            }

            if (_replaceButton != null)
            {
                _replaceButton.onClick.AddListener(OnReplaceClicked);
            }
        }

        /// <summary>
        /// Both variant buttons share AddNewVariant, which uses the clicked button to find its own
        /// dropdown.
        /// </summary>
        protected virtual void Awake()
        {
            if (_addNewVariantButton != null)
            {
                _addNewVariantButton.onClick.AddListener(() =>
                {
                    AddNewVariant(_addNewVariantButton);
                });
            }
            
            if (_replaceVariantButton != null)
            {
                _replaceVariantButton.onClick.AddListener(() =>
                {
                    AddNewVariant(_replaceVariantButton);
                });
            }
            
            if (_deleteVariantButton != null)
            {
                _deleteVariantButton.onClick.AddListener(DeleteVariant);
            }

            if (_addLanguageVariantsButton != null)
            {
                _addLanguageVariantsButton.onClick.AddListener(OnAddLanguageVariantsClicked);
            }
        }

        /// <summary>
        /// Subclasses call this when a tracker is assigned. When sameTracker is false the temporary
        /// flag-tab state is reset, so a new item starts with the variant menu closed unless it has
        /// variants. The locale is re-read from the player so a reused panel follows the current
        /// language. The refresh is skipped while collapsed.
        /// </summary>
        protected void MultiLanguageSetTracker(ContentType contentType, ProcedureContentImport contentImporter, bool sameTracker)
        {
            _contentType = contentType;
            _contentImporter = contentImporter;
            
            if (!sameTracker)
            {
                _flagTabTemporarilyShown = false;
            }

            if (_flagTabHolder != null)
            {
                _locale = _player.State.ActiveLanguage.Value;
                _flagTabHolder.Setup(_player, false);
                _flagTabHolder.SelectLanguage(_locale, false);
            }
            
            if (_tracker.ExpandedState != TypeInstanceTracker.ExpansionState.Collapsed)
            {
                RefreshPathToChoice();
            }
        }

        protected virtual void OnEnable()
        {
        }

        /// <summary>
        /// Refreshes on every quick update, but only while expanded, since a collapsed panel shows
        /// no path or variant state.
        /// </summary>
        public override void QuickUpdate()
        {
            base.QuickUpdate();
            if (_tracker.ExpandedState != TypeInstanceTracker.ExpansionState.Collapsed)
            {
                RefreshPathToChoice();
            }
        }

        private void OnPlayerReloaded()
        {
            //NOTE: this mode check is used to avoid language indicators being updated when something, not related to procedure gets loaded
            //NOTE: this mode check exists aswell for post-render quick updates
            if (_player.State.Mode.Value == ProcedurePlayerMode.PostRenderFix)
            {
                RefreshPathToChoice();
            }
        }
        
        private void OnActiveLanguageChanged()
        {
            if (_skipOneLanguageChange)
            {
                _skipOneLanguageChange = false;
                return;
            }
            // The new locale is stored even when the panel is inactive, so the next refresh uses
            // it; only the UI updates are skipped.
            _locale = _player.State.ActiveLanguage.Value;
            if (!isActiveAndEnabled)
            {
                return;
            }
            UpdateActiveLanguageText();
            if (_imageLoaderAndDisplayer != null)
            {
                // Passes null to the image displayer before the refresh, so it no longer holds the
                // previous language's path.
                _imageLoaderAndDisplayer.SetImageToPath(null);
            }
            
            RefreshPathToChoice();
        }

        /// <summary>
        /// Example: with _locale "de", no German file and an existing common file, foundPath is
        /// false and foundFallback is true. PresentFile then shows the shared file, Add Variant is
        /// shown, and Replace and Delete are hidden. With _locale "common" no fallback lookup is
        /// made, Add and Delete stay hidden, and Replace shows only if the common file exists.
        /// </summary>
        protected void RefreshPathToChoice()
        {
            if (_player == null || _player.LocalizedLoader == null || _contentType == ContentType.DONT_USE)
            {
                return;
            }

            if (_tracker.ExpandedState == TypeInstanceTracker.ExpansionState.Collapsed)
            {
                // Collapsing drops the temporary state, so on reopening the add-language button
                // shows again unless real variants exist.
                _flagTabTemporarilyShown = false;
                return;
            }

            var currentContent = _tracker.Value as BaseContentConfiguration;
            
            bool isCommon = _locale == "common";
            
            (bool foundPath, string filePath) pathInfo = _player.LocalizedLoader.GetContentPath(currentContent.FileName, currentContent.GetContentGroup(), _locale);
            bool foundPath = pathInfo.foundPath;
            string filePath = pathInfo.filePath;
            
            bool foundFallback = false;
            if (!foundPath && !isCommon)
            {
                (bool foundPath, string filePath) fallbackCommon = _player.LocalizedLoader.GetContentPath(currentContent.FileName, currentContent.GetContentGroup(), "common");
                foundFallback = fallbackCommon.foundPath;
                filePath = fallbackCommon.filePath;
            }

            if (foundPath || foundFallback)
            {
                PresentFile(filePath, foundFallback);  
            }
            else
            {
                PresentFile(null, foundFallback);
            }
            
            if (_addNewVariantButton != null)
            {
                _addNewVariantButton.gameObject.SetActive(!foundPath && !isCommon);
            }
            if (_replaceVariantButton != null)
            {
                _replaceVariantButton.gameObject.SetActive(foundPath);
            }
            if (_deleteVariantButton != null)
            {
                _deleteVariantButton.gameObject.SetActive(foundPath && !isCommon);
            }
            
            UpdateLanguageVariantIndicators(currentContent);
        }

        /// <summary>
        /// Looks up every supported language except "common" and passes the set of languages that
        /// have a file to the flag tabs. With fewer than two supported languages all variant UI is
        /// hidden. Otherwise the flag tabs and variant menu show when a variant exists or the user
        /// opened them by hand. The add-language button and the common file name show in the
        /// opposite case.
        /// </summary>
        private void UpdateLanguageVariantIndicators(BaseContentConfiguration content)
        {
            if (_flagTabHolder == null || _player == null)
            {
                return;
            }
            
            List<string> languages = _player.SupportedLanguages;
            
            if (languages.Count < 2)
            {
                _addLanguageVariantsButton.transform.parent.gameObject.SetActive(false);
                _variantMenu.SetActive(false);
                _flagTabHolder.gameObject.SetActive(false);
                return;
            }
            
            HashSet<string> existingVariants = new HashSet<string>();
            foreach (string language in languages)
            {
                if (language == "common")
                {
                    continue;
                }
                (bool foundPath, string filePath) pathInfo = _player.LocalizedLoader.GetContentPath(content.FileName, content.GetContentGroup(), language);
                if (pathInfo.foundPath)
                {
                    existingVariants.Add(language);
                }
            }
            _flagTabHolder.UpdateVariantIndicators(existingVariants);
            
            // Example: with languages common, en and de and only a de file, the set is {de}, so
            // the menu opens. With no variant files it stays closed until
            // OnAddLanguageVariantsClicked sets the temporary flag.
            bool variantMenuIsOpened = existingVariants.Count > 0 || _flagTabTemporarilyShown;
            
            _flagTabHolder.gameObject.SetActive(variantMenuIsOpened);
            
            if (_addLanguageVariantsButton != null)
            {
                _addLanguageVariantsButton.transform.parent.gameObject.SetActive(!variantMenuIsOpened);
            }
            if (_variantMenu != null)
            {
                _variantMenu.SetActive(variantMenuIsOpened);
            }
            
            if (_commonImportedFileNameText != null)
            {
                _commonImportedFileNameText.gameObject.SetActive(!variantMenuIsOpened);
            }
        }

        /// <summary>
        /// Opens the variant UI at once without a refresh; the flag keeps it open through later
        /// refreshes until collapse or a tracker change.
        /// </summary>
        private void OnAddLanguageVariantsClicked()
        {
            _flagTabTemporarilyShown = true;
            
            if (_flagTabHolder != null)
            {
                _flagTabHolder.gameObject.SetActive(true);
            }

            if (_addLanguageVariantsButton != null)
            {
                _addLanguageVariantsButton.transform.parent.gameObject.SetActive(false);
            }
            if (_variantMenu != null)
            {
                _variantMenu.SetActive(true);
            }
            
            if (_commonImportedFileNameText != null)
            {
                _commonImportedFileNameText.gameObject.SetActive(false);
            }
        }
        
        /// <summary>
        /// Renders the active language as its name followed by the code in brackets, e.g. "...
        /// (de)"; PresentFile refills the sub text afterwards.
        /// </summary>
        private void UpdateActiveLanguageText()
        {
            if (_activeLanguageText != null)
            {
                string locale = _player.State.ActiveLanguage.Value;
                string languageName = ProcedureLanguageData.GetNameFromLocale(locale, true);
                _activeLanguageText.text = languageName + " (" + locale + ")";
            }

            if (_activeLanguageSubText != null)
            {
                _activeLanguageSubText.text = string.Empty;
            }
        }

        /// <summary>
        /// Fills the common card from the content's "common" variant info. The sub text and tooltip
        /// then describe either the shared file, when falling back, or the variant recorded for
        /// _locale, and are empty when there is none.
        /// </summary>
        protected virtual void PresentFile(string filePath, bool foundFallback)
        {
            UpdateActiveLanguageText();
            
            if (_variantMenu == null)
            {
                return;
            }
            
            BaseContentConfiguration currentContent = _tracker.Value as BaseContentConfiguration;
            
            // The as-cast can give null; the null-conditional then yields no common info, so the
            // card is hidden and the tooltips are empty.
            VariantInfo commonVariantInfo = currentContent?.GetVariantInfo("common");
            bool displayImport = commonVariantInfo != null;
            string commonTooltip = displayImport ? commonVariantInfo.GetTooltip() : string.Empty;
            
            // Update cards
            _commonImportedFileNameText.gameObject.SetActive(displayImport);
            _commonImportedFileNameText.text = displayImport ? "Imported file: " + commonVariantInfo.GetDisplayFileName() : string.Empty;
            _commonTooltip.SetTooltip(commonTooltip);
            
            if (foundFallback)
            {
                // The content type's enum name is lower-cased into the text, with the common
                // display name appended when import info exists.
                _activeLanguageSubText.text = displayImport ? $"Using shared {_contentType.ToString().ToLower()}: {commonVariantInfo.GetDisplayFileName()}" : $"Using shared {_contentType.ToString().ToLower()}";
                _variantTooltip.SetTooltip(commonTooltip);
                return;
            }
            VariantInfo variantInfo = currentContent?.GetVariantInfo(_locale);
            bool language = variantInfo != null;
            _activeLanguageSubText.text = language ? variantInfo.GetDisplayFileName() : string.Empty;
            _variantTooltip.SetTooltip(language ? variantInfo.GetTooltip() : string.Empty);
        }

        /// <summary>
        /// With a dropdown under the clicked button, its "local" and "cloud" entries are bound to
        /// the file and backend imports, and "empty" gets a null action with a predicate returning
        /// false; then the menu is toggled. Without a dropdown the local-file import runs at once.
        /// </summary>
        private void AddNewVariant(Button parentButton)
        {
            PopupMenuDropdown dropdown = parentButton.GetComponentInChildren<PopupMenuDropdown>();

            if (dropdown != null)
            {
                dropdown.ClearCallbacks();
                dropdown.SetCallback("local", NewVariantFromFile);
                dropdown.SetCallback("cloud", NewVariantFromBackend);
                dropdown.SetCallback("empty", null, () => { return false; });
                dropdown.ToggleShow();
            }
            else
            {
                NewVariantFromFile();
            }
        }
        /// <summary>
        /// Deletes only the variant for the current _locale, keyed by the tracked content's file
        /// name.
        /// </summary>
        private async void DeleteVariant()
        {
            await _contentImporter.DoDeleteElement(_tracker, _locale, (_tracker.Value as BaseContentConfiguration).FileName);
        }
        private void NewVariantFromBackend()
        {
            // The browser hands the chosen file to SpawnSelectedVariantFromBackend, which imports
            // it for _locale as it stands when the browser returns.
            Pelberia.Common.Setup.CommonWristMenuSetup.ContentThumbnailBrowserInstance.OpenBrowser(_contentType, true, SpawnSelectedVariantFromBackend);
        }
        private async void SpawnSelectedVariantFromBackend(BackendFileInfo file)
        {
            await _contentImporter.DoReplaceBackendElement(_tracker, file, _locale);
        }
        private async void NewVariantFromFile()
        {
            await _contentImporter.DoReplaceFromLocalFile(_tracker, _locale);
        }

        public override bool IsTypeSupported(Type type, List<string> parentPrefix)
        {
            if (!base.IsTypeSupported(type, parentPrefix))
            {
                return false;
            }

            return type == typeof(T);
        }

        /// <summary>
        /// Asks for confirmation only when the tracked value is a T and the procedure's editor
        /// folder is known; Delete runs DeleteContent and Cancel does nothing.
        /// </summary>
        protected override void OnDeleteClicked() 
        {
            Debug.Log("OnDeleteClick " + _tracker.DisplayType);
            if (_tracker.Value as T != null)
            {
                if (string.IsNullOrEmpty(_tracker.Window.Manager.GetComponent<ProcedureEditor>().ManagerState.CurrentProcedureViewer.State.EditorProcedureFolder.Value))
                {
                    Debug.LogError("OnDeleteClicked Couldn't find the procedure path", this);
                }
                else
                {
                    Synergy.Modules.PopupSystem.RequestPopupSettings newPopup = new Synergy.Modules.PopupSystem.RequestPopupSettings() { Header = "Delete content" };
                    newPopup.Message = "Are you sure you wish to delete this content from the procedure?";
                    newPopup.MessageType = Synergy.Modules.PopupSystem.PopupManager.MessageType.Secondary;
                    newPopup.ColorTheme = Synergy.Modules.PopupSystem.SynergyPopup.ColorTheme.Light;
                    newPopup.BlockingBackgroundSettings = new Synergy.Modules.PopupSystem.BlockingBackgroundSettings() { DisplayBlockingBackground = true };
                    newPopup.Buttons = new List<Synergy.Modules.PopupSystem.PopupButton>()
                    {
                        { new Synergy.Modules.PopupSystem.PopupButton("Cancel", null, StylableButton.ColorTheme.Secondary) },
                        { new Synergy.Modules.PopupSystem.PopupButton("Delete", DeleteContent, StylableButton.ColorTheme.Secondary) }
                    };
                    Synergy.Modules.PopupSystem.RequestPopupSettings popup = newPopup;
                    Synergy.Modules.PopupSystem.PopupManager.Instance.CallRequestPopup(popup);
                }
            }
        }

        /// <summary>
        /// Targets the shared file by switching _locale to "common"; it stays so until the next
        /// language change or MultiLanguageSetTracker call.
        /// </summary>
        public virtual async void OnReplaceClicked()
        {
            _locale = "common";
            
            if (_replaceDropdown != null)
            {
                _replaceDropdown.ClearCallbacks();
                _replaceDropdown.SetCallback("local", OverwriteLocalClicked);
                _replaceDropdown.SetCallback("cloud", OverwriteBackendClicked);
                _replaceDropdown.SetCallback("empty", null, () => { return false; });
                _replaceDropdown.ToggleShow();
                return;
            }
            
            OverwriteLocalClicked();
        }
        private void OverwriteBackendClicked()
       {
          Pelberia.Common.Setup.CommonWristMenuSetup.ContentThumbnailBrowserInstance.OpenBrowser(_contentType, true, ReplaceFromBackend);
       }

       /// <summary>
       /// Virtual with an empty body, so a backend replace does nothing unless a subclass overrides
       /// it; the same holds for OverwriteLocalClicked.
       /// </summary>
       protected virtual void ReplaceFromBackend(BackendFileInfo file)
       {

       }

       protected virtual void OverwriteLocalClicked()
       {

       }

        /// <summary>
        /// Removes the whole tracked element by recording the action on the window's undo stack; an
        /// invalid record is skipped.
        /// </summary>
        protected void DeleteContent()
        {
            DeleteActionRecord record = new DeleteActionRecord(_tracker);
            if (record.Valid)
            {
                _tracker.Window.UndoStack.RecordAndPerformAction(record, false);
            }
        }

        /// <summary>
        /// Removes the subscriptions made in SetupCallbacks, so state changes no longer call into
        /// this destroyed component.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            SynergyStateManager.ClearAllSubscriptions<DisplayBaseContentConfiguration<T>>(this);
        }
    }
}
