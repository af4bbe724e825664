/*
 * Drives a menu where the user picks a content space that has a published procedure file attached,
 * settles on a local work folder, and then opens the procedure for editing in a multiplayer
 * session in that space. Each time the menu is enabled it clears the selection and requests two
 * lists: the space list through the shared space state, and the procedure files from the content
 * manager. The dropdown is built only once both lists have arrived, with thumbnails filled in
 * later, and then the last edited space is re-selected from stored preferences. Choosing a space
 * fetches the procedure file to read its internal ID and searches the disk for a matching work
 * folder, one search at a time under a semaphore. The open button sorts the folder into Empty,
 * Existing or Invalid, then downloads and opens, opens directly, or first asks before overwriting.
 * Popups are tracked in two fields so that at most one progress spinner and one dialog are open at
 * once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Extensions;
using Pelberia.Common.Setup;
using Pelberia.Common.UI;
using Synergy.Modules.PopupSystem;
using Synergy.StateManager;
using TMPro;
using BelvoTo.ContentSystem;
using BelvoTo.ContentSystem.DataManagement;
using BelvoTo.ContentSystem.Tags;
using BelvoTo.InternalBackend;
using BelvoTo.InternalBackend.Analytics;
using BelvoTo.Multiplayer;
using BelvoTo.Synergy.Shared;
using BelvoTo.Utilities;
using Common.CVI;

namespace Pelberia.Common.Procedures
{
    public class OpenProcedureMenuController : ProcedureMenuController
    {
        /// <summary>
        /// How the chosen local folder is classified. Invalid blocks opening. Empty means the
        /// procedure must be downloaded into the folder, which is created if needed. Existing means
        /// a local copy with the same procedure ID is already there.
        /// </summary>
        private enum LocalFolderState
        {
            Invalid = 0,
            Empty = 1,
            Existing = 2
        }

        /// <summary>
        /// Dropdown option that carries a space together with the published procedure file found
        /// for it. The room-based constructor builds a two-line caption: the space title, then a
        /// smaller grey "Published:" line with the procedure file's last-modified time.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
        private class OptionDataRoom : TMP_Dropdown.OptionData
        {
            public BackendFileInfo RoomFileInfo { get; }

            public BackendFileInfo ProcedureFileInfo { get; }

            public OptionDataRoom(BackendFileInfo roomFileInfo, BackendFileInfo procedureFileInfo, Sprite image, Color color) : base($"{roomFileInfo.GetDisplayTitle()}\n<color=#888888><size=60%>Published: {procedureFileInfo.lastModifiedWithTime} </color>", image, color)
            {
                RoomFileInfo = roomFileInfo;
                ProcedureFileInfo = procedureFileInfo;
            }

            /// <summary>
            /// Text-only option: RoomFileInfo is set to null and ProcedureFileInfo keeps its
            /// default.
            /// </summary>
            public OptionDataRoom(string text, Sprite image, Color color) : base(text, image, color)
            {
                RoomFileInfo = null;
            }
        }

        /// <summary>
        /// Scene references assigned in the inspector; the methods below use them without null
        /// checks, except the reset button and the tooltip.
        /// </summary>
        [Header("General Settings")]
        [SerializeField] private UpdatableDropdown _selectRoomDropdown;
        [SerializeField] private TMP_InputField _setLocalPathInput;
        [SerializeField] private Button _setLocalPathFileBrowserButton;
        [SerializeField] private Toggle _overwriteLocalCopyCheckbox;
        [SerializeField] private Button _closeButton;
        [SerializeField] private Button _openProcedureButton;
        [SerializeField] private Button _resetLocalPathButton;
        [SerializeField] private GameObject _loadingSpacesSpinner = null;
        [SerializeField] private Sprite _defaultThumbnail;
        [SerializeField] private GameObject _noProceduresLabel = null;

        /// <summary>
        /// Taken from the path input in Start and may be null; UpdateLocalPathTooltip checks for
        /// that before using it.
        /// </summary>
        private SynergyTooltipTrigger _localPathTooltip;

        /// <summary>
        /// Current selection. The name is the procedure file's original file name without
        /// extension. The internal ID only becomes known after FindWorkFolder deserializes the
        /// fetched procedure. ValidateLocalFolderInput compares local files against both.
        /// </summary>
        private string _selectedProcedureName;
        private BackendFileInfo _selectedProcedureFile;
        private string _selectedProcedureInternalId;

        /// <summary>
        /// Folder the procedure lives in or will be downloaded to. FindWorkFolder and every branch
        /// of ValidateLocalFolderInput set it. The download and OpenRoom trim trailing separators
        /// from it before use.
        /// </summary>
        private string _workFolderPath;
        private LocalFolderState _selectedLocalFolderState;

        private ProcedureBuilderMenu _procedureBuilderMenu;
        /// <summary>
        /// _progressPopup holds the download spinner and is closed by CloseProgressPopup.
        /// _currentPopup holds the one confirmation or error dialog, which is closed before another
        /// replaces it.
        /// </summary>
        private SynergyPopup _progressPopup;
        private SynergyPopup _currentPopup;

        /// <summary>
        /// Initial and maximum count of 1, so only one FindWorkFolder body runs at a time. Later
        /// selections wait their turn, and the last one to get through decides the final path and
        /// ID.
        /// </summary>
        private readonly SemaphoreSlim _workFolderSearchLock = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Procedure files keyed by backend file id. The whole dictionary is replaced on each list
        /// load.
        /// </summary>
        private Dictionary<string, BackendFileInfo> _procedureFileInfos = new Dictionary<string, BackendFileInfo>();
        /// <summary>
        /// Thumbnail sprites keyed by space id. They survive dropdown rebuilds while the menu is
        /// enabled. CleanupSpriteCache destroys them and their textures on disable.
        /// </summary>
        private readonly Dictionary<string, Sprite> _thumbnailCache = new Dictionary<string, Sprite>();

        /// <summary>
        /// Maps a space id to its option's position in the dropdown. It is rebuilt together with
        /// the options, and thumbnail callbacks use it to redraw only their own item.
        /// </summary>
        private readonly Dictionary<string, int> _dropdownRoomIndex = new Dictionary<string, int>();

        private const string _PREF_PROCEDUREMENUOPEN_ADVANCEDON = "ProcedureMenuOpen_AdvancedOn";

        /// <summary>
        /// _newValueSelected becomes true once a room is chosen through OnDropdownInputChanged, and
        /// stops later list rebuilds from restoring the stored selection over it.
        /// _procedureListLoaded gates the dropdown build until the procedure list has arrived.
        /// </summary>
        private bool _newValueSelected;
        private bool _procedureListLoaded;

        /// <summary>
        /// Keeps the parent menu so the close button can return to it and OpenRoom can close it.
        /// </summary>
        public override void Open(ProcedureBuilderMenu procedureBuilderMenu)
        {
            _procedureBuilderMenu = procedureBuilderMenu;

            base.Open(procedureBuilderMenu);
        }

        /// <summary>
        /// Runs once, so the state subscription and the editor events last until OnDestroy. The UI
        /// listeners, by contrast, are added and removed on every enable and disable.
        /// </summary>
        private void Start()
        {
            _localPathTooltip = _setLocalPathInput.GetComponent<SynergyTooltipTrigger>();
            // The input shows the path with backslashes escaped. Every read of it goes through
            // UnescapeBackslashes.
            _setLocalPathInput.text = InputLimiter.EscapeAllBackslashes(DefaultLocalPath);

            _selectRoomDropdown.ClearOptions();
            _selectRoomDropdown.alphaFadeSpeed = 0;

            // UpdateProcedureRoomList runs whenever space availability changes; it does nothing
            // until the state is Ready.
            SynergyStateManager.Subscribe<OpenProcedureMenuController>(this, UpdateProcedureRoomList, _spaceListState.SpaceAvailable);

            // Whether the editor loads, closes or fails, the download spinner is closed.
            CommonSetupScript.StaticReference.ProcedureEditor.OnEditorLoaded += OnEditorLoaded;
            CommonSetupScript.StaticReference.ProcedureEditor.OnEditorClosed += OnEditorClosed;
            CommonSetupScript.StaticReference.ProcedureEditor.OnEditorFailedLoad += OnEditorFailedLoad;
        }

        private void OnDestroy()
        {
            SynergyStateManager.ClearAllSubscriptions(this);

            CommonSetupScript.StaticReference.ProcedureEditor.OnEditorLoaded -= OnEditorLoaded;
            CommonSetupScript.StaticReference.ProcedureEditor.OnEditorClosed -= OnEditorClosed;
            CommonSetupScript.StaticReference.ProcedureEditor.OnEditorFailedLoad -= OnEditorFailedLoad;
        }

        /// <summary>
        /// Resets the selection so a procedure chosen during an earlier visit cannot be launched.
        /// It then wires the listeners, shows the loading spinner and requests both lists again.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();


            _selectedProcedureFile = null;
            _selectedProcedureInternalId = null;
            _selectedProcedureName = null;


            _selectedLocalFolderState = LocalFolderState.Invalid;
            _workFolderPath = null;

            _setLocalPathFileBrowserButton.onClick.AddListener(OnSetLocalPathFileBrowserButtonClicked);
            _setLocalPathInput.onValueChanged.AddListener(OnStringInputChanged);
            _selectRoomDropdown.onValueChanged.AddListener(OnDropdownInputChanged);

            _closeButton.onClick.AddListener(OnCloseButtonClicked);
            _openProcedureButton.onClick.AddListener(OnOpenProcedureButtonClicked);
            _resetLocalPathButton.onClick.AddListener(OnResetDefaultPathClicked);

            // Clears any spinner left over from an earlier download.
            CloseProgressPopup();

            // The procedure name is now null, so this disables the open and browse buttons until a
            // room is chosen.
            UpdateLaunchButtonState();

            _noProceduresLabel.SetActive(false);
            _procedureListLoaded = false;
            _newValueSelected = false;
            _loadingSpacesSpinner.SetActive(true);

            // The space reload and the procedure listing finish in no fixed order. Both completion
            // paths call UpdateProcedureRoomList, which waits until both are done.
            _spaceListState.CallbackHandler.UserRequestReloadOfSpaceList();
            MonoSingleton<ContentSpaceManager>.Instance.ListAllContentOfType(ContentType.ProcedureFile, OnProcedureListReady, null,
                error => { Debug.LogError($"NewProcedureMenuController: {error}", this); });
        }

        /// <summary>
        /// Removes exactly the listeners OnEnable added, so re-enabling the menu does not register
        /// handlers twice. It also frees the cached thumbnails, empties the dropdown and its index,
        /// and unticks overwrite.
        /// </summary>
        protected override void OnDisable()
        {
            base.OnDisable();

            _setLocalPathFileBrowserButton.onClick.RemoveListener(OnSetLocalPathFileBrowserButtonClicked);
            _setLocalPathInput.onValueChanged.RemoveListener(OnStringInputChanged);
            _selectRoomDropdown.onValueChanged.RemoveListener(OnDropdownInputChanged);

            _closeButton.onClick.RemoveListener(OnCloseButtonClicked);
            _openProcedureButton.onClick.RemoveListener(OnOpenProcedureButtonClicked);
            _resetLocalPathButton.onClick.RemoveListener(OnResetDefaultPathClicked);

            CloseProgressPopup();
            CleanupSpriteCache();
            _selectRoomDropdown.ClearOptions();
            _dropdownRoomIndex.Clear();
            _overwriteLocalCopyCheckbox.isOn = false;
        }

        /// <summary>
        /// Completion callback for the procedure file listing. Example: three files, one marked
        /// IsSharedReadOnly, give a dictionary of two entries keyed by id. ToDictionary throws if
        /// two remaining files share an id.
        /// </summary>
        private void OnProcedureListReady(List<BackendFileInfo> procedureFileInfos)
        {
            _procedureFileInfos = procedureFileInfos
                // Filter out any read-only shared procedures.  It's too complicated to work with these for now.
                .Where(info => !info.IsSharedReadOnly)
                .ToDictionary(info => info.id);

            _procedureListLoaded = true;

            UpdateProcedureRoomList();
        }

        /// <summary>
        /// Pairs each space with its published procedure and fills the dropdown. It returns early
        /// while the menu is inactive, while the space list is not Ready, or while the procedure
        /// list has not arrived.
        /// </summary>
        private void UpdateProcedureRoomList()
        {
            if (!isActiveAndEnabled)
                return;

            if (_spaceListState.SpaceAvailable.Value != Synergy.SynergyAppState.Availability.Ready)
                return;

            if (!_procedureListLoaded)
                return;

            _loadingSpacesSpinner.SetActive(false);

            var spaceList = _spaceListState.SpaceList.Value;

            // Spaces carrying any of these tags are left out of the list.
            List<string> excludedTags = TagDefinitions.DemoViewSpaces;

            var filteredSpaceList = spaceList
                .Where(roomInfo => !excludedTags.Any(excludedTag => roomInfo.tags.Contains(excludedTag)));

            var validPublishedRooms = new List<(BackendFileInfo roomInfo, BackendFileInfo procedureFileInfo)>();

            foreach (var roomInfo in filteredSpaceList)
            {
                // Spaces without file references cannot hold a procedure and are skipped.
                if (roomInfo.FileReferences == null) continue;

                foreach (var fileRef in roomInfo.FileReferences)
                {
                    // A space qualifies only if one of its file references is a key in the
                    // procedure dictionary.
                    if (_procedureFileInfos.TryGetValue(fileRef, out var procInfo))
                    {
                        validPublishedRooms.Add((roomInfo, procInfo));
                        // Only the first matching procedure is used, so each space appears at most
                        // once even if it references several.
                        break;
                    }
                }
            }

            // Cleared before refilling so stale options and indexes from an earlier build do not
            // remain.
            _selectRoomDropdown.ClearAll();
            _dropdownRoomIndex.Clear();
            _noProceduresLabel.SetActive(false);

            // With no qualifying space, the label is shown and no selection is restored.
            if (validPublishedRooms.Count == 0)
            {
                _noProceduresLabel.SetActive(true);
                return;
            }

            var newIndex = 0;
            // Options are sorted by display title, and indexes are handed out in that order so
            // _dropdownRoomIndex matches option positions. Example: titles "B" then "A" give "A"
            // index 0 and "B" index 1.
            foreach (var procedureRoom in validPublishedRooms.OrderBy(procedureRoom => procedureRoom.roomInfo.GetDisplayTitle()))
            {
                // A cached sprite is shown in white. Otherwise the default thumbnail tinted grey
                // marks the option as still loading, and UpdateThumbnails requests exactly those
                // options.
                if (_thumbnailCache.TryGetValue(procedureRoom.roomInfo.id, out var sprite))
                {
                    _selectRoomDropdown.options.Add(new OptionDataRoom(procedureRoom.roomInfo, procedureRoom.procedureFileInfo, sprite, Color.white));
                }
                else
                {
                    _selectRoomDropdown.options.Add(new OptionDataRoom(procedureRoom.roomInfo, procedureRoom.procedureFileInfo, _defaultThumbnail, Color.grey));
                }

                _dropdownRoomIndex.Add(procedureRoom.roomInfo.id, newIndex++);
            }

            _selectRoomDropdown.RefreshAll();

            // Thumbnails are requested after the refresh, and the stored selection is restored
            // last, once the final indexes exist.
            UpdateThumbnails(_selectRoomDropdown, _dropdownRoomIndex);
            RestoreLastEditedDropdownSelection();
        }

        /// <summary>
        /// Requests a thumbnail for every option still on the default image. Callbacks can arrive
        /// later and in any order. Every outcome ends in RefreshOption, so the grey tint is cleared
        /// even when loading fails, leaving the default image shown in white.
        /// </summary>
        private void UpdateThumbnails(UpdatableDropdown dropdown, Dictionary<string, int> index)
        {
            foreach (var o in dropdown.options)
            {
                var option = (OptionDataRoom)o;
                if (option.image != _defaultThumbnail) continue;

                // The success callback either reuses a sprite another callback already cached,
                // decodes the bytes into a new sprite, or gives up. The error callback only
                // refreshes and logs.
                MonoSingleton<ContentSpaceManager>.Instance.StorageManager.GetThumbnail(option.RoomFileInfo, imageBytes =>
                {
                    // Another callback may already have cached this room's thumbnail. In that case
                    // the new bytes are dropped and this option uses the cached sprite.
                    if (_thumbnailCache.TryGetValue(option.RoomFileInfo.id, out var cachedSprite))
                    {
                        option.image = cachedSprite;
                        RefreshOption();
                        return;
                    }

                    // Texture size is a placeholder. LoadImage resizes the texture to the decoded
                    // image, or returns false if the bytes are not a supported image.
                    var tex = new Texture2D(2, 2);
                    if (tex.LoadImage(imageBytes))
                    {
                        // The sprite covers the whole texture with a centred pivot.
                        var sprite = Sprite.Create(tex, new Rect(0.0f, 0.0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                        // Cached by space id so later rebuilds show it at once without a new
                        // request.
                        _thumbnailCache.Add(option.RoomFileInfo.id, sprite);
                        option.image = sprite;
                        RefreshOption();
                        return;
                    }

                    // The texture is destroyed because nothing refers to it after a failed decode.
                    Destroy(tex);
                    RefreshOption();
                    Debug.LogWarning("OpenProcedureMenuController: Failed to load thumbnail from byte array", this);
                }, error =>
                {
                    RefreshOption();
                    Debug.LogError($"OpenProcedureMenuController: Error retrieving room thumbnail '{error.ErrorText}'", this);
                });
                continue;

                // Resets the tint, redraws this option's item through the id-to-index map, and
                // refreshes the caption when this option is the one selected.
                void RefreshOption()
                {
                    option.color = Color.white;

                    if (index.TryGetValue(option.RoomFileInfo.id, out var i))
                    {
                        dropdown.UpdateItem(i);
                    }

                    if (dropdown.value == i)
                    {
                        dropdown.RefreshShownValue();
                    }
                }
            }
        }

        /// <summary>
        /// Destroys each cached sprite and its texture, since Unity objects made at runtime are not
        /// freed by clearing the dictionary. Null entries, including already-destroyed objects, are
        /// skipped.
        /// </summary>
        private void CleanupSpriteCache()
        {
            foreach (var sprite in _thumbnailCache.Values)
            {
                if (sprite == null) continue;

                Texture2D tex = sprite.texture;
                if (tex != null)
                {
                    Destroy(tex);
                }
                Destroy(sprite);
            }
            _thumbnailCache.Clear();
        }

        /// <summary>
        /// Preference key under which the base class stores whether the advanced section starts
        /// open.
        /// </summary>
        protected override string GetAdvancedSettingStartOpenKey()
        {
            return _PREF_PROCEDUREMENUOPEN_ADVANCEDON;
        }

        /// <summary>
        /// Opens a folder picker starting at the current path. A cancelled or empty result leaves
        /// the input unchanged. Validation runs only once both the procedure name and the internal
        /// ID are known; its result is not kept here, because the open button validates again.
        /// </summary>
        private async void OnSetLocalPathFileBrowserButtonClicked()
        {
            string result = await FileBrowser.OpenFolder("Select procedure destination",
                InputLimiter.UnescapeBackslashes(_setLocalPathInput.text));

            if (string.IsNullOrEmpty(result))
                return;

            _setLocalPathInput.text = InputLimiter.EscapeAllBackslashes(result);

            if (!string.IsNullOrEmpty(_selectedProcedureName) &&
                !string.IsNullOrEmpty(_selectedProcedureInternalId))
            {
                ValidateLocalFolderInput(result);
            }

        }

        /// <summary>
        /// Returns to the parent procedure builder menu.
        /// </summary>
        private void OnCloseButtonClicked()
        {
            _procedureBuilderMenu.Open();
        }

        /// <summary>
        /// Validates the path as it reads at click time, so typed edits count. It disables the
        /// button to block repeated clicks, then acts on the folder state. Invalid returns before
        /// the button is touched.
        /// </summary>
        private void OnOpenProcedureButtonClicked()
        {
            var directory = InputLimiter.UnescapeBackslashes(_setLocalPathInput.text);
            _selectedLocalFolderState = ValidateLocalFolderInput(directory);
            
            if (_selectedLocalFolderState == LocalFolderState.Invalid)
                return;

            Debug.Log($"State {_selectedLocalFolderState.ToString()} path {_workFolderPath}");
            // Example: a work folder of "C:\Procs\Pump\" becomes "C:\Procs\Pump".
            directory = _workFolderPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

            _openProcedureButton.interactable = false;

            switch (_selectedLocalFolderState)
            {
                case LocalFolderState.Empty:
                {
                    // Creates the folder before the download, which downloads into it.
                    if (!Directory.Exists(directory))
                        Directory.CreateDirectory(directory);

                    DownloadProcedureAndOpenRoom();

                    return;
                }

                case LocalFolderState.Existing:
                {
                    // With overwrite unticked, nothing is downloaded and the existing local copy
                    // is opened as is.
                    if (!_overwriteLocalCopyCheckbox.isOn)
                    {
                        OpenRoom();
                        return;
                    }

                    // Closes any open dialog so only one is tracked in _currentPopup.
                    if (_currentPopup != null)
                    {
                        _currentPopup.ClosePopup();
                        _currentPopup = null;
                    }

                    // Cancel only re-enables the open button. Overwrite downloads over the local
                    // copy and then opens the room.
                    var req = new RequestPopupSettings
                    {
                        Header = "Overwriting local procedure",
                        Message = "Are you sure you wish to overwrite your local version with the online version?",
                        MessageType = PopupManager.MessageType.Warning,
                        ColorTheme = SynergyPopup.ColorTheme.Light,
                        Buttons = new List<PopupButton>
                        {
                            new PopupButton("Cancel", () => _openProcedureButton.interactable = true, StylableButton.ColorTheme.Dark),
                            new PopupButton("Overwrite", DownloadProcedureAndOpenRoom, StylableButton.ColorTheme.Dark)
                        }
                    };

                    _currentPopup = MonoSingleton<PopupManager>.Instance.CallRequestPopup(req);
                    return;
                }

                default:
                    Debug.LogError($"NewProcedureMenuController.OnCreateButtonClicked: Invalid LocalFolderState", this);
                    return;
            }
        }

        /// <summary>
        /// Changing the text fires OnStringInputChanged, which refreshes the buttons and the
        /// tooltip.
        /// </summary>
        private void OnResetDefaultPathClicked()
        {
            _setLocalPathInput.text = InputLimiter.EscapeAllBackslashes(DefaultLocalPath);
        }

        /// <summary>
        /// Needs a selected procedure name. It shows the spinner and starts the download. OpenRoom,
        /// the error paths or the editor events close the spinner later.
        /// </summary>
        private void DownloadProcedureAndOpenRoom()
        {
            if (string.IsNullOrEmpty(_selectedProcedureName))
            {
                Debug.LogError($"OpenProcedureMenuController.DownloadProcedure: The procedure title has not been set", this);
                return;
            }

            CloseProgressPopup();
            _progressPopup = MonoSingleton<PopupManager>.Instance.CallProgressSpinner("Downloading procedure");

            DownloadProcedure(_selectedProcedureFile);
        }

        /// <summary>
        /// Prepares the folder based on the last validation: Empty creates it, Existing first
        /// clears its contents, so an overwrite replaces the whole local folder. On success it
        /// opens the room; on failure it closes the spinner and the builder menu and shows the
        /// error.
        /// </summary>
        private async void DownloadProcedure(BackendFileInfo procedureFile)
        {
            if (procedureFile == null)
            {
                Debug.LogError($"OpenProcedureMenuController.DownloadProcedureFromList: Couldn't find the procedure named '{_selectedProcedureName}' in {_procedureFileInfos.Values.ToList().ToStringList()}", this);

                CloseProgressPopup();
                ErrorDownloadPopup("Something went wrong when downloading procedure");

                return;
            }

            var directory = _workFolderPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            
            switch(_selectedLocalFolderState)
            {
                case LocalFolderState.Empty:
                    if (!Directory.Exists(directory))
                        Directory.CreateDirectory(directory);
                    break;
                case  LocalFolderState.Existing:
                    ProcedureMenuUtils.ClearDirectory(directory);
                    break;
                default:
                    Debug.LogError($"OpenProcedureMenuController.DownloadProcedureFromList: Selected local folder state is invalid", this);
                    CloseProgressPopup();
                    return;
            }
            
            var result = await ProcedureMenuUtils.DownloadProcedureFromBackend(procedureFile, directory);
            if (result.Success)
            {
                OpenRoom();
            }
            else
            {
                CloseProgressPopup();
                _procedureBuilderMenu.Close();
                ErrorDownloadPopup(result.Error);
            }
        }

        /// <summary>
        /// Returns the parent of the work folder, or an empty string when there is none. Trimming
        /// first matters because the parent of a path with a trailing separator is the folder
        /// itself. Example: "D:\Work\Pump\" is trimmed to "D:\Work\Pump", whose parent is
        /// "D:\Work".
        /// </summary>
        private string GetProcedureRootPath()
        {
            var workFolderNoTrailingSlash = _workFolderPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

            var rootPath = Directory.GetParent(workFolderNoTrailingSlash)?.FullName;
            if (string.IsNullOrEmpty(rootPath))
            {
                Debug.LogError($"OpenProcedureMenuController.GetProcedureRootPath: Couldn't get root procedure path from local path '{workFolderNoTrailingSlash}'", this);
                return "";
            }

            return rootPath;
        }

        /// <summary>
        /// Same trimmed work folder, stored as the last edit path.
        /// </summary>
        private string GetProcedurePath()
        {
            return _workFolderPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        }

        /// <summary>
        /// Launches the session. It reads the space from the selected option and aborts if there is
        /// none or no root path. Otherwise it closes the builder menu, saves the root path, space
        /// id, procedure name and edit path to preferences and state, switches to edit mode, sends
        /// an analytics event, and starts a session in the existing space.
        /// </summary>
        private void OpenRoom()
        {
            CloseProgressPopup();

            // The caption text is used only in the error message.
            var currentFileName = _selectRoomDropdown.captionText.text;

            var roomFileInfo = (_selectRoomDropdown.options[_selectRoomDropdown.value] as OptionDataRoom)?.RoomFileInfo;
            if (roomFileInfo == null)
            {
                Debug.LogError($"OpenProcedureMenuController.OnCreateButtonClicked: Couldn't find the selected room '{currentFileName}' in the room list", this);
                return;
            }

            var rootPath = GetProcedureRootPath();
            if (string.IsNullOrEmpty(rootPath))
            {
                return;
            }

            _procedureBuilderMenu.Close();

            //cache our editor paths here so that if the procedure throws an exception
            //during loading the last edited path will be populated, allowing us to use
            //that to reload the procedure
            ProcedureManager.SetPrefsProcedureRootPath(rootPath);
            _procedureManagerState.ProcedureEditRootPath.Set(rootPath, false);

            // Saved space id that RestoreLastEditedDropdownSelection matches against option ids on
            // the next visit.
            ProcedureManager.SetPrefsProcedureSpace(roomFileInfo.id);

            //We need to override the local copy with the remote copy from now on.
            //ProcedureManager.InitializeFromContentSpace will not re-check if we're
            //in a space that has a procedure in it, so the next time the PB is opened
            //it will never discover the remote procedure file and load that
            ProcedureManager.SetPrefsLastEditedNameWithExt(_selectedProcedureName);
            _procedureManagerState.LastEditedProcedureName.Set(_selectedProcedureName, false);

            ProcedureManager.SetPrefsLastEditPath(GetProcedurePath());

            //make sure we get set to editor mode
            _procedureManagerState.ProcedureManager.ChangeProcedureMode(ProcedureManagerState.Mode.Edit);

            // The session name comes from the matchmaker's user display name; capacity is fixed at
            // 25.
            string sessionName = MatchMakerReference.Implementation.UserDisplayName;
            int maxCapacity = 25;
            // Example: "James" gives "James' procedure session", "Anna" gives "Anna's procedure
            // session", and an empty name gives "Procedure session".
            var roomName = String.IsNullOrEmpty(sessionName) ? "Procedure session" : MakeRoomNameFromUserName(sessionName);

            // Records the device, the user and whether the local copy was overwritten.
            new CustomAnalyticsEvent("PBEditProcedure",
                    new Dictionary<string, object>
                    {
                        {"System", SystemInfo.deviceModel},
                        {"DeviceID", SystemInfo.deviceUniqueIdentifier},
                        {"User", _userState.UserLoginName},
                        {"OverwriteLocal", _overwriteLocalCopyCheckbox.isOn }
                    }
                );

            _sessionState.CallbackHandler.StartExistingContentSpaceSession(roomFileInfo, roomName, "", maxCapacity, true);
        }

        /// <summary>
        /// The spinner closes once the editor has finished loading.
        /// </summary>
        private void OnEditorLoaded()
        {
            CloseProgressPopup();
        }

        private void OnEditorClosed()
        {
            CloseProgressPopup();
        }

        private void OnEditorFailedLoad()
        {
            CloseProgressPopup();
        }

        /// <summary>
        /// Re-selects the space saved in preferences. It is skipped once a room has been chosen
        /// through OnDropdownInputChanged since the menu was enabled. It needs all four saved
        /// values; otherwise, or if the saved space is no longer listed, it falls back to the first
        /// item.
        /// </summary>
        private void RestoreLastEditedDropdownSelection()
        {
            if (_newValueSelected) return;

            var lastEditedNameWithExt = ProcedureManager.GetPrefsLastEditedNameWithExt();
            var lastEditPath = ProcedureManager.GetPrefsLastEditPath();
            var lastRootPath = ProcedureManager.GetPrefsProcedureRootPath();
            var lastSpaceId = ProcedureManager.GetPrefsProcedureSpace();

            if (string.IsNullOrEmpty(lastEditedNameWithExt)
                || string.IsNullOrEmpty(lastEditPath)
                || string.IsNullOrEmpty(lastRootPath)
                || string.IsNullOrEmpty(lastSpaceId))
            {
                SelectFirstInList();
                return;
            }

            // Finds the option whose space id equals the saved one; options without room data
            // never match.
            var prevIndex = _selectRoomDropdown.options.FindIndex((optionData) =>
            {
                var dataRoom = optionData as OptionDataRoom;

                if (dataRoom == null)
                {
                    return false;
                }

                return dataRoom.RoomFileInfo.id == lastSpaceId;
            });

            if (prevIndex == -1)
            {
                //either no room exists, or we're not logged in, or the last edited room
                //no longer exists
                SelectFirstInList();
                return;
            }

            // Changes the selection without firing onValueChanged, so OnDropdownInputChanged does
            // not run and _newValueSelected stays false.
            _selectRoomDropdown.SetValueWithoutNotify(prevIndex);

            var optionData = _selectRoomDropdown.options[prevIndex] as OptionDataRoom;

            if (optionData == null)
            {
                return;
            }

            _selectedProcedureFile = optionData.ProcedureFileInfo;
            // Starts the folder search with the saved root, edit path and file name.
            FindWorkFolder(lastRootPath, lastEditPath, lastEditedNameWithExt, _selectedProcedureFile);

            return;

            // Selects index 0 and calls the change handler directly, since SetValueWithoutNotify
            // does not. The handler then marks the selection as made.
            void SelectFirstInList()
            {
                if (_selectRoomDropdown.options.Count > 0)
                {
                    _selectRoomDropdown.SetValueWithoutNotify(0);
                    OnDropdownInputChanged(0);
                }
            }
        }

        /// <summary>
        /// Disables the buttons, then waits for the semaphore. Under the lock it takes the name
        /// from the file name, fetches the procedure to read its internal ID, and searches for a
        /// work folder. A found folder is written into the input and the buttons are re-enabled.
        /// Any exception clears the ID and folder. The lock is released in finally, so a failed
        /// search does not block the next one.
        /// </summary>
        private async void FindWorkFolder(string lastRoot, string lastEditPath, string lastEditNameWithExt, BackendFileInfo selectedProcedureFile)
        {
            DisableButtons();

            await _workFolderSearchLock.WaitAsync();

            try
            {
                _selectedProcedureName = Path.GetFileNameWithoutExtension(selectedProcedureFile.originalFileName);

                var localProcedureFile = await ProcedureMenuUtils.GetProcedureFileFromBackend(selectedProcedureFile);
                var procedure = Procedure.DeserializeProcedure(localProcedureFile);
                _selectedProcedureInternalId = procedure.ID;


                _workFolderPath = SearchForProcedureWorkFolder(_selectedProcedureInternalId, lastRoot, lastEditPath,
                    lastEditNameWithExt, _selectedProcedureName);

                if (_workFolderPath != null)
                {
                    // Example: "C:/Procs/Pump" becomes "C:\Procs\Pump" on Windows, then is escaped
                    // for display.
                    var workFolderStr = _workFolderPath.Replace('/',Path.DirectorySeparatorChar);
                    _setLocalPathInput.text = InputLimiter.EscapeAllBackslashes(workFolderStr);

                    UpdateLaunchButtonState();
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                _selectedProcedureInternalId = null;
                _workFolderPath = null;
                UpdateLaunchButtonState();
            }
            finally
            {
                _workFolderSearchLock.Release();
            }
        }

        /// <summary>
        /// Search order: first the last edited folder, if its file name and stored ID both match;
        /// then the last root, or the default path when none is saved; then the default path. If
        /// nothing matches, it returns a folder built from the procedure name under the root
        /// through GetUniqueDirName. Any exception falls back to that built folder under the
        /// default path.
        /// </summary>
        private string SearchForProcedureWorkFolder(string procedureId, string lastRootPath, string lastEditPath, string lastEditNameWithExt, string procedureName)
        {
            try
            {
                if (string.IsNullOrEmpty(procedureId))
                {
                    Debug.LogError($"Attempt to locate workfolder for NULL procedure ID");
                    return null;
                }
                
                Debug.Log($"SearchForProcedureWorkFolder {procedureId}, {lastRootPath}, {lastEditPath}, {lastEditNameWithExt}, {procedureName}");
                var lastProcedurePath = Path.Combine(lastEditPath, lastEditNameWithExt);

                // Both the name and the ID must match, so a different procedure saved under the
                // same name is not taken.
                if ((Path.GetFileNameWithoutExtension(lastEditNameWithExt) == procedureName) && File.Exists(lastProcedurePath))
                {
                    if (ProcedureMenuUtils.GetProcedureLocally(lastProcedurePath)?.ID == procedureId)
                        return lastEditPath;
                }

                if (string.IsNullOrEmpty(lastRootPath))
                {
                    lastRootPath = DefaultLocalPath;
                }
                
                if (SearchRootDirForProcedureWorkFolder(procedureId, lastRootPath, procedureName, out var workFolderPath) ||
                    SearchRootDirForProcedureWorkFolder(procedureId, DefaultLocalPath, procedureName, out workFolderPath))
                {
                    Debug.Log($"OpenProcedureMenuController: Found procedure locally at {workFolderPath}");
                    return workFolderPath;
                }

                // A fresh folder path is built from the procedure name under the search root.
                var newGuidFolderPath = Path.Combine(lastRootPath, procedureName);
                newGuidFolderPath = ProcedureMenuUtils.GetUniqueDirName(newGuidFolderPath, "");
                Debug.Log($"OpenProcedureMenuController: Did not find procedure locally - setting folder to {newGuidFolderPath}");
                return newGuidFolderPath;
            }
            catch (Exception e)
            {
                Debug.LogException(e);

                return ProcedureMenuUtils.GetUniqueDirName(Path.Combine(DefaultLocalPath, procedureName), "");
            }
        }

        /// <summary>
        /// Looks in three places, in this order: the root itself, root/procedureName, then each
        /// immediate subdirectory. Nothing deeper is searched. On a match it outputs the folder
        /// holding the file. A missing root or any exception, such as denied access, yields false.
        /// </summary>
        private bool SearchRootDirForProcedureWorkFolder(string procedureId, string rootDirectory, string procedureName, out string procedurePath)
        {
            Debug.Log($"SearchRootDirForProcedureWorkFolder {procedureId}, {rootDirectory}, {procedureName}");
            procedurePath = null;

            try
            {
                if (!Directory.Exists(rootDirectory))
                {
                    return false;
                }

                var procedureExtension = FileUtilities.GetExtension(FileType.Procedure);
                if(SearchForProcedureFileInDirectory(procedureId, rootDirectory, procedureName, procedureExtension, out procedurePath))
                {
                    return true;
                }


                var projectFolder = Path.Combine(rootDirectory, procedureName);
                if (Directory.Exists(projectFolder) && SearchForProcedureFileInDirectory(procedureId, projectFolder, procedureName, procedureExtension, out procedurePath))
                {
                    return true;
                }

                // Only direct children are listed; a folder already checked above can be checked
                // again here.
                var subDirs = Directory.GetDirectories(rootDirectory);

                foreach (var dir in subDirs)
                {
                    if (SearchForProcedureFileInDirectory(procedureId, dir, procedureName, procedureExtension, out procedurePath))
                    {
                        return true;
                    }
                }

                return false;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return false;
            }
        }

        /// <summary>
        /// Checks procedure-extension files directly in the directory, without recursing. A file
        /// matches when its name without extension equals the procedure name and its loaded ID
        /// equals the given ID. It outputs the directory of the first match.
        /// </summary>
        private bool SearchForProcedureFileInDirectory(string procedureId, string directory, string procedureName, string procedureExtension, out string procedureDirectory)
        {
            if (Directory.GetFiles(directory, $"*.{procedureExtension}")
                .TryFirstOrDefault(out var procedurePath, f =>
                {
                    if (Path.GetFileNameWithoutExtension(f) != procedureName)
                        return false;

                    var procedure = ProcedureMenuUtils.GetProcedureLocally(f);

                    return procedure?.ID == procedureId;
                }))
            {
                procedureDirectory = Path.GetDirectoryName(procedurePath);
                Debug.Log($"Found dir {procedureDirectory}");
                return true;
            }

            procedureDirectory = null;
            return false;
        }

        /// <summary>
        /// Every edit to the path refreshes the button state and mirrors the text into the tooltip.
        /// </summary>
        private void OnStringInputChanged(string input)
        {
            UpdateLaunchButtonState();
            UpdateLocalPathTooltip(input);
        }

        /// <summary>
        /// Handles a new selection. An option without room data clears the selection and refreshes
        /// the buttons. Otherwise it stores the name and file, marks the choice as made, and starts
        /// a folder search with the saved paths.
        /// </summary>
        private void OnDropdownInputChanged(int index)
        {
            Debug.Log($"OnDropdownInputChanged {index}");

            var optionData = _selectRoomDropdown.options[index] as OptionDataRoom;

            if (optionData == null)
            {
                _selectedProcedureName = null;
                _selectedProcedureFile = null;
                _selectedProcedureInternalId = null;

                UpdateLaunchButtonState();
                return;
            }

            _selectedProcedureName = Path.GetFileNameWithoutExtension(optionData.ProcedureFileInfo.originalFileName);
            _newValueSelected = true;

            var rd = _selectRoomDropdown.options[index] as OptionDataRoom;
            if (rd == null) return;

            _selectedProcedureFile = rd.ProcedureFileInfo;

            var lastEditNameWithExt = ProcedureManager.GetPrefsLastEditedNameWithExt();
            var lastEditPath = ProcedureManager.GetPrefsLastEditPath();
            var lastRootPath = ProcedureManager.GetPrefsProcedureRootPath();
            FindWorkFolder(lastRootPath, lastEditPath, lastEditNameWithExt, _selectedProcedureFile);
        }

        /// <summary>
        /// The reset button is enabled only when the path differs from the default. The open and
        /// browse buttons also need a valid index, a non-empty path and caption, and a selected
        /// procedure name. Example: before any room is chosen the name is null, so both stay
        /// disabled.
        /// </summary>
        protected override void UpdateLaunchButtonState()
        {
            if (_resetLocalPathButton != null)
            {
                _resetLocalPathButton.interactable = InputLimiter.UnescapeBackslashes(_setLocalPathInput.text) != DefaultLocalPath;
            }

            var interactable = _selectRoomDropdown.value >= 0 &&
                          !string.IsNullOrEmpty(_setLocalPathInput.text) &&
                          !string.IsNullOrEmpty(_selectRoomDropdown.captionText.text) &&
                          !string.IsNullOrEmpty(_selectedProcedureName);

            _openProcedureButton.interactable = interactable;
            _setLocalPathFileBrowserButton.interactable = interactable;
        }

        /// <summary>
        /// Used while a folder search is running, until UpdateLaunchButtonState enables the buttons
        /// again.
        /// </summary>
        private void DisableButtons()
        {
            _openProcedureButton.interactable = false;
            _resetLocalPathButton.interactable = false;
            _setLocalPathFileBrowserButton.interactable = false;
        }

        private void UpdateLocalPathTooltip(string text)
        {
            if (_localPathTooltip != null)
            {
                _localPathTooltip.SetTooltip(text);
            }
        }

        /// <summary>
        /// Classifies a folder and sets _workFolderPath on every path. A missing folder is Empty
        /// and used as is. A folder with procedure files at its top level is Existing only if
        /// {name}.{ext} there has the selected ID; otherwise it is Invalid, with an error popup
        /// unless silent. Otherwise, a matching copy found by the root search is Existing; a folder
        /// named after the procedure is Empty; anything else gets a unique subfolder named after
        /// the procedure, marked Empty.
        /// </summary>
        private LocalFolderState ValidateLocalFolderInput(string directory, bool silent = false)
        {
            var procedureExtension = FileUtilities.GetExtension(FileType.Procedure);

            if (!Directory.Exists(directory))
            {
                _workFolderPath = directory;
                return LocalFolderState.Empty;
            }

            var directoryNoTrailingSlash = directory.TrimEnd(Path.DirectorySeparatorChar);
            var filesInProceduresDirectory = Directory.GetFiles(directory, $"*.{procedureExtension}");

            if (filesInProceduresDirectory.Length > 0)
            {
                if(!string.IsNullOrEmpty(filesInProceduresDirectory.FirstOrDefault(p =>
                {
                    if(Path.GetFileName(p) != $"{_selectedProcedureName}.{procedureExtension}")
                    {
                        return false;
                    }

                    if(ProcedureMenuUtils.GetProcedureLocally(p)?.ID == _selectedProcedureInternalId)
                    {
                        return true;
                    }    

                    return false;
                })))
                {
                    _workFolderPath = directoryNoTrailingSlash;
                    return LocalFolderState.Existing;
                }

                
                if (!silent)
                {
                    ShowValidationErrorPopup("The selected local folder already contains another procedure.");
                }

                _workFolderPath = null;
                return LocalFolderState.Invalid;
            }

            if (SearchRootDirForProcedureWorkFolder(_selectedProcedureInternalId, directory, _selectedProcedureName, out var procedurePath))
            {
                _workFolderPath = procedurePath;
                return LocalFolderState.Existing;
                
            }

            // Example: "D:\Procs\Pump" for procedure "Pump" is used in place instead of gaining a
            // nested "Pump" folder.
            if (Path.GetFileNameWithoutExtension(directory) == _selectedProcedureName)
            {
                _workFolderPath = directory;
                return LocalFolderState.Empty;
            }

            // Example: "D:\Procs" with procedure "Pump" becomes "D:\Procs\Pump", passed through
            // GetUniqueDirName along with the internal ID.
            var joinedPath = Path.Combine(directory, _selectedProcedureName);
            joinedPath = ProcedureMenuUtils.GetUniqueDirName(joinedPath, _selectedProcedureInternalId);
            _workFolderPath = joinedPath;
            return LocalFolderState.Empty;
        }

        /// <summary>
        /// Replaces any open dialog with a fading error message, tracked in _currentPopup.
        /// </summary>
        private void ShowValidationErrorPopup(string message)
        {
            if (_currentPopup != null)
            {
                _currentPopup.ClosePopup();
                _currentPopup = null;
            }

            var popupSettings = new PopupSettings
            {
                Message = message,
                MessageType = PopupManager.MessageType.Error
            };

            _currentPopup = MonoSingleton<PopupManager>.Instance.CallFadePopup(popupSettings);
        }


        /// <summary>
        /// Names ending in a lowercase "s" get only an apostrophe, and all others get "'s".
        /// Example: "Chris" gives "Chris' procedure session".
        /// </summary>
        private static string MakeRoomNameFromUserName(string userName)
        {
            string roomName = userName;
            if (roomName.EndsWith("s"))
            {
                roomName += "' procedure session";
            }
            else
            {
                roomName += "'s procedure session";
            }

            return roomName;
        }


        #region Popups

        /// <summary>
        /// Does nothing when no spinner is open, so every exit path can call it.
        /// </summary>
        private void CloseProgressPopup()
        {
            if (_progressPopup != null)
            {
                _progressPopup.ClosePopup();
                _progressPopup = null;
            }
        }

        /// <summary>
        /// Replaces any open dialog with an error dialog whose single Ok button has no action.
        /// </summary>
        private void ErrorDownloadPopup(string message)
        {
            if (_currentPopup != null)
            {
                _currentPopup.ClosePopup();
                _currentPopup = null;
            }

            var req = new RequestPopupSettings
            {
                Header = "Error",
                Message = message,
                MessageType = PopupManager.MessageType.Error,
                ColorTheme = SynergyPopup.ColorTheme.Light,
                Buttons = new List<PopupButton>
                {
                   new PopupButton("Ok", null, StylableButton.ColorTheme.Dark)
                }
            };
            _currentPopup = MonoSingleton<PopupManager>.Instance.CallRequestPopup(req);
        }
        #endregion
    }
}
