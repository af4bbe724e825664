/*
 * Runs an equipment picker window: it loads the user's equipped item ids into the browser frame's
 * selection, builds one headline and one filtered list per category of the avatar manager's
 * equipment map, and toggles ids as entries are clicked. Each toggle writes the selection as JSON
 * into the avatar state's preview and local equipment strings, re-filters and lays out every
 * provider again, and re-dresses a preview avatar shown through the camera box. Activation follows
 * the object's active state and the user's connection state: Activate builds providers and
 * subscriptions, and DeActivate saves the browser settings, disposes the provider and clears the
 * subscriptions. OpenBrowser and HideWindow show or hide the window and spawn or discard the
 * preview avatar.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Avatar;
using Pelberia.Common.Multiplayer.Avatars;
using Pelberia.Common.Setup;
using Synergy.Modules.PopupSystem;
using Synergy.StateManager;
using Synergy.SynergyAppState;
using Synergy.SynergyAppState.Avatars;
using UnityEngine;
using UnityEngine.UI;
using BelvoTo.ContentSystem;
using BelvoTo.ContentSystem.GenericBrowser;
using BelvoTo.InternalBackend;
using BelvoTo.InternalBackend.Analytics;
using BelvoTo.Synergy.Shared;
using BelvoTo.Utilities;
using BelvoTo.Utilities.Audio;
using Object = UnityEngine.Object;

namespace Pelberia.Common
{
    public class EquipmentThumbnailBrowser : MonoBehaviour
    {
        [Header("Prefabs")]

        [SerializeField] private RectTransform _contentEntryPrefab;
        [SerializeField] private Sprite _fallbackThumbnail;
        [SerializeField] private Sprite _procedureFallbackThumbnail;
        [SerializeField] private RectTransform _headlinePrefab;
        [SerializeField] private AudioClip _equipSound;
        [SerializeField] private AudioClip _unEquipSound;
        [SerializeField] private float _equipVolume = 0.5f;
        [SerializeField] private float _unEquipVolume = 0.3f;

        [Header("General UI References")]
        [SerializeField] private GenericBrowserFrame _browserFrame;
        [SerializeField] private TMPro.TMP_InputField _searchField;
        [SerializeField] private Image _searchIcon;
        [SerializeField] private Button _clearSearchButton;
        [SerializeField] private ThumbnailSortDropdown _sortDropdown;
        [SerializeField] private Button _closeWindowButton;
        [SerializeField] private Button _closeWindowBackgroundBtn;
        [SerializeField] private Button _clearEquipmentButton;

        [Header("Avatar Camera")]
        [SerializeField] private RawImage _avatarImage;
        [SerializeField] private DragSensor _dragSensor;
        [SerializeField] private float _dragAngle2d;
        [SerializeField] private float _avatarDragAngleVr;

        [Header("VR Avatar")]
        [SerializeField] private AvatarScroller _avatarScroller;
        [SerializeField] private Transform _localAvatarHolder;

        [Header("Sort icons")]
        [SerializeField] private Sprite _sortIconTitle;
        [SerializeField] private Sprite _sortIconLastModified;
        [SerializeField] private Sprite _sortIconFileSize;

        /// <summary>
        /// Headline and file providers alternate here in category order, one headline followed by
        /// its filtered list, and this order is the order of the layout.
        /// </summary>
        private List<IEntryProvider> _allProviders = new List<IEntryProvider>();
        /// <summary>
        /// Holds only the filtered file providers, so that each refresh can re-filter them without
        /// touching the headlines.
        /// </summary>
        private List<FilteredFileProvider<EquipmentDataEntry, EquipmentDataEntryUI>> _filteredProviders = new List<FilteredFileProvider<EquipmentDataEntry, EquipmentDataEntryUI>>();
        /// <summary>
        /// Single source of entries that every filtered provider draws from; Activate creates it
        /// and DeActivate disposes it.
        /// </summary>
        private EquipmentProvider _equipmentProvider;

        private EquipmentType _equipmentBrowserType;
        private SynergyBackendUserSettings _userBackendState;
        private AvatarState _avatarState;
        private SynergyUserState _userState;
        private BrowserFrameState _browserFrameState;
        private PlatformState _platformState;
        /// <summary>
        /// Set once, on the first activation that is connected or in offline mode; RefreshView and
        /// the listener removal in OnDestroy both depend on it.
        /// </summary>
        private bool _initialized;
        /// <summary>
        /// Tracks whether Activate has run without a matching DeActivate, so repeated calls to
        /// either one do nothing.
        /// </summary>
        private bool _enabled;
        /// <summary>
        /// Resting yaw of the preview avatar in degrees, wrapped into the range 0 to 360 after each
        /// drag.
        /// </summary>
        private float _dragAngle;
        private string[] _tempIds;

        private SynergyPopup _infoPopup;
        private SynergyAvatar _previewAvatar;
        private SynergyAvatarManager _avatarManager;
        private AvatarCameraBox _avatarCameraBox;
        private AudioManagerBase _audioManager;
        /// <summary>
        /// Horizontal offset of the current drag, subtracted from the resting angle while the drag
        /// lasts.
        /// </summary>
        private float _dragOffset;

        // **************************************************
        // Setup
        // **************************************************

        private async void Awake()
        {
            // Button and drag listeners are wired before the first await, so they are in place
            // even while the state lookups below are still pending.
            _audioManager = CommonSetupScript.StaticReference.AudioManager;

            if (_closeWindowButton != null)
            {
                _closeWindowButton.onClick.AddListener(HideWindow);
            }

            if (_closeWindowBackgroundBtn != null)
            {
                _closeWindowBackgroundBtn.onClick.AddListener(HideWindow);
            }

            if (_clearEquipmentButton != null)
            {
                _clearEquipmentButton.onClick.AddListener(ClearEquipment);
            }

            if (_dragSensor != null)
            {
                _dragSensor.OnDragStart += OnAvatarDragStart;
                _dragSensor.OnDragEnd += OnAvatarDragEnd;
                _dragSensor.OnUpdateDrag += OnAvatarDrag;
            }

            // Everything after this await resumes only when the singletons resolve, so the avatar
            // manager, the camera box and the scroller setup are not available until then.
            _userBackendState = await SynergyStateManager.GetSingletonAsync<SynergyBackendUserSettings>(this);
            _userState = await SynergyStateManager.GetSingletonAsync<SynergyUserState>(this);
            _avatarState = await SynergyStateManager.GetSingletonAsync<AvatarState>(this);
            _platformState = await SynergyStateManager.GetSingletonAsync<PlatformState>(this);

            _avatarManager = _avatarState.Manager.Value;
            _avatarCameraBox = _avatarManager.CameraBox;

            // The scroller starts hidden; only the VR preview shows it.
            _avatarScroller.gameObject.SetActive(false);
            _avatarScroller.Initialize();

            // Static event, removed again in OnDestroy so that a destroyed browser is not called.
            EquipmentButtonSetup.OnEquipmentButtonDeactivated += OnEquipmentButtonDeactivated;
        }

        private void OnEnable()
        {
            UpdateActivation();
        }

        private void OnDisable()
        {
            // During quit no activation update runs, so DeActivate neither saves settings nor
            // tears down the frame while the app shuts down.
            if (PlatformState.IsQuitting)
            {
                return;
            }
            UpdateActivation();
        }

        private void OnEquipmentButtonDeactivated()
        {
            HideWindow();
        }

        private void UpdateActivation()
        {
            // Re-reads the singletons synchronously, because the awaits in Awake may not have
            // finished when OnEnable fires.
            _userBackendState = SynergyStateManager.GetSingleton<SynergyBackendUserSettings>();
            _userState = SynergyStateManager.GetSingleton<SynergyUserState>();

            // Activates only while the object is active in the hierarchy and the connection state
            // is CONNECTED or any later enum value; in every other case DeActivate runs, which
            // also hides the object.
            if (gameObject.activeInHierarchy &&
                _userBackendState != null &&
                _userState != null &&
                _userState.ConnectionState >= SynergyUserState.NetworkState.CONNECTED)
            {
                Activate();
                return;
            }
            DeActivate();
        }

        private void Activate()
        {
            if (_enabled)
            {
                return;
            }

            _enabled = true;

            // One-time wiring of the search listeners and of the frame init, which supplies
            // _browserFrameState to all later steps.
            if (!_initialized && _userState != null)
            {
                if (_userState.ConnectionState >= SynergyUserState.NetworkState.CONNECTED || _userState.OfflineMode)
                {
                    _initialized = true;

                    if (_searchField != null)
                    {
                        _searchField.onSubmit.AddListener(OnKeyboardSubmit);
                        _searchField.onValueChanged.AddListener(OnSearchValueChanged);
                    }

                    if (_clearSearchButton != null)
                    {
                        _clearSearchButton.onClick.AddListener(OnSearchValueClear);
                    }

                    _browserFrame.Init();
                    _browserFrameState = _browserFrame.State;
                }
            }

            // Takes the selection from the committed equipment string, so every activation starts
            // from what the avatar actually wears.
            SetBrowserSelectionFromEquipmentState();

            _sortDropdown?.Setup(_browserFrameState);

            LoadContentState();
            // Sets the text without notification so that OnSearchValueChanged does not fire and
            // push the same string back into the frame state.
            _searchField.SetTextWithoutNotify(_browserFrameState.SearchString.Value);
            UpdateSearchButtons();

            // A new provider is built on each activation; Refresh loads the entries, and each
            // later update of the entries runs RefreshView.
            _equipmentProvider = new EquipmentProvider(
                MonoSingleton<ContentSpaceManager>.Instance,
                _contentEntryPrefab,
                SpawnCallback,
                ValidateCallback,
                new List<string> { "|sxr|avatarequipment" },
                new List<string>(),
                _fallbackThumbnail);

            _equipmentProvider.Refresh();
            _equipmentProvider.OnEntriesUpdated += RefreshView;

            _allProviders.Clear();
            _filteredProviders.Clear();
            // For each category a headline is added first and then its filtered list, so the
            // headline is laid out directly above its items.
            foreach (var item in _avatarManager.EquipmentMap)
            {
                var mapTags = item.CategoryTags;

                // An entry belongs to this category when its first tag starting with the avatar
                // prefix is in the category's tags; only that first matching tag is checked.
                var fileProvider = new FilteredFileProvider<EquipmentDataEntry, EquipmentDataEntryUI>(_equipmentProvider, (dataEntry) => {
                    return mapTags.Contains(dataEntry.FileInfo.tags.FirstOrDefault(t => t.StartsWith("|sxr|avatar|")));
                });
                var headlineProvider = new HeadlineProvider(
                    item.CategoryName,
                    _headlinePrefab,
                    _headlinePrefab.sizeDelta);

                _allProviders.Add(headlineProvider);
                _allProviders.Add(fileProvider);

                _filteredProviders.Add(fileProvider);
                Debug.Log("Added provider for " + item.CategoryName);
            }


            // A change of connection re-runs UpdateActivation, a change of sort mode or direction
            // lays the view out again, and a change of search string saves the settings.
            SynergyStateManager.Subscribe(this,
                UpdateActivation,
                _userState.ConnectionState);

            SynergyStateManager.Subscribe(this,
                RefreshTriggered,
                _browserFrameState.SortMode,
                _browserFrameState.SortSmallestFirst);

            SynergyStateManager.Subscribe(this,
                SaveContentState,
                _browserFrameState.SearchString
);

            _sortDropdown?.ChangeSortLayout(new List<ThumbnailSortDropdown.SortModeDescription>
            {
                new ThumbnailSortDropdown.SortModeDescription("Title", ThumbnailSortMode.Title, true,
                    _sortIconTitle),
                new ThumbnailSortDropdown.SortModeDescription("Last modified",
                    ThumbnailSortMode.LastModified, false,
                    _sortIconLastModified),
                new ThumbnailSortDropdown.SortModeDescription("File size", ThumbnailSortMode.FileSize, false,
                    _sortIconFileSize),
            });
        }

        private void LoadContentState()
        {
            // Missing saved settings fall back to a default settings object before they are pushed
            // into the frame state.
            var contentBrowserSettings = _userBackendState.EquipmentBrowserSettings.Value ?? new ContentBrowserSetting();
            _browserFrameState.CallbackHandler.SetState(contentBrowserSettings);
        }

        private void SaveContentState()
        {
            // Copies the frame's current state into a new settings object and hands it to the
            // backend user settings.
            var contentBrowserSettings = new ContentBrowserSetting();
            _browserFrameState.CallbackHandler.GetState(contentBrowserSettings);
            _userBackendState.CallbackHandler.UserSetEquipmentBrowserSettings(contentBrowserSettings);
        }

        private bool ValidateCallback(BackendFileInfo file, out string errorMsg)
        {
            // Clicking an entry is allowed only when the content board sync accepts the file; the
            // error message comes from that check.
            return CommonSetupScript.StaticReference.ContentBoardSync.ValidateContentSpawn(file, out errorMsg);
        }

        private void SpawnCallback(BackendFileInfo file)
        {
            // The equipment is toggled before the two analytics events are sent.
            SelectEquipment(file);

            new CustomAnalyticsEvent("EquipmentBrowser", new Dictionary<string, object> {
                {"Action", "EquipmentSelected"},
                {"Category", _avatarManager.GetCategoryTag(file?.tags)},
                {"Id", file?.id},
                {"OriginalFilename", file?.originalFileName},
                {"Memory", BelvoTo.ContentSystem.DataManagement.Memory.MemoryUtil.AsDictionary()},
                {"ContentMemoryMb", BelvoTo.ContentSystem.DataManagement.Memory.MemoryUtil.ConvertBytesToMegabytes(file.MetaData.MemoryUsage) }
                 }).Send();

            new CustomAnalyticsEvent("EquipmentSelected", new Dictionary<string, object> {
                {"EquipmentType", _equipmentBrowserType.ToString()},
                {"FileExtension", file?.fileExtension},
                {"Memory", BelvoTo.ContentSystem.DataManagement.Memory.MemoryUtil.AsDictionary()},
                { "ContentMemoryMb", BelvoTo.ContentSystem.DataManagement.Memory.MemoryUtil.ConvertBytesToMegabytes(file.MetaData.MemoryUsage) }
            }).Send();
        }

        private void SelectEquipment(BackendFileInfo file)
        {
            // Toggles the clicked id in the frame's selected list, changing that list in place
            // rather than setting a new one.
            string id = file.id;
            string message = null;
            var entries = _equipmentProvider.GetEntries(ref message);
            List<string> selectedIds = _browserFrame.State.SelectedIds.Value;
            string category = _avatarManager.GetCategoryTag(file.tags);

            // Snapshot of the selection, taken on the first toggle after activation and cleared in
            // DeActivate.
            if (_tempIds == null)
            {
                _tempIds = selectedIds.ToArray();
            }

            // Clicking an item that is already equipped takes it off.
            if (selectedIds.Contains(id))
            {
                // deselect
                selectedIds.Remove(id);
                _audioManager.PlayClip(_unEquipSound, transform).volume = _unEquipVolume;
            }
            else
            {
                // avatar can only have one id at the time, remove last one if it is from same category
                var selectedFiles = entries.Select((entry) => (entry as EquipmentDataEntry).FileInfo).Where(f => selectedIds.Contains(f.id)).ToList();
                var clearEntries = category == null ? null : selectedFiles.Where(f => f.tags.Contains(category)).Select(f => f.id).ToList();
                if (category != null)
                {
                    foreach (var newId in clearEntries)
                    {
                        selectedIds.Remove(newId);
                    }
                }

                // add new selected id
                selectedIds.Add(id);
                _audioManager.PlayClip(_equipSound, transform).volume = _equipVolume;
            }

            Debug.Log("Selected " + selectedIds);
            // Commits the new selection to the avatar state and then lays the view out again and
            // updates the preview avatar.
            ApplySelected();
            RefreshView();
        }

        private void ApplySelected()
        {
            // The preview string is built from the selection and then copied into the local
            // string, which makes it the committed equipment.
            SetPreviewEquipmentString();
            _avatarState.LocalEquipmentString.Set(_avatarState.PreviewEquipmentString.Value);
        }

        private void SetPreviewEquipmentString()
        {
            // Serializes the selected ids as a JSON list; SetBrowserSelectionFromEquipmentState
            // parses this format back.
            var selectedIdsFromBrowser = _browserFrame.State.SelectedIds.Value;
            _avatarState.PreviewEquipmentString.Set(
                BelvoTo.UnityUtil.JsonHelper.ToJson(selectedIdsFromBrowser)
            );
        }

        private void ClearEquipment()
        {
            // The sound plays only when something was equipped; the empty selection is still
            // applied and committed in both cases.
            if (_browserFrame.State.SelectedIds.Value.Count > 0)
            {
                _audioManager.PlayClip(_unEquipSound, transform).volume = _unEquipVolume;
            }


            _browserFrame.State.SelectedIds.Set(new List<string>());
            ApplySelected();
            RefreshView();

        }

        private void RefreshTriggered()
        {
            RefreshView();
        }

        private void DeActivate()
        {
            if (!_enabled)
            {
                return;
            }

            _enabled = false;

            // Saves the settings first, while the frame state is still set up.
            SaveContentState();

            // The handler is removed before Dispose, so the disposed provider cannot trigger
            // RefreshView.
            if (_equipmentProvider != null)
            {
                _equipmentProvider.OnEntriesUpdated -= RefreshView;
                _equipmentProvider.Dispose();
                _equipmentProvider = null;
            }

            if (_sortDropdown != null)
            {
                _sortDropdown.Cleanup();
            }

            SynergyStateManager.ClearAllSubscriptions(this);

            _browserFrame.Cleanup();

            // _enabled is false at this point, so this hides the browser object whenever it
            // deactivates, including after a loss of connection.
            gameObject.SetActive(_enabled);

            _tempIds = null;

        }

        protected virtual void OnDestroy()
        {
            // Removed unconditionally, because Awake subscribes whether or not activation ever
            // happened.
            EquipmentButtonSetup.OnEquipmentButtonDeactivated -= OnEquipmentButtonDeactivated;

            // The remaining listeners are removed only if Activate wired the search listeners.
            if (!_initialized)
            {
                return;
            }

            _initialized = false;

            if (_closeWindowButton != null)
            {
                _closeWindowButton.onClick.RemoveListener(HideWindow);
            }

            if (_closeWindowBackgroundBtn != null)
            {
                _closeWindowBackgroundBtn.onClick.RemoveListener(HideWindow);
            }

            if (_searchField != null)
            {
                _searchField.onValueChanged.RemoveListener(OnSearchValueChanged);
                _searchField.onSubmit.RemoveAllListeners();
            }

            if (_clearSearchButton != null)
            {
                _clearSearchButton.onClick.RemoveListener(OnSearchValueClear);
            }
        }

        private void OnSearchValueClear()
        {
            if (_searchField != null)
            {
                // Setting text raises onValueChanged, so the buttons and the frame's search string
                // update through OnSearchValueChanged.
                _searchField.text = string.Empty;
                CommonSetupScript.StaticReference.KeyboardManager?.ReleaseFocus(_searchField);
            }
        }
        private void OnSearchValueChanged(string arg0)
        {
            Debug.Log($"OnSearchValueChange arg {this.GetInstanceID()} a {arg0} val" + _searchField.text);
            UpdateSearchButtons();
            if (_browserFrame != null)
            {
                // Pushes the field text into the frame state; the SearchString subscription then
                // saves the settings.
                _browserFrame.State.CallbackHandler?.SetSearchString(_searchField.text);
            }

        }

        private void UpdateSearchButtons()
        {
            // The clear button shows only when there is text and the search icon only when there
            // is none, so exactly one of them is visible.
            var searchTextNotEmpty = !string.IsNullOrEmpty(_searchField.text);
            if (_clearSearchButton != null)
            {
                _clearSearchButton.gameObject.SetActive(searchTextNotEmpty);
            }
            if (_searchIcon != null)
            {
                _searchIcon.gameObject.SetActive(!searchTextNotEmpty);
            }
        }


        private async void RefreshView()
        {
            if (!_initialized)
            {
                return;
            }

            // Only the preview string follows the browser selection here; the committed local
            // string changes only through ApplySelected.
            SetPreviewEquipmentString();

            string message = null;
            var entries = _equipmentProvider.GetEntries(ref message);
            // Any error message from the provider empties the entry list, so every category
            // filters down to nothing.
            if (message != null)
            {
                entries = new List<BaseDataEntry>();
            }

            foreach (var provider in _filteredProviders)
            {
                provider.FilterEntries(entries);
            }

            // Lays out once immediately and once more after the awaited equipment update on the
            // preview avatar.
            LayoutAllProviders();

            if(_previewAvatar != null) await _previewAvatar.UpdateEquipment(_browserFrame.State.SelectedIds.Value);
            LayoutAllProviders();
            // Saves the settings on every refresh, which also stores sort changes.
            SaveContentState();
        }

        private void LayoutAllProviders()
        {
            // Rebuilds the whole layout from scratch, in the order of _allProviders.
            _browserFrame.BeginLayout();
            foreach (var provider in _allProviders)
            {
                _browserFrame.AddProvider(provider);
            }
            _browserFrame.EndLayout();
        }

        internal void HideWindow()
        {
            // Drops any preview that was not committed by resetting the preview string to the
            // committed local string.
            var previewEquipmentString = _avatarState.LocalEquipmentString.Value;
            _avatarState.PreviewEquipmentString.Set(previewEquipmentString);

            if (_searchField != null)
            {
                _searchField.DeactivateInputField();
            }
            DestroyPreviewAvatar();
            gameObject.SetActive(false);
        }

        internal void OpenBrowser()
        {
            // SetActive(true) runs OnEnable, which may Activate and create the provider that is
            // refreshed below.
            gameObject.SetActive(true);
            SetupPreviewAvatar();
            _equipmentProvider.Refresh();
        }

        #region avatar preview

        private void SetupPreviewAvatar()
        {
            // Only one preview avatar exists at a time; a second open keeps the current one.
            if (_previewAvatar != null)
            {
                return;
            }

            var avatarSettings = _userBackendState.AvatarSettings.Value;
            Debug.Log("Got avatarsettings from userbackend");
            // When the spawn fails, no camera is opened and no angle or equipment is applied.
            if (!_avatarManager.TrySpawnAvatarModel(avatarSettings, out _previewAvatar, null, null))
            {
                return;
            }

            if (_platformState.Is2dPlatform)
            {
                Open2dAvatarPreview();
            }
            else
            {
                OpenVrAvatarPreview();
            }

            // Both open methods set _dragAngle to the platform's configured angle first, so each
            // open resets any earlier drag rotation.
            _avatarCameraBox.SetAvatarAngle(_dragAngle);
            _previewAvatar.UpdateEquipment(_browserFrame.State.SelectedIds.Value);
        }

        private void SetBrowserSelectionFromEquipmentState()
        {
            // Resets the preview to the committed string and then parses that string as a JSON
            // list of ids; a null or empty string gives an empty selection.
            var equipmentString = _avatarState.LocalEquipmentString.Value;
            _avatarState.PreviewEquipmentString.Set(equipmentString);

            var selectedIdsFromState = new List<string>();
            if (!string.IsNullOrEmpty(equipmentString))
            {
                selectedIdsFromState = BelvoTo.UnityUtil.JsonHelper.FromJson<List<string>>(equipmentString);
            }
            _browserFrame.State.SelectedIds.Set(selectedIdsFromState);
        }

        private void Open2dAvatarPreview()
        {
            // The camera box renders the avatar into a 700 by 1200 texture that the raw image
            // below displays.
            var settings = new CameraBoxSettings()
            {
                TransparentBackground = true,
                ShowHalo = true,
                ShowHands = true,
                CameraSize = 0.8f,
                HaloSize = new Vector2(66f, 110f),
                AvatarTexture = AvatarCameraBox.GetTexture(700, 1200),
                LocalHeadOffset = new Vector3(0f, 0.5f, 0f),
                LocalHandPosOffset = new Vector3(0.101f, 0.289f, 0f),
                LocalHandRotOffset = new Vector3(64.37f, -5.457f, -6.05f),
                LocalShoesOffset = new Vector3(0f, -0.505f, 0f)
            };

            _avatarCameraBox.OpenAvatarCamera(_previewAvatar, settings);
            _avatarImage.texture = _avatarCameraBox.GetAvatarTexture();
            _avatarImage.gameObject.SetActive(true);
            _dragAngle = _dragAngle2d;
        }

        private void OpenVrAvatarPreview()
        {
            // Same settings as the 2D preview, with the avatar also parented under the local
            // holder for VR.
            var settings = new CameraBoxSettings()
            {
                LocalHolderParent = _localAvatarHolder,
                TransparentBackground = true,
                ShowHalo = true,
                ShowHands = true,
                CameraSize = 0.8f,
                HaloSize = new Vector2(66f, 110f),
                AvatarTexture = AvatarCameraBox.GetTexture(700, 1200),
                LocalHeadOffset = new Vector3(0f, 0.5f, 0f),
                LocalHandPosOffset = new Vector3(0.101f, 0.289f, 0f),
                LocalHandRotOffset = new Vector3(64.37f, -5.457f, -6.05f),
                LocalShoesOffset = new Vector3(0f, -0.505f, 0f)

            };
            _avatarCameraBox.OpenAvatarCamera(_previewAvatar, settings);


            // In VR the avatar is shown through the holder and the scroller, so the raw image is
            // hidden.
            _avatarImage.gameObject.SetActive(false);
            _avatarScroller.gameObject.SetActive(true);

            _dragAngle = _avatarDragAngleVr;
        }

        private void DestroyPreviewAvatar()
        {
            if (_previewAvatar == null)
            {
                return;
            }

            // Equipment is stripped from the preview avatar before its camera closes.
            _previewAvatar.UserResetWithoutEquipment();
            _avatarCameraBox.CloseAvatarCamera();

            _avatarImage.texture = null;
            _previewAvatar = null;

            // Only the VR preview shows the scroller, so only VR hides it again here.
            if (!_platformState.Is2dPlatform)
            {
                _avatarScroller.gameObject.SetActive(false);
            }
        }

        #endregion

        private void OnKeyboardSubmit(string s)
        {
            OnInputUpdated(s);
        }

        private void OnInputUpdated(string s)
        {
            // Writing the submitted text back raises onValueChanged when the text differs, so the
            // search runs through the same path.
            _searchField.text = s;
        }

        #region drag

        private void OnAvatarDrag(Vector2 delta)
        {
            // The delta is assigned, not added, so it is taken as the total drag since the start.
            // Example: with a resting angle of 30 and delta.x of 50, the avatar is shown at −20.
            _dragOffset = delta.x;
            _avatarCameraBox.SetAvatarAngle(_dragAngle - _dragOffset);
        }

        private void OnAvatarDragEnd()
        {
            // Commits the drag into the resting angle and wraps it: 30 − 50 = −20, and
            // Mathf.Repeat turns that into 340.
            _dragAngle -= _dragOffset;
            _dragOffset = 0;
            _dragAngle = Mathf.Repeat(_dragAngle, 360);
        }

        private void OnAvatarDragStart()
        {
            // Clears any leftover offset so that a new drag starts from the resting angle.
            _dragOffset = 0;
        }

        #endregion
    }
}
