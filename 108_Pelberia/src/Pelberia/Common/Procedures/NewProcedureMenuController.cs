/*
 * Runs the new-procedure menu. It collects a name, a destination folder, a target environment (a
 * backend space, or the physical space at dropdown index 0), a QR mode and an optional template,
 * and enables Create only when those inputs are complete. On Create it validates again, then
 * either writes a fresh procedure file or clones a template folder on disk. It uploads the result,
 * records the edit paths in prefs and state, and starts a new multiplayer content-space session. A
 * subscription to the load state carries the flow on: when the space reports Ready, the uploaded
 * procedure is spawned, placed and locked, and the space is saved and its id published to the
 * room. _workFolderPath is computed by folder validation and links the input checks to the
 * creation steps.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using BelvoTo.ContentSystem;
using BelvoTo.ContentSystem.DataManagement;
using BelvoTo.InternalBackend;
using BelvoTo.InternalBackend.Analytics;
using BelvoTo.Multiplayer;
using BelvoTo.Synergy.Common.MRTKIntegration;
using BelvoTo.Synergy.Shared.UI;
using BelvoTo.ContentSystem.Viewers;
using BelvoTo.Utilities;
using Synergy.SynergyAppState;
using Pelberia.Common.Setup;
using static Synergy.Modules.PopupSystem.PopupSettings;
using Pelberia.Common.UI;
using Synergy.Modules.PopupSystem;
using Synergy.StateManager;
using ExitGames.Client.Photon;
using Photon.Pun;
using System.Threading.Tasks;
using System.Linq;
using System.IO;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace Pelberia.Common.Procedures
{
    /// <summary>
    /// Specialises the shared procedure menu for creating procedures. It relies on the base class
    /// for the advanced-section flag, the menu panel, DefaultLocalPath and the state objects it
    /// reads and writes.
    /// </summary>
    public class NewProcedureMenuController : ProcedureMenuController
    {
        /* General Settings */

        [SerializeField] private Button _closeButton;
        [SerializeField] private Button _createProcedureButton;

        [Header("General Settings")]
        [SerializeField] private TMP_InputField _procedureNameInput;

        /// <summary>
        /// Holds the destination folder with backslashes escaped. Every reader calls
        /// InputLimiter.UnescapeBackslashes before touching the file system.
        /// </summary>
        [SerializeField] private TMP_InputField _setLocalPathInput;
        [SerializeField] private Button _setLocalPathFileBrowserButton;
        [SerializeField] private Button _resetLocalPathButton;

        [SerializeField] private TMP_InputField _spaceNameInput;
        [SerializeField] private TMP_Dropdown _setEnvironmentDropdown;
        [SerializeField] private Sprite _defaultThumbnail;

        /* Physical Space Settings */

        [Header("Physical Space Settings")]
        [SerializeField] private Sprite _arSpaceThumbnail;
        /// <summary>
        /// Shown only while "Physical space" is selected. Its height is added to or removed from
        /// the menu panel when it toggles.
        /// </summary>
        [SerializeField] private RectTransform _physicalSpaceOptions;
        [SerializeField] private Toggle _qrCodeNoneToggle;
        [SerializeField] private Toggle _qrCodeWallMountedToggle;
        [SerializeField] private Toggle _qrCodeFloorMountedToggle;

        /* Use Template Settings */

        [Header("Use Template Settings")]
        [SerializeField] private Toggle _useTemplateCheckbox;

        /// <summary>
        /// These two groups are dimmed to half alpha when their radio buttons are not interactable;
        /// see UpdateInteractableVisuals.
        /// </summary>
        [SerializeField] private CanvasGroup _backendCanvasGroup;
        [SerializeField] private CanvasGroup _localCanvasGroup;

        [SerializeField] private Toggle _fromBackendRadioButton;
        [SerializeField] private TMP_Dropdown _fromBackendDropdown;
        [SerializeField] private Toggle _fromLocalRadioButton;
        [SerializeField] private TMP_InputField _fromLocalInput;
        [SerializeField] private Button _fromLocalInputFileBrowserButton;

        /// <summary>
        /// Returned by GetAdvancedSettingStartOpenKey as the prefs key for whether the advanced
        /// section starts open.
        /// </summary>
        private const string _PREF_PROCEDUREMENUNEW_ADVANCEDON = "ProcedureMenuNew_AdvancedOn";

        // Taken when Create is clicked, before the menu (and so the advanced section) is hidden.
        private bool _useTemplate;
        /// <summary>
        /// Read live from the radio button, so it reflects the UI at the moment it is evaluated,
        /// not a snapshot.
        /// </summary>
        private bool _templateUseBackend => _fromBackendRadioButton.isOn;

        /// <summary>
        /// Rebuilt from the space list each time the list changes; it is the source of the
        /// environment dropdown entries after the fixed first entry.
        /// </summary>
        private List<BackendFileInfo> _filteredSpaceList;
        private List<BackendFileInfo> _procedureList;
        /// <summary>
        /// Set just before a session is started. OnSpaceLoadStateChanged ignores load-state changes
        /// unless this is true, so a load that other code triggers does not spawn a procedure.
        /// </summary>
        private bool _isWaitingForSpaceLoaded;
        /// <summary>
        /// Set by CreateNewProcedure or CloneExistingProcedure to the trimmed name. CreateInner
        /// then uses it for the upload file name and the last-edited prefs.
        /// </summary>
        private string _newProcedureTitle;

        private int _findProcedureCallCounter;
        private ProcedureBuilderMenu _procedureBuilderMenu;

        /// <summary>
        /// Sprites built from downloaded thumbnails, kept so CleanupOldSprites can release them
        /// whenever a dropdown is cleared or the menu is disabled.
        /// </summary>
        private List<Sprite> _setEnvironmentSprites = new List<Sprite>();
        private List<Sprite> _fromBackendSprites = new List<Sprite>();

        /// <summary>
        /// Spinner shown while setup finishes after the space is saved; CloseProgressPopup closes
        /// it and nulls the field.
        /// </summary>
        private SynergyPopup _progressPopup;
        /// <summary>
        /// Set once and never reset, so the state subscriptions are registered only on the first
        /// enable and later enables refresh the list directly.
        /// </summary>
        private bool _subscribed;
        /// <summary>
        /// Target folder for the new procedure. It is null whenever the last folder validation
        /// failed or the name was empty; Create stays disabled and CreateInner aborts while it is
        /// null.
        /// </summary>
        private string _workFolderPath;

        /// <summary>
        /// Result of the upload in CreateInner. It is read later, when the content space reports
        /// Ready, to spawn the procedure.
        /// </summary>
        private BackendFileInfo _uploadedProcedureFile;
        /// <summary>
        /// True while a native file or folder dialog is awaited. OnEnable and OnDisable both return
        /// early on it, so listeners are neither removed nor added twice during the dialog.
        /// </summary>
        private bool _isFileBrowserOpen;

        /// <summary>
        /// Dropdown entry that can carry the backend file it represents. Index records the entry's
        /// position in the options list so an UpdatableDropdown can redraw that single item when
        /// its thumbnail arrives.
        /// </summary>
        private class OptionDataFile : TMP_Dropdown.OptionData
        {
            public BackendFileInfo FileInfo { get; }
            public int Index { get; private set; }

            /// <summary>
            /// Builds a two-line caption: the display title, then a smaller grey "Published:" line
            /// with the file's last-modified time.
            /// </summary>
            public OptionDataFile(BackendFileInfo fileInfo, Sprite image, Color color, int index) :
                base(fileInfo.GetDisplayTitle() + "\n<color=#888888><size=60%>Published: " + fileInfo.lastModifiedWithTime + " </color>", image, color)
            {
                FileInfo = fileInfo;
                Index = index;
            }

            /// <summary>
            /// Plain-text entry with no backend file, used for the "Physical space" option; code
            /// that reads FileInfo treats null as "not a backend file".
            /// </summary>
            public OptionDataFile(string text, Sprite image, Color color, int index) : base(text, image, color)
            {
                FileInfo = null;
                Index = index;
            }
        }

        /// <summary>
        /// Stores the builder menu before base.Open so later handlers can return to it or close it.
        /// It then resets the QR choice to no tracking and forces the physical-space options open,
        /// because a cleared environment dropdown starts on index 0.
        /// </summary>
        public override void Open(ProcedureBuilderMenu procedureBuilderMenu)
        {
            _procedureBuilderMenu = procedureBuilderMenu;

            // Empties the text inputs. The cleared local path is refilled with DefaultLocalPath
            // when OnEnable next runs.
            ClearAllFields();

            base.Open(procedureBuilderMenu);

            SelectQrCodeMode(ContentSpaceSetup.EQrCodeType.NoMercTracking);
            RefreshPhysicalSpaceOptionsState(true);
        }

        /// <summary>
        /// Blanks the four text inputs, then re-applies the template checkbox state so the template
        /// controls' interactability matches the checkbox.
        /// </summary>
        private void ClearAllFields()
        {
            TMP_InputField[] fields =
            {
                _procedureNameInput,
                _spaceNameInput,
                _setLocalPathInput,
                _fromLocalInput,
            };
            foreach (TMP_InputField field in fields)
                field.text = null;

            OnUseTemplateCheckboxChanged(_useTemplateCheckbox.isOn);
        }

        /// <summary>
        /// Wires every UI listener, resets both dropdowns and their sprites, and requests the space
        /// and procedure lists that refill them. OnDisable must remove exactly these listeners.
        /// </summary>
        protected override void OnEnable()
        {
            // File browser is open, so we ignore OnEnable
            if (_isFileBrowserOpen)
                return;

            base.OnEnable();

            /* General Settings */

            _closeButton.onClick.AddListener(OnCloseButtonClicked);
            _setLocalPathFileBrowserButton.onClick.AddListener(OnSetLocalPathFileBrowserButtonClicked);
            _createProcedureButton.onClick.AddListener(OnCreateButtonClicked);

            /* Use Template Settings */

            _useTemplateCheckbox.onValueChanged.AddListener(OnUseTemplateCheckboxChanged);
            _fromBackendRadioButton.onValueChanged.AddListener(OnFromBackendRadioButtonChanged);
            _fromLocalRadioButton.onValueChanged.AddListener(OnFromLocalRadioButtonChanged);
            _fromLocalInputFileBrowserButton.onClick.AddListener(OnFromLocalFileBrowserButtonClicked);

            /* Event Listening */

            _resetLocalPathButton.onClick.AddListener(OnResetDefaultPathClicked);
            _procedureNameInput.onValueChanged.AddListener(OnNameInputChanged);
            _spaceNameInput.onValueChanged.AddListener(OnStringInputChanged);
            _setLocalPathInput.onValueChanged.AddListener(OnStringInputChanged);
            _setEnvironmentDropdown.onValueChanged.AddListener(OnDropdownInputChanged);
            _fromBackendDropdown.onValueChanged.AddListener(OnDropdownInputChanged);
            _fromLocalInput.onValueChanged.AddListener(OnStringInputChanged);

            // Lambdas ignore the toggle value and force that toggle's mode, which makes the three
            // toggles behave as a radio group. They cannot be removed by reference, so OnDisable
            // clears them with RemoveAllListeners.
            _qrCodeNoneToggle.onValueChanged.AddListener(_ => SelectQrCodeMode(ContentSpaceSetup.EQrCodeType.NoMercTracking));
            _qrCodeWallMountedToggle.onValueChanged.AddListener(_ => SelectQrCodeMode(ContentSpaceSetup.EQrCodeType.QrCodeWallMounted));
            _qrCodeFloorMountedToggle.onValueChanged.AddListener(_ => SelectQrCodeMode(ContentSpaceSetup.EQrCodeType.QrCodeFloorMounted));

            /* Init static data */

            if (string.IsNullOrEmpty(_setLocalPathInput.text))
                _setLocalPathInput.text = DefaultLocalPath;

            // Both dropdowns are emptied before refilling; the sprites behind their old options
            // are released at the same time.
            _setEnvironmentDropdown.ClearOptions();
            _fromBackendDropdown.ClearOptions();
            CleanupOldSprites(_setEnvironmentSprites);
            CleanupOldSprites(_fromBackendSprites);

            if (!_subscribed)
            {
                // Wait for up-to-date space list
                SynergyStateManager.Subscribe<NewProcedureMenuController>(this, OnSpaceListChanged, _spaceListState.RoomAvailable);
                SynergyStateManager.Subscribe<NewProcedureMenuController>(this, OnSpaceLoadStateChanged, _contentSpaceState.LoadState);
                _subscribed = true;
            }
            else
            {
                // Up-to-date, call immediately
                OnSpaceListChanged();
            }

            // Get procedure list
            MonoSingleton<ContentSpaceManager>.Instance.ListAllContentOfType(ContentType.Procedure, OnProcedureListReady, null, (error) => Debug.LogError($"NewProcedureMenuController: {error}", this));
        }

        /// <summary>
        /// Mirrors OnEnable. It skips while a file dialog is open, removes each listener added
        /// there, and releases the thumbnail sprites of both dropdowns.
        /// </summary>
        protected override void OnDisable()
        {
            // File browser is open, so we ignore OnDisable
            if(_isFileBrowserOpen)
                return;

            base.OnDisable();

            _closeButton.onClick.RemoveListener(OnCloseButtonClicked);
            _setLocalPathFileBrowserButton.onClick.RemoveListener(OnSetLocalPathFileBrowserButtonClicked);
            _createProcedureButton.onClick.RemoveListener(OnCreateButtonClicked);

            _useTemplateCheckbox.onValueChanged.RemoveListener(OnUseTemplateCheckboxChanged);
            _fromBackendRadioButton.onValueChanged.RemoveListener(OnFromBackendRadioButtonChanged);
            _fromLocalRadioButton.onValueChanged.RemoveListener(OnFromLocalRadioButtonChanged);
            _fromLocalInputFileBrowserButton.onClick.RemoveListener(OnFromLocalFileBrowserButtonClicked);

            _resetLocalPathButton.onClick.RemoveListener(OnResetDefaultPathClicked);

            _procedureNameInput.onValueChanged.RemoveListener(OnNameInputChanged);
            _spaceNameInput.onValueChanged.RemoveListener(OnStringInputChanged);
            _setLocalPathInput.onValueChanged.RemoveListener(OnStringInputChanged);
            _setEnvironmentDropdown.onValueChanged.RemoveListener(OnDropdownInputChanged);
            _fromBackendDropdown.onValueChanged.RemoveListener(OnDropdownInputChanged);
            _fromLocalInput.onValueChanged.RemoveListener(OnStringInputChanged);

            // The QR toggles only carry the lambdas added in OnEnable, so clearing all their
            // listeners removes exactly those.
            _qrCodeNoneToggle.onValueChanged.RemoveAllListeners();
            _qrCodeWallMountedToggle.onValueChanged.RemoveAllListeners();
            _qrCodeFloorMountedToggle.onValueChanged.RemoveAllListeners();

            CleanupOldSprites(_fromBackendSprites);
            CleanupOldSprites(_setEnvironmentSprites);
        }

        protected override string GetAdvancedSettingStartOpenKey()
        {
            return _PREF_PROCEDUREMENUNEW_ADVANCEDON;
        }

        /// <summary>
        /// Maps the space-list availability to dropdown content. Available uses the room list.
        /// Error only logs and leaves the current entries. Any other value, such as still loading,
        /// fills with an empty list, so only "Physical space" is offered.
        /// </summary>
        private void OnSpaceListChanged()
        {
            switch (_spaceListState.RoomAvailable.Value)
            {
                case Availability.Available:
                    OnSpaceListReady(_spaceListState.RoomList);
                    break;
                case Availability.Error:
                    Debug.LogError("NewProcedureMenuController: Failed to get list of spaces", this);
                    break;
                default:
                    OnSpaceListReady(new List<BackendFileInfo>());
                    break;
            }
        }

        /// <summary>
        /// Reacts only while a session started by CreateNewRoom is pending. Ready continues into
        /// spawning the procedure. Idle means the load ended without becoming ready, so waiting
        /// stops and the spinner is closed.
        /// </summary>
        private void OnSpaceLoadStateChanged()
        {
            if (!_isWaitingForSpaceLoaded)
                return;

            if (_contentSpaceState.LoadState.Value == ContentSpaceManagerState.SpaceLoadState.Ready)
            {
                StopWaitingForContentSpaceLoad();

                // Continue
                OnContentSpaceLoaded();
            }
            if (_contentSpaceState.LoadState.Value == ContentSpaceManagerState.SpaceLoadState.Idle)
            {
                StopWaitingForContentSpaceLoad();

                // Close progress popup
                CloseProgressPopup();
            }
        }

        /// <summary>
        /// Clears the waiting flag first, so further load-state changes are ignored, and puts the
        /// user flow state back to Idle.
        /// </summary>
        private void StopWaitingForContentSpaceLoad()
        {
            _isWaitingForSpaceLoaded = false;
            _userState.UserFlowState.Set(SynergyUserState.FlowState.Idle);
        }

        /// <summary>
        /// Copies every space whose tags match none of the ids in removeTagIdList into
        /// _filteredSpaceList, then rebuilds the environment dropdown from it.
        /// </summary>
        private void OnSpaceListReady(List<BackendFileInfo> spaceFiles)
        {
            // Filter out home screen spaces
            _filteredSpaceList = new List<BackendFileInfo>();
            List<string> removeTagIdList = new List<string>();
            foreach (BackendFileInfo fileInfo in spaceFiles)
            {
                bool containsTag = false;
                List<string> spaceTags = fileInfo.tags;
                foreach (string tag in removeTagIdList)
                {
                    if (spaceTags.Contains(tag))
                    {
                        containsTag = true;
                        break;
                    }
                }
                if (!containsTag)
                    _filteredSpaceList.Add(fileInfo);
            }

            // Populate environment dropdown
            PopulateEnvironmentDropdown(_filteredSpaceList);
        }

        /// <summary>
        /// Rebuilds the template dropdown from the backend procedures. It then re-applies the
        /// physical-space panel state from the environment dropdown's current selection.
        /// </summary>
        private void OnProcedureListReady(List<BackendFileInfo> files)
        {
            _fromBackendDropdown.ClearOptions();
            CleanupOldSprites(_fromBackendSprites);

            AddFileListToOptions(files, _fromBackendDropdown, _fromBackendSprites);

            RefreshPhysicalSpaceOptionsState(IsPhysicalSpaceSelected());
        }

        /// <summary>
        /// Index 0 is always the "Physical space" entry, added before the sorted spaces;
        /// IsPhysicalSpaceSelected depends on that position.
        /// </summary>
        private void PopulateEnvironmentDropdown(List<BackendFileInfo> files)
        {
            _setEnvironmentDropdown.ClearOptions();
            CleanupOldSprites(_setEnvironmentSprites);

            _setEnvironmentDropdown.options.Add(new OptionDataFile("Physical space", _arSpaceThumbnail, Color.white, _setEnvironmentDropdown.options.Count));

            AddFileListToOptions(files, _setEnvironmentDropdown, _setEnvironmentSprites);

            _setEnvironmentDropdown.RefreshShownValue();
        }

        /// <summary>
        /// Copies the list so the caller's order is untouched and sorts the copy by display title,
        /// then id. Each file is appended as a grey entry with the default thumbnail. A thumbnail
        /// is then requested for every entry that has a backend file; each one that decodes
        /// replaces the image, turns the entry white and is cached for later cleanup.
        /// </summary>
        private void AddFileListToOptions(List<BackendFileInfo> files, TMP_Dropdown dropdown, List<Sprite> cachedSprites)
        {
            // Sort by display title
            var sortedFiles = new List<BackendFileInfo>(files);
            sortedFiles.Sort((a, b) => FileInfoTitleComparer(a, b));

            // Populate options
            foreach (var fileInfo in sortedFiles)
            {
                // The index is the entry's position at insertion time. In the environment dropdown
                // the first space gets 1, because "Physical space" already occupies 0.
                dropdown.options.Add(new OptionDataFile(fileInfo, _defaultThumbnail, Color.grey, dropdown.options.Count));
            }

            dropdown.RefreshShownValue();

            // Update thumbnails
            var storageManager = MonoSingleton<ContentSpaceManager>.Instance.StorageManager;
            // Walks all options, including any added before this call. Entries without a FileInfo,
            // like "Physical space", are skipped.
            foreach (var option in dropdown.options)
            {
                var optionFile = option as OptionDataFile;
                if (optionFile is not null)
                {
                    var fileInfo = optionFile.FileInfo;
                    if (fileInfo is not null)
                    {
                        storageManager.GetThumbnail(fileInfo, (imageBytes) =>
                        {
                            // The 2x2 size is only a placeholder; LoadImage replaces the size with
                            // that of the decoded image.
                            var tex = new Texture2D(2, 2);
                            if (tex.LoadImage(imageBytes))
                            {
                                var thumbnail = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                                optionFile.image = thumbnail;
                                optionFile.color = Color.white;
                                cachedSprites.Add(thumbnail);

                                // Only an UpdatableDropdown can redraw one item in place; with a
                                // plain dropdown the new image shows the next time the list is
                                // drawn.
                                if (dropdown is UpdatableDropdown ud)
                                    ud.UpdateItem(optionFile.Index);
                            }
                            else
                            {
                                // Decoding failed, so the unused texture is destroyed instead of
                                // being kept.
                                Destroy(tex);
                            }
                        }, (error) => Debug.LogWarning($"NewProcedureMenuController: Error retrieving space thumbnail '{error.ErrorText}'", this));
                    }
                }
            }
        }

        /// <summary>
        /// Returns to the procedure builder menu without creating anything.
        /// </summary>
        private void OnCloseButtonClicked()
        {
            _procedureBuilderMenu.Open();
        }

        // QR Code Mode

        // Visual checkbox setup
        private void SelectQrCodeMode(ContentSpaceSetup.EQrCodeType mode)
        {
            _qrCodeNoneToggle.SetIsOnWithoutNotify(mode == ContentSpaceSetup.EQrCodeType.NoMercTracking);
            _qrCodeWallMountedToggle.SetIsOnWithoutNotify(mode == ContentSpaceSetup.EQrCodeType.QrCodeWallMounted);
            _qrCodeFloorMountedToggle.SetIsOnWithoutNotify(mode == ContentSpaceSetup.EQrCodeType.QrCodeFloorMounted);
        }

        // Input
        private async void OnSetLocalPathFileBrowserButtonClicked()
        {
            _isFileBrowserOpen = true;
            var path = await FileBrowser.OpenFolder("Select procedure destination", _setLocalPathInput.text);
            _isFileBrowserOpen = false;

            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            if(!ValidateLocalFolderInput(path))
                return;

            // Escape the backslashes for the code further down the chain
            // that actually accesses the path
            _setLocalPathInput.text = InputLimiter.EscapeAllBackslashes(path);
        }

        /// <summary>
        /// Hides the menu during creation. A non-null result is an error message, so the menu is
        /// shown again with a popup. Null means success, or that validation already showed its own
        /// popup and re-showed the menu. Any exception is logged and reported with a generic
        /// message.
        /// </summary>
        private async void OnCreateButtonClicked()
        {
            string result = null;
            // The template is used only if the advanced section is expanded and the checkbox is
            // on; UpdateLaunchButtonState applies the same rule.
            _useTemplate = _isAdvancedExpanded && _useTemplateCheckbox.isOn;
            this.gameObject.SetActive(false);

            try
            {
                result = await CreateInner();
            }
            catch(Exception e)
            {
                result = "Failed to create new procedure workspace";
                Debug.LogException(e);
            }

            if (!string.IsNullOrEmpty(result))
            {
                // Activate again so we can see a failure
                this.gameObject.SetActive(true);

                // Broadcast error message
                ShowValidationErrorPopup(result);
            }
        }

        /// <summary>
        /// Validates the inputs, picks the environment file, writes or clones the procedure on disk
        /// and uploads it. It then stores the edit paths in prefs and state and starts the session.
        /// Failures return a message, except those whose validation already showed a popup; those
        /// return null after re-showing the menu.
        /// </summary>
        private async Task<string> CreateInner()
        {
            /* 0. Validate input */

            var escapedLocalPath = InputLimiter.UnescapeBackslashes(_setLocalPathInput.text);
            // Validation runs again here because the folder may have changed since the button was
            // enabled; it also refreshes _workFolderPath.
            if (!ValidateLocalFolderInput(escapedLocalPath) ||
                _workFolderPath == null)
            {
                // Re-show the menu and error out
                this.gameObject.SetActive(true);
                return null;
            }


            if (_useTemplate)
            {
                if (!_templateUseBackend && !ValidateLocalTemplateProcedure(_fromLocalInput.text))
                {
                    // Re-show the menu and error out
                    this.gameObject.SetActive(true);
                    return null;
                }
                else if (_templateUseBackend && (string.IsNullOrEmpty(_fromBackendDropdown.captionText.text) || _fromBackendDropdown.captionText.text.Length <= 1))
                {
                    return "Missing caption";
                }
            }

            /* 1. Load space */

            BackendFileInfo environmentFile = null;
            // Physical space and no custom replacement space?
            if (IsPhysicalSpaceSelected())
            {
                // The physical space has no dropdown file, so the environment to load comes from
                // the content space manager instead.
                environmentFile = await MonoSingleton<ContentSpaceManager>.Instance.GetARReplacementEnvironment();
            }
            else
            {
                // The selected entry must carry a backend file; anything else is reported as a
                // space that could not be found.
                environmentFile = (_setEnvironmentDropdown.options[_setEnvironmentDropdown.value] as OptionDataFile)
                    ?.FileInfo;
                if (environmentFile is null)
                {
                    Debug.LogError(
                        $"NewProcedureMenuController.OnCreateButtonClicked: Couldn't find the selected space '{_setEnvironmentDropdown.captionText.text}' in the space list",
                        this);
                    // Re-show the menu and error out
                    this.gameObject.SetActive(true);

                    return $"Couldn't find the selected space '{_setEnvironmentDropdown.captionText.text}'";
                }
            }

            /* 2. Setup edit folder */

            // Create procedure on disk
            string procedureFilePath;
            byte[] procedureFileData;
            if (_useTemplate)
            {
                (procedureFilePath, procedureFileData) = await CloneExistingProcedure();
            }
            else
            {
                (procedureFilePath, procedureFileData) = await CreateNewProcedure();
            }

            if (string.IsNullOrEmpty(procedureFilePath) ||
                procedureFileData is null)
            {
                // Error out
                return "Failed to create procedure";
            }
            else
            {
                ProcedureManagerState procedureManagerState = SynergyStateManager.GetSingleton<ProcedureManagerState>();

                // Upload procedure
                var fileExtension = FileUtilities.GetExtension(FileType.SynergyProcedure);
                // The upload name is the trimmed procedure name plus the procedure extension,
                // independent of the file name on disk.
                _uploadedProcedureFile = await procedureManagerState.ProcedureManager.UploadProcedure(procedureFileData, _newProcedureTitle + "." + fileExtension, procedureFilePath);

                // Change root path
                var procedureContainerFolder = Directory.GetParent(procedureFilePath)?.Parent?.FullName;
                if (string.IsNullOrEmpty(procedureContainerFolder) || _uploadedProcedureFile == null)
                {
                    Debug.LogError($"NewProcedureMenuController.OnCreateButtonClicked: Couldn't get root procedure path from file '{procedureFilePath}'", this);
                    return $"Couldn't get root procedure path from file '{procedureFilePath}'";
                }

                /* 3. Launch server */
                _procedureBuilderMenu.Close();


                // Persists the root path, the last edited name and the work folder in prefs,
                // mirrors them in procedure manager state, and switches the manager to edit mode
                // before the session starts.
                ProcedureManager.SetPrefsProcedureRootPath(procedureContainerFolder);
                _procedureManagerState.ProcedureEditRootPath.Set(procedureContainerFolder);
                ProcedureManager.SetPrefsLastEditedNameWithExt(_newProcedureTitle);
                _procedureManagerState.LastEditedProcedureName.Set(_newProcedureTitle);
                ProcedureManager.SetPrefsLastEditPath(_workFolderPath);
                _procedureManagerState.ProcedureManager.ChangeProcedureMode(ProcedureManagerState.Mode.Edit);

                // This call ends the NewProcedureMenu context
                CreateNewRoom(environmentFile);

                // Return a success state
                return null;
            }
        }
        /// <summary>
        /// Makes sure the work folder exists. It then builds a procedure with a fresh GUID, version
        /// "1.0" and the current suggested and internal format versions, writes it as
        /// &lt;name&gt;.&lt;ext&gt; inside that folder, and creates the data subfolders. The path
        /// and bytes are returned for the upload.
        /// </summary>
        private async Task<(string, byte[])> CreateNewProcedure()
        {
            // Setup folder
            var directory = _workFolderPath;
            if (!Directory.Exists(directory))
                Directory.CreateDirectory(directory);

            // Create procedure file
            var procedureName = _procedureNameInput.text.Trim();
            _newProcedureTitle = procedureName;
            Procedure procedure = new Procedure()
            {
                Title = procedureName,
                ID = Guid.NewGuid().ToString(),
                Version = "1.0",
                MeltaTroVersion = ProcedureVersioningUtils.GetLatestSuggestedVersion().ToList(),
                InternalFormatCount = ProcedureVersioningUtils.GetCurrentInternalTarget(),
                PanelPosition = new Vector3(IsPhysicalSpaceSelected() && GetQrModeChoice() == ContentSpaceSetup.EQrCodeType.QrCodeWallMounted ? -0.7f : 0, 1.5f, 0),
                PlacementBounds = new Bounds(new Vector3(0, 0.5f, 0), Vector3.one),
                FreeBoundsPlacement = true,
            };

            var extensionWithoutPeriod = FileUtilities.GetExtension(FileType.SynergyProcedure);
            procedureName += $".{extensionWithoutPeriod}";
            var procedurePath = Path.Combine(directory, procedureName);

            var data = ProcedureFileUtils.SerializeFileProcedure(procedure);
            await File.WriteAllBytesAsync(procedurePath, data);

            SetupProcedureFolders(directory);

            return (procedurePath, data);
        }

        /// <summary>
        /// Creates data/common/Models and data/en_us under the procedure folder. Each step skips
        /// folders that already exist, so repeated calls are harmless.
        /// </summary>
        private void SetupProcedureFolders(string procedureDirectory)
        {
            // Setup internal folders
            var subFolder = Path.Combine(procedureDirectory, "data");
            if (!System.IO.Directory.Exists(subFolder))
                System.IO.Directory.CreateDirectory(subFolder);

            var commonFolder = Path.Combine(subFolder, "common");
            if (!System.IO.Directory.Exists(commonFolder))
                System.IO.Directory.CreateDirectory(commonFolder);

            var localizationFolder = Path.Combine(subFolder, "en_us");
            if (!System.IO.Directory.Exists(localizationFolder))
                System.IO.Directory.CreateDirectory(localizationFolder);

            var modelsFolder = Path.Combine(commonFolder, "Models");
            if (!System.IO.Directory.Exists(modelsFolder))
                System.IO.Directory.CreateDirectory(modelsFolder);
        }

        /// <summary>
        /// Resolves the template file (downloaded from the backend, or taken from the local input)
        /// and copies its whole parent folder into the work folder. It renames the copied file to
        /// the new name, upgrades it through the listed conversion levels, and gives it a new
        /// title, GUID and version. Each failure path returns (null, null), which CreateInner turns
        /// into its "Failed to create procedure" result.
        /// </summary>
        private async Task<(string, byte[])> CloneExistingProcedure()
        {
            SynergyPopup popup = null;
            try
            {
                /* 1. Setup new directory */
                popup = MonoSingleton<PopupManager>.Instance.CallProgressSpinner("Cloning procedure", false, SynergyPopup.ColorTheme.Info, null, null);
                string procedureName = _procedureNameInput.text.Trim();

                var newDirectory = _workFolderPath;

                /* 2. Get/download existing procedure file */
                string existingProcedureFilePath;
                if (_templateUseBackend)
                {
                    var selectedFile = (_fromBackendDropdown.options[_fromBackendDropdown.value] as OptionDataFile)?.FileInfo;
                    if (selectedFile != null)
                    {
                        var procedureFile = await ProcedureMenuUtils.DownloadProcedureFromBackend(selectedFile);
                        existingProcedureFilePath = procedureFile?.Path;
                    }
                    else
                    {
                        existingProcedureFilePath = null;
                    }
                }
                else
                {
                    existingProcedureFilePath = _fromLocalInput.text;
                }


                // A backend file that could not be downloaded, or an empty local input, ends here
                // before any folder is created.
                if (string.IsNullOrEmpty(existingProcedureFilePath))
                {
                    _procedureBuilderMenu.Close();
                    ShowValidationErrorPopup("Could not download all of existing procedure");
                    return (null, null);
                }

                // Get directory
                var existingProcedureDir = Directory.GetParent(existingProcedureFilePath);
                if (existingProcedureDir is null)
                {
                    ShowValidationErrorPopup("The folder structure of the existing procedure is invalid.");
                    return (null, null);
                }

                /* 3. Copy files over to new directory */
                if (!Directory.Exists(newDirectory))
                    Directory.CreateDirectory(newDirectory);

                Debug.Log("copying to new Directory " + newDirectory);
                // Every file and subfolder next to the template is copied, so data folders and
                // assets come along with the procedure file.
                CopyDirectoryContent(existingProcedureDir.FullName, newDirectory);

                // Make sure that the new procedure file now exists
                var newProcedureFilePath = Path.Combine(newDirectory, Path.GetFileName(existingProcedureFilePath));
                if (!File.Exists(newProcedureFilePath))
                {
                    Debug.LogError("NewProcedureMenuController.CloneExistingProcedure: Couldn't find procedure file - something went wrong when cloning to new directory", this);
                    ClearTemporaryDirectories(existingProcedureDir.FullName);
                    return (null, null);
                }

                // Make sure that the new procedure file has the updated title and
                // uses the correct filename (title may have changed from existing procedure)
                var newProcedureFileExtension = FileUtilities.GetExtension(FileType.SynergyProcedure);
                var newProcedureFile = Path.Combine(newDirectory, $"{procedureName}.{newProcedureFileExtension}");
                if (newProcedureFilePath != newProcedureFile)
                {
                    File.Move(newProcedureFilePath, newProcedureFile);
                }

                byte[] data = await File.ReadAllBytesAsync(newProcedureFile);
                var procedure = ProcedureFileUtils.DeserializeProcedure(data);
                // Conversions are applied in this order, each bringing the procedure to at least
                // that level, before the file is written back.
                ProcedureVersioningUtils.UpgradeToAtLeast(procedure, ProcedureVersioningUtils.ConversionLevel
                    .NewLanguageSetup);
                ProcedureVersioningUtils.UpgradeToAtLeast(procedure, ProcedureVersioningUtils.ConversionLevel
                    .EventsLinearTimelineFormat);
                ProcedureVersioningUtils.UpgradeToAtLeast(procedure, ProcedureVersioningUtils.ConversionLevel
                    .EventGroups);
                ProcedureVersioningUtils.UpgradeToAtLeast(procedure, ProcedureVersioningUtils.ConversionLevel
                    .ToggleEventConfigurationActionToOneList);
                ProcedureVersioningUtils.UpgradeToAtLeast(procedure, ProcedureVersioningUtils.ConversionLevel
                    .GuidanceOverrideToShortFormat);


                /* 4. Update new procedure title and GUID */
                procedure.Title = procedureName;
                procedure.ID = Guid.NewGuid().ToString();
                procedure.MeltaTroVersion = new List<int>(ProcedureVersioningUtils.GetLatestSuggestedVersion());

                data = ProcedureFileUtils.SerializeFileProcedure(procedure);
                await File.WriteAllBytesAsync(newProcedureFile, data);

                /* 5. Upload procedure */
                _newProcedureTitle = procedureName;

                /* 6. Clear intermediary files (created by downloading a procedure) */
                ClearTemporaryDirectories(existingProcedureDir.FullName);

                return (newProcedureFile, data);
            }
            finally
            {
                // Closes the spinner on every exit path, including early returns and exceptions.
                popup?.ClosePopup();
            }
        }
        /// <summary>
        /// Deletes the downloaded template folder recursively, and only when the template came from
        /// the backend.
        /// </summary>
        private void ClearTemporaryDirectories(string existingProcedurePath)
        {
            if (!_templateUseBackend)
                return;

            // Delete every procedure hierarchy downloaded
            Directory.Delete(existingProcedurePath, true);
        }

        /* Event handling: General settings */

        // Input
        private void OnUseTemplateCheckboxChanged(bool isOn)
        {
            _fromBackendRadioButton.interactable = isOn;
            _fromBackendDropdown.interactable = isOn && _fromBackendRadioButton.isOn;

            _fromLocalRadioButton.interactable = isOn;
            _fromLocalInput.interactable = isOn && _fromLocalRadioButton.isOn;
            _fromLocalInputFileBrowserButton.interactable = isOn && _fromLocalRadioButton.isOn;

            UpdateInteractableVisuals();
        }

        /// <summary>
        /// Dims each template group to half alpha while its radio button cannot be used.
        /// </summary>
        private void UpdateInteractableVisuals()
        {
            _backendCanvasGroup.alpha = _fromBackendRadioButton.interactable ? 1 : 0.5f;
            _localCanvasGroup.alpha = _fromLocalRadioButton.interactable ? 1 : 0.5f;
        }

        /// <summary>
        /// The two radio buttons are kept mutually exclusive by hand; the other one is set without
        /// notify so its handler does not run back into this one.
        /// </summary>
        private void OnFromBackendRadioButtonChanged(bool isOn)
        {
            _fromLocalRadioButton.SetIsOnWithoutNotify(!isOn);
            _fromLocalInput.interactable = !isOn;
            _fromLocalInputFileBrowserButton.interactable = !isOn;
            _fromBackendDropdown.interactable = isOn;
            UpdateInteractableVisuals();
            UpdateLaunchButtonState();
        }
        private void OnFromLocalRadioButtonChanged(bool isOn)
        {
            _fromBackendRadioButton.SetIsOnWithoutNotify(!isOn);
            _fromBackendDropdown.interactable = !isOn;
            _fromLocalInput.interactable = isOn;
            _fromLocalInputFileBrowserButton.interactable = isOn;
            UpdateInteractableVisuals();
            UpdateLaunchButtonState();
        }

        /// <summary>
        /// Opens a single-file dialog filtered to the procedure extension. Cancellation leaves the
        /// input unchanged, and the chosen path is stored only if it passes template validation.
        /// </summary>
        private async void OnFromLocalFileBrowserButtonClicked()
        {
            _isFileBrowserOpen = true;
            var extensionWithoutPeriod = FileUtilities.GetExtension(FileType.SynergyProcedure);
            var filePath = await FileBrowser.OpenSingleFile("Select procedure file", "", "", extensionWithoutPeriod);
            _isFileBrowserOpen = false;

            if (string.IsNullOrEmpty(filePath))
                return;

            if (!ValidateLocalTemplateProcedure(filePath))
                return;

            _fromLocalInput.text = filePath;
        }

        /// <summary>
        /// Setting the text fires OnStringInputChanged, which also hides the reset button now that
        /// the path equals the default.
        /// </summary>
        private void OnResetDefaultPathClicked()
        {
            // Escape the backslashes for the code further down the chain
            // that actually accesses the path
            _setLocalPathInput.text = InputLimiter.EscapeAllBackslashes(DefaultLocalPath);
        }


        /// <summary>
        /// The work folder path depends on the procedure name, so the folder is re-validated on
        /// every name change before the button state is updated.
        /// </summary>
        private void OnNameInputChanged(string input)
        {
            var localPath = InputLimiter.UnescapeBackslashes(_setLocalPathInput.text);
            ValidateLocalFolderInput(localPath);
            OnStringInputChanged(input);
        }
        private void OnStringInputChanged(string input)
        {
            UpdateLaunchButtonState();
        }

        /// <summary>
        /// Shared by both dropdowns. A change in the environment dropdown may switch between
        /// physical and backend space, so the physical options panel is refreshed.
        /// </summary>
        private void OnDropdownInputChanged(int index)
        {
            UpdateLaunchButtonState();
            UpdatePhysicalSpaceOptionsState();
        }

        private void UpdatePhysicalSpaceOptionsState()
        {
            RefreshPhysicalSpaceOptionsState(IsPhysicalSpaceSelected());
        }


        /// <summary>
        /// Shows the reset button only while the unescaped path differs from the default. Create is
        /// disabled if the name, space name, path or environment caption is empty, or no work
        /// folder was computed. With the template section active it also needs a chosen template;
        /// otherwise it is enabled.
        /// </summary>
        protected override void UpdateLaunchButtonState()
        {
            if (_resetLocalPathButton != null)
            {
                _resetLocalPathButton.gameObject.SetActive(InputLimiter.UnescapeBackslashes(_setLocalPathInput.text) != DefaultLocalPath);
            }

            if (string.IsNullOrEmpty(_procedureNameInput.text.Trim()) ||
                string.IsNullOrEmpty(_spaceNameInput.text.Trim()) ||
                 string.IsNullOrEmpty(_setLocalPathInput.text) ||
                 string.IsNullOrEmpty(_setEnvironmentDropdown.captionText.text) ||
                 _workFolderPath == null)
            {
                _createProcedureButton.interactable = false;
            }
            else if (_isAdvancedExpanded && _useTemplateCheckbox.isOn)
            {
                if (_templateUseBackend)
                {
                    _createProcedureButton.interactable = !string.IsNullOrEmpty(_fromBackendDropdown.captionText.text) && _fromBackendDropdown.captionText.text.Length > 1;
                }
                else
                {
                    _createProcedureButton.interactable = !string.IsNullOrEmpty(_fromLocalInput.text);
                }
            }
            else
            {
                _createProcedureButton.interactable = true;
            }
        }


        // Spawn room
        private void CreateNewRoom(BackendFileInfo environmentFile)
        {
            new CustomAnalyticsEvent($"PBCreateProcedure", new Dictionary<string, object>
            {
                { "System", SystemInfo.deviceModel },
                { "DeviceID", SystemInfo.deviceUniqueIdentifier },
                { "User", _userState.UserLoginName },
            });

            _procedureManagerState.ProcedureManager.ChangeProcedureMode(ProcedureManagerState.Mode.Edit);

            var peer = global::BelvoTo.Multiplayer.MatchMakerReference.Implementation;
            var userName = peer.UserDisplayName;
            var maxPlayers = 25;
            // Without a display name the session gets a generic name; otherwise the name is built
            // by MakeRoomNameFromUserName.
            var sessionName = string.IsNullOrEmpty(userName) ? "Procedure session" : MakeRoomNameFromUserName(userName);

            // Set before starting the session so the load-state callback is not ignored if it
            // fires during the call.
            _isWaitingForSpaceLoaded = true;
            _sessionState.CallbackHandler.StartNewContentSpaceSession(environmentFile, sessionName, "", maxPlayers, IsPhysicalSpaceSelected(), true);
        }

        /// <summary>
        /// Spawns the procedure that CreateInner uploaded into the now-ready space.
        /// </summary>
        private void OnContentSpaceLoaded()
        {
            SpawnProcedure(_uploadedProcedureFile);
        }

        // Error handling
        private void CloseAndReport(string message, string debugLog)
        {
            Debug.LogError(debugLog, this);
            CloseProgressPopup();

            MonoSingleton<PopupManager>.Instance.CallFadePopup(new PopupSettings() {
                Message = message,
                MessageType = PopupManager.MessageType.CriticalError
            });
        }

        /// <summary>
        /// Safe to call repeatedly; the field is cleared so a later call does nothing.
        /// </summary>
        private void CloseProgressPopup()
        {
            if (_progressPopup != null)
            {
                _progressPopup.ClosePopup();
            }

            _progressPopup = null;
        }

        // Procedure space setup
        private async Task SpawnProcedure(BackendFileInfo procedureFileInfo)
        {
            // The 1.5 m offset and the 180 degree turn apply only to a wall-mounted QR code in a
            // physical space.
            var isQR = IsPhysicalSpaceSelected() && GetQrModeChoice() == ContentSpaceSetup.EQrCodeType.QrCodeWallMounted;
            var yOffset = isQR ? 1.5f : 0;
            var startPos = IsPhysicalSpaceSelected()
                ? Vector3.up * yOffset
                : CommonSetupScript.StaticReference.ContentSystemLoaderBase.playerStartPosition;
            var startForward = IsPhysicalSpaceSelected() ? Vector3.forward : CommonSetupScript.StaticReference.ContentSystemLoaderBase.playerStartLookDirection;
            var procedurePos = WorldspacePlacer.CalculateIdealPosition(startForward, startPos, 1.8f);
            var procedureRot = WorldspacePlacer.CalculateIdealRotation(startForward);
            // Snaps the yaw to the nearest multiple of 90 degrees. Example: 130 / 90 = 1.44, which
            // rounds to 1 and gives 90 degrees.
            procedureRot = Quaternion.Euler(0, Mathf.Round(procedureRot.eulerAngles.y / 90f) * 90f, 0);
            if (isQR)
                procedureRot *= Quaternion.Euler(0, 180, 0);

            // Move player to default position
            if (IsPhysicalSpaceSelected())
            {
                MonoSingleton<ContentSpaceManager>.Instance.OnMasterPositionFound(procedurePos,
                    Quaternion.identity, yOffset);
                MonoSingleton<ContentSpaceManager>.Instance.OnMasterPositionStabilized();
            }

            // Physical space always at 0 height
            if (IsPhysicalSpaceSelected())
            {
                MonoSingleton<ContentSpaceManager>.Instance.CurrentContentSpace.IsARSpace = true;
                MonoSingleton<ContentSpaceManager>.Instance.CurrentContentSpace.IsQrSpace = GetQrModeChoice() != ContentSpaceSetup.EQrCodeType.NoMercTracking;
                MonoSingleton<ContentSpaceManager>.Instance.CurrentContentSpace.QrCodeType = GetQrModeChoice();
                // Height is zeroed after the master position was set with the offset, so the
                // procedure itself stands on the floor.
                procedurePos.y = 0;
            }

            // Wrap backend file info in a content viewer and spawn it
            var procedureContent = ContentViewerSetup.WrapBackendFileInfo(procedureFileInfo);
            var tcs = new TaskCompletionSource<string>();
            CommonSetupScript.StaticReference.ContentBoardSync.SpawnContent(procedureContent, procedurePos, procedureRot, s => tcs.SetResult(s));

            // Add timeout
            if (await Task.WhenAny(tcs.Task, Task.Delay(3000)) != tcs.Task)
            {
                CloseAndReport("Could not create procedure", "Spawn of procedure timed out");
                return;
            }
            var viewer = ContentViewerUniqueIdManager.GetGameObjectImmediately(tcs.Task.Result)?.GetComponent<ViewerRoot>();

            // Make files read-only so that they don't get overridden
            MonoSingleton<ObjectInteractionManager>.Instance.DeselectActiveGameObject();
            viewer.SetToggleLock(true, true);

            // Wait until procedure is loaded
            var startTime = Time.time;
            // Polls every 100 ms and gives up after 30 s, carrying on even if the procedure never
            // opened.
            while (!CommonSetupScript.StaticReference.ProcedureEditor.ProcedureOpened && Time.time - startTime <= 30)
            {
                await Task.Delay(100);
            }

            MonoSingleton<ContentSpaceManager>.Instance.MovePlayerToStartPosition();

            // Complete
            await SaveNewSpace();
        }

        /// <summary>
        /// Marks the active space as AR, and as QR if a QR mode other than none is chosen. It
        /// captures a panorama when a panorama spawner exists, titles the space with the trimmed
        /// space name and saves it. It returns once the save completes or fails.
        /// </summary>
        private async Task SaveNewSpace()
        {
            var contentSpaceManager = MonoSingleton<ContentSpaceManager>.Instance;

            // Setup space
            contentSpaceManager.ActiveContentSpace.IsARSpace = IsPhysicalSpaceSelected();
            contentSpaceManager.ActiveContentSpace.IsQrSpace = IsPhysicalSpaceSelected() && GetQrModeChoice() != ContentSpaceSetup.EQrCodeType.NoMercTracking;

            // Set new space name
            var spaceName = _spaceNameInput.text.Trim();

            // Take panorama and thumbnail
            var spawnVRPanorama = FindObjectOfType<SpawnVRPanorama>() as SpawnVRPanorama;
            if (spawnVRPanorama != null)
            {
                var panoramaCompletion = new TaskCompletionSource<bool>();
                spawnVRPanorama.TakePanorama(() => panoramaCompletion.SetResult(true));
                await panoramaCompletion.Task;
            }

            // Save space
            var saveCompletion = new TaskCompletionSource<BackendFileInfo>();

            contentSpaceManager.ActiveContentSpace.Title = spaceName;
            contentSpaceManager.SaveContentSpace(spawnVRPanorama?.TakeThumbnail(), spawnVRPanorama?.PanoThumbnailImage, false,
                savedFile => OnContentSpaceSaved(savedFile, saveCompletion),
                onFailedSaving: msg =>
                {
                    CloseAndReport("Could not create procedure", msg.ToString());
                    saveCompletion.SetResult(null);
                });

            await saveCompletion.Task;
        }

        /// <summary>
        /// Wall-mounted takes precedence over floor-mounted if both toggles are on; with neither on
        /// the result is no QR tracking.
        /// </summary>
        private ContentSpaceSetup.EQrCodeType GetQrModeChoice()
        {
            if (_qrCodeWallMountedToggle.isOn)
                return ContentSpaceSetup.EQrCodeType.QrCodeWallMounted;
            if (_qrCodeFloorMountedToggle.isOn)
                return ContentSpaceSetup.EQrCodeType.QrCodeFloorMounted;

            // Fallback to regular
            return ContentSpaceSetup.EQrCodeType.NoMercTracking;
        }

        /// <summary>
        /// Stores the saved space id as a room custom property so others in the room can load the
        /// same space, and stores it in prefs. It then uploads the latest procedure changes behind
        /// a spinner, completes the save task and closes the spinner.
        /// </summary>
        private async Task OnContentSpaceSaved(BackendFileInfo savedFile, TaskCompletionSource<BackendFileInfo> saveCompletion)
        {
            Hashtable props = new Hashtable
            {
                {"LoadedSpace_Key", savedFile.id}, //store the room key for everyone
            };

            PhotonNetwork.CurrentRoom.SetCustomProperties(props);

            // Setup procedure save preferences
            ProcedureManager.SetPrefsProcedureSpace(savedFile.id);

            // Show progress
            _progressPopup = MonoSingleton<PopupManager>.Instance.CallProgressSpinner("Finishing setup", true, SynergyPopup.ColorTheme.Info);

            // Make sure that last changes are uploaded
            try
            {
                await CommonSetupScript.StaticReference.ProcedureEditor.SaveToBackend(false);
            }
            catch (Exception e)
            {
                // Procedure stays in local storage and will be re-uploaded by ProcedureManager in next call
                Debug.LogException(e);
            }
            // Complete
            saveCompletion.SetResult(savedFile);
            CloseProgressPopup();
        }

        /* Event handling: Input directory validation */
        private bool ValidateLocalFolderInput(string directory)
        {
            _workFolderPath = null;

            if (directory.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
            {
                ShowValidationErrorPopup("The selected folder path contains invalid characters.");
                return false;
            }

            if (!Directory.Exists(directory))
            {
                ShowValidationErrorPopup("The selected local folder does not exist.");
                return false;
            }

            if (File.GetAttributes(directory).HasFlag(FileAttributes.ReadOnly))
            {
                ShowValidationErrorPopup("The selected folder is read-only.");
                return false;
            }

            var extensionWithoutPeriod = FileUtilities.GetExtension(FileType.SynergyProcedure);
            if (Directory.GetFiles(directory, $"*.{extensionWithoutPeriod}").Length > 0)
            {
                ShowValidationErrorPopup("The selected local folder already contains a procedure.");
                return false;
            }

            var procedureName = _procedureNameInput.text.Trim();
            if (!string.IsNullOrEmpty(procedureName))
                _workFolderPath = ProcedureMenuUtils.GetUniqueDirName($"{Path.Combine(directory, procedureName)}", "");

            return true;
        }

        /// <summary>
        /// Accepts a file only if it has the procedure extension, exists and sits in a folder named
        /// exactly like the file without extension. Example: ...\Pump\Pump.&lt;ext&gt; passes,
        /// ...\Templates\Pump.&lt;ext&gt; fails.
        /// </summary>
        private bool ValidateLocalTemplateProcedure(string procedurePath)
        {
            var extensionWithoutPeriod = FileUtilities.GetExtension(FileType.SynergyProcedure);
            if (!procedurePath.EndsWith($".{extensionWithoutPeriod}"))
            {
                ShowValidationErrorPopup("The selected local procedure path does not point to a valid procedure file.");
                return false;
            }
            if (!File.Exists(procedurePath))
            {
                ShowValidationErrorPopup("The selected local procedure file doesn't exist.");
                return false;
            }

            // A file at a drive root has no parent, so the name is null and the file is rejected.
            var containingFolderName = Directory.GetParent(procedurePath)?.Name;
            if (string.IsNullOrEmpty(containingFolderName))
            {
                ShowValidationErrorPopup($"The procedure may not be placed in the system root but should be in a parent directory named after the procedure.");
                return false;
            }
            if (containingFolderName != Path.GetFileNameWithoutExtension(procedurePath))
            {
                ShowValidationErrorPopup($"The parent directory should be named after the procedure.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// All validation and creation errors use the same fading popup styled as a critical error.
        /// </summary>
        private void ShowValidationErrorPopup(string message)
        {
            PopupSettings settings = new PopupSettings()
            {
                Message = message,
                MessageType = PopupManager.MessageType.CriticalError
            };
            MonoSingleton<PopupManager>.Instance.CallFadePopup(settings);
        }

        /// <summary>
        /// Splits Application.version on dots and parses up to three parts; missing parts stay 0.
        /// Example: "2.5" gives [2, 5, 0], and a fourth part is ignored. A non-numeric part makes
        /// int.Parse throw.
        /// </summary>
        private static List<int> ReadSXRVersionFromPlayerSettings()
        {
            int[] versionNumbers = new int[3];
            string[] nums = Application.version.Split('.');
            if (nums.Length > 0)
            {
                versionNumbers[0] = int.Parse(nums[0]);
                if (nums.Length > 1)
                {
                    versionNumbers[1] = int.Parse(nums[1]);
                    if (nums.Length > 2)
                    {
                        versionNumbers[2] = int.Parse(nums[2]);
                    }
                }
            }

            return new List<int>(versionNumbers);
        }

        /// <summary>
        /// Example: "Admin" becomes "Admin's procedure session" and "Admins" becomes "Admins'
        /// procedure session".
        /// </summary>
        private static string MakeRoomNameFromUserName(string userName)
        {
            string roomName = userName;
            if (roomName.EndsWith("s"))
                roomName += "' procedure session";
            else
                roomName += "'s procedure session";

            return roomName;
        }

        /// <summary>
        /// Copies files first and then recurses into each subfolder, creating destination folders
        /// as needed. Existing files with the same name are overwritten.
        /// </summary>
        private static void CopyDirectoryContent(string sourceDir, string destinationDir)
        {
            // Ensure the destination directory exists
            if (!Directory.Exists(destinationDir))
            {
                Directory.CreateDirectory(destinationDir);
            }

            // Copy all files into the new directory
            foreach (string filePath in Directory.GetFiles(sourceDir))
            {
                string fileName = Path.GetFileName(filePath); // Extract the file name
                string destFilePath = Path.Combine(destinationDir, fileName); // Get the dest file path
                File.Copy(filePath, destFilePath, true); // Copy the file, allowing overwrite
            }

            // Recursively copy subdirectories and their contents
            foreach (string subDirPath in Directory.GetDirectories(sourceDir))
            {
                string subDirName = Path.GetFileName(subDirPath); // Extract the subdirectory name
                string destSubDirPath = Path.Combine(destinationDir, subDirName); // Get the dest subdirectory path
                CopyDirectoryContent(subDirPath, destSubDirPath); // Recursive copy
            }
        }

        /// <summary>
        /// Relies on PopulateEnvironmentDropdown always putting the "Physical space" entry at index
        /// 0.
        /// </summary>
        private bool IsPhysicalSpaceSelected()
        {
            return _setEnvironmentDropdown.value == 0;
        }

        /// <summary>
        /// Returns early when the panel already matches, so its height is never added or subtracted
        /// twice. Example: with the options 120 high, expanding grows the menu panel from 600 to
        /// 720 and moves the advanced button 120 down; collapsing reverses both.
        /// </summary>
        private void RefreshPhysicalSpaceOptionsState(bool expanded)
        {
            // Update only on change
            if (_physicalSpaceOptions.gameObject.activeSelf == expanded)
                return;

            _physicalSpaceOptions.gameObject.SetActive(expanded);

            // Update size of panel
            var size = expanded ? _physicalSpaceOptions.rect.height : -_physicalSpaceOptions.rect.height;

            var menuPanelTargetHeight = _menuPanel.rect.height + size;
            _menuPanel.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, menuPanelTargetHeight);

            var advancedButtonRectTransform = _advancedSectionButton.GetComponent<RectTransform>();
            advancedButtonRectTransform.anchoredPosition = new Vector2(advancedButtonRectTransform.anchoredPosition.x, advancedButtonRectTransform.anchoredPosition.y - size);
        }


        /// <summary>
        /// Orders by display title and breaks ties by id, so files with equal titles still get a
        /// stable order.
        /// </summary>
        private static int FileInfoTitleComparer<T>(T a, T b) where T : BackendFileInfo
        {
            var aTitle = a.GetDisplayTitle();
            var bTitle = b.GetDisplayTitle();
            var c = aTitle.CompareTo(bTitle);

            return c != 0 ? c : a.id.CompareTo(b.id);
        }
    }
}
