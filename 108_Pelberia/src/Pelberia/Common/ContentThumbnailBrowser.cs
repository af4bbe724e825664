/*
 * Runs the content browser window: five toggles choose a content type, a ContentProvider fills the
 * GenericBrowserFrame with files of that type, and picking an entry either hands the file to a
 * caller's callback or spawns it through ContentBoardSync. The window is live only while its
 * GameObject is active and the user's connection is at least Authorized. UpdateActivation checks
 * this on enable, on disable and on each connection change, and Activate and DeActivate build and
 * tear down the provider, subscriptions and frame. Search text, sort order and chosen type are
 * loaded from and saved to the user's backend settings, so they carry over between openings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using BelvoTo.ContentSystem;
using BelvoTo.ContentSystem.DataManagement.Memory;
using BelvoTo.ContentSystem.GenericBrowser;
using BelvoTo.InternalBackend;
using BelvoTo.InternalBackend.Analytics;
using BelvoTo.Utilities;
using Synergy.StateManager;
using Synergy.SynergyAppState;
using com.vuplex.webview;
using Pelberia.Common.Setup;
using Synergy.Modules.PopupSystem;

namespace Pelberia.Common
{
    /// <summary>
    /// The main ui for content browser that is used for presentations. 
    /// </summary>
    public class ContentThumbnailBrowser : MonoBehaviour
    {
        [Header("Prefabs")]
        [SerializeField] private RectTransform _contentEntryPrefab;
        [SerializeField] private Sprite _fallbackThumbnail;
        [SerializeField] private Sprite _procedureFallbackThumbnail;
        [SerializeField] private Canvas _canvas;

        [Header("General UI References")]
        [SerializeField] private GenericBrowserFrame _browserFrame;
        [SerializeField] private TMP_InputField _searchField;
        [SerializeField] private Button _searchButton;
        [SerializeField] Button _clearSearchButton;
        [SerializeField] private ThumbnailSortDropdown _sortDropdown;
        [SerializeField] private TMP_Text _contentTypeText;
        [SerializeField] private Button _closeWindowButton;
        [SerializeField] private Button _closeWindowBackgroundBtn;

        [Header("ToggleButtons")]
        [SerializeField] private ToggleGroup _contentTypeToggleGroup;
        [SerializeField] private Toggle _changeModelToggle;
        [SerializeField] private Toggle _changeImageToggle;
        [SerializeField] private Toggle _changePDFToggle;
        [SerializeField] private Toggle _changeVideoToggle;
        [SerializeField] private Toggle _changeProcedureToggle;


        [Header("Sort icons")]
        [SerializeField] private Sprite _sortIconTitle;
        [SerializeField] private Sprite _sortIconLastModified;
        [SerializeField] private Sprite _sortIconFileSize;
        
        /// <summary>
        /// Created fresh in each Activate and disposed and set to null in DeActivate.
        /// </summary>
        private ContentProvider _contentProvider;

        /// <summary>
        /// Persisted as ContentTypeAsInt; None means no type is chosen and leaves the toggle group
        /// free to have no toggle on.
        /// </summary>
        private ContentType _contentBrowserType = ContentType.None;
        private bool _includeSharedWorkSpace;

        private SynergyBackendUserSettings _userBackendState;
        private SynergyUserState _userState;
        private ProcedureActiveState _procedureActiveState;

        private BrowserFrameState _browserFrameState;

        private List<ContentTogglePair> _toggles = new List<ContentTogglePair>();
        private class ContentTogglePair
        {
                public Toggle Toggle;
                public ContentType ContentType;
                public ContentTogglePair(Toggle toggle, ContentType contentType)
                {
                    Toggle = toggle;
                    ContentType = contentType;
                }
        }
        private bool _initialized = false;
        /// <summary>
        /// _initialized marks the one-time hookup of search listeners and frame Init on the first
        /// authorized Activate, reset only in OnDestroy. _enabled tracks whether the window is
        /// currently activated and keeps Activate and DeActivate from running twice.
        /// </summary>
        private bool _enabled = false;

        /// <summary>
        /// Set by OpenBrowser; when true, RefreshView hides every type toggle but the current one
        /// and the canvas sorting order is raised.
        /// </summary>
        private bool _procedureContent = false;

        private Action<BackendFileInfo> _spawnCallback;

        private Action _closedCallback;

        private SynergyPopup _infoPopup;

        /// <summary>
        /// Passed to the provider as excluded tags, while its required-tag list is empty.
        /// </summary>
        List<string> _excludedContentTags = new List<string> { "|sxr|donotshow", "|sxr|avatarequipment", "|sxr|avatarvisual" };

        /// <summary>
        /// Toggle and button listeners are wired before the first await. _userBackendState and
        /// _userState are also re-read synchronously in UpdateActivation, while
        /// _procedureActiveState is set only here and is read by ValidateCallback.
        /// </summary>
        private async void Awake()
        {
            _toggles.Add(new ContentTogglePair(_changeModelToggle, ContentType.Model));
            _toggles.Add(new ContentTogglePair(_changeImageToggle, ContentType.Image));
            _toggles.Add(new ContentTogglePair(_changePDFToggle, ContentType.PDF));
            _toggles.Add(new ContentTogglePair(_changeVideoToggle, ContentType.Video));
            _toggles.Add(new ContentTogglePair(_changeProcedureToggle, ContentType.Procedure));
            foreach (ContentTogglePair togglePair in _toggles)
            {
                // The lambda captures each pair, so every toggle reports its own content type; it
                // fires when a toggle turns on and when it turns off.
                togglePair.Toggle.onValueChanged.AddListener((v) =>
                {
                    ChangeContentBrowserMode(togglePair.Toggle, togglePair.ContentType);
                });
            }

            if (_closeWindowButton != null)
            {
                _closeWindowButton.onClick.AddListener(HideWindow);
            }

            if (_closeWindowBackgroundBtn != null)
            {
                _closeWindowBackgroundBtn.onClick.AddListener(HideWindow);
            }

            if (_searchButton != null)
            {
                _searchButton.onClick.AddListener(ClickSearch);
            }

            _userBackendState = await SynergyStateManager.GetSingletonAsync<SynergyBackendUserSettings>(this);
            _userState = await SynergyStateManager.GetSingletonAsync<SynergyUserState>(this);
            _procedureActiveState = await SynergyStateManager.GetSingletonAsync<ProcedureActiveState>(this);
        }

        private void OnEnable()
        {
            UpdateActivation();
        }

        private void OnDisable()
        {
            UpdateActivation();
        }

        /// <summary>
        /// Returns null when no toggle is registered for the type, such as None.
        /// </summary>
        private Toggle GetToggleForContentType(ContentType contentType)
        {
            ContentTogglePair pair = _toggles.FirstOrDefault(t =>
            {
                return t.ContentType == contentType;
            });
            return pair?.Toggle;
        }

        private void UpdateActivation()
        {
            _userBackendState = SynergyStateManager.GetSingleton<SynergyBackendUserSettings>();
            _userState = SynergyStateManager.GetSingleton<SynergyUserState>();
            // All four conditions must hold to activate; otherwise DeActivate runs, which also
            // hides the GameObject. Since Activate subscribes this method to ConnectionState, a
            // drop below Authorized closes the window.
            if (gameObject.activeInHierarchy && _userBackendState != null && _userState != null && _userState.ConnectionState >= SynergyUserState.NetworkState.Authorized)
            {
                Activate();
            }
            else
            {
                DeActivate();
            }
        }

        private void Activate()
        {
            if (_enabled)
            {
                return;
            }
            _enabled = true;

            // Listener hookup and frame Init happen once per component lifetime, not on every
            // activation; the inner connection check repeats the one UpdateActivation already
            // made.
            if (!_initialized)
            {
                if (_userState != null && _userState.ConnectionState >= SynergyUserState.NetworkState.Authorized)
                {
                    _initialized = true;
                    if (_searchField != null)
                    {
                        _searchField.onValueChanged.AddListener(OnSearchValueChanged);
                        _searchField.onSubmit.AddListener(OnKeyboardSubmit);
                    }
                    if (_clearSearchButton != null)
                    {
                        _clearSearchButton.onClick.AddListener(OnSearchValueClear);
                    }
                    _browserFrame.Init();
                    _browserFrameState = _browserFrame.State;
                }
            }

            _sortDropdown.Setup(_browserFrameState);

            // Must come after frame setup because it writes the saved settings into
            // _browserFrameState and sets _contentBrowserType, which SetMode below needs.
            LoadContentState();

            // Restores the saved search without firing OnSearchValueChanged, so loading does not
            // write the state straight back.
            _searchField.SetTextWithoutNotify(_browserFrameState.SearchString.Value);
            UpdateSearchButtons();

            _contentProvider = new ContentProvider(MonoSingleton<ContentSpaceManager>.Instance, _contentEntryPrefab, SpawnCallback, ValidateCallback, new List<string>(), _excludedContentTags, _fallbackThumbnail, _procedureFallbackThumbnail);
            _contentProvider.SetMode(_contentBrowserType);

            // Each provider list update reruns the layout through RefreshView, which also saves
            // the state.
            _contentProvider.OnEntriesUpdated += RefreshView;

            // Connection changes recheck activation, sort changes rebuild the layout, and
            // search-string changes save the settings; DeActivate removes all three with
            // ClearAllSubscriptions.
            SynergyStateManager.Subscribe<ContentThumbnailBrowser>(this, UpdateActivation, _userState.ConnectionState);
            SynergyStateManager.Subscribe<ContentThumbnailBrowser>(this, RefreshTriggered, _browserFrameState.SortMode, _browserFrameState.SortSmallestFirst);
            SynergyStateManager.Subscribe<ContentThumbnailBrowser>(this, SaveContentState, _browserFrameState.SearchString);

            _sortDropdown.ChangeSortLayout(new List<ThumbnailSortDropdown.SortModeDescription>() {
                new ThumbnailSortDropdown.SortModeDescription("Title", ThumbnailSortMode.ByTitle, true, _sortIconTitle),
                new ThumbnailSortDropdown.SortModeDescription("Last modified", ThumbnailSortMode.ByDate, false, _sortIconLastModified),
                new ThumbnailSortDropdown.SortModeDescription("File size", ThumbnailSortMode.BySize, false, _sortIconFileSize)
            });
        }

        private void LoadContentState()
        {
            // A missing saved setting falls back to a new ContentBrowserSetting, whose defaults
            // then decide the type and search.
            ContentBrowserSetting settings = _userBackendState.ContentBrowserSettings.Value;
            if (settings == null)
            {
                settings = new ContentBrowserSetting();
            }

            _browserFrameState.CallbackHandler.SetState(settings);
            _contentBrowserType = (ContentType)settings.ContentTypeAsInt;
            // The shared workspace is always included after loading; only OpenBrowser's procedure
            // path can pass another value.
            _includeSharedWorkSpace = true;
            foreach (ContentTogglePair togglePair in _toggles)
            {
                // Setting without notify keeps ChangeContentBrowserMode from running for each
                // toggle while restoring.
                togglePair.Toggle.SetIsOnWithoutNotify(togglePair.ContentType == _contentBrowserType);
            }
            // Once a type is chosen the group no longer lets the active toggle be clicked off.
            if (_contentBrowserType != ContentType.None)
            {
                _contentTypeToggleGroup.allowSwitchOff = false;
            }
        }

        private void SaveContentState()
        {
            // The frame state supplies sort and search settings; the content type is added before
            // the settings go to the backend.
            ContentBrowserSetting settings = new ContentBrowserSetting();
            _browserFrameState.CallbackHandler.GetState(settings);
            settings.ContentTypeAsInt = (int)_contentBrowserType;
            _userBackendState.CallbackHandler.UserSetContentBrowserSettings(settings);
        }

        private bool ValidateCallback(BackendFileInfo file, out string errorMsg)
        {
            // In procedure mode a second procedure is refused while one is already in the space;
            // every other check goes to ContentBoardSync.
            if(_contentBrowserType == ContentType.Procedure)
            {
                if (_procedureActiveState.AnyProceduresInSpace.Value)
                {
                    errorMsg = "Max one procedure in a space";
                    return false;
                }

            }
            return CommonSetupScript.StaticReference.ContentBoardSync.ValidateContentSpawn(file, out errorMsg);
        }

        private void SpawnCallback(BackendFileInfo file)
        {
            // A caller-supplied callback takes over entirely: the window hides without calling
            // _closedCallback, the file is handed on, and no spawn, error popup or analytics
            // happens here.
            if(_spawnCallback != null)
            {
                HideWindow(false);
                _spawnCallback(file);
                return;

            }
            string error;
            // If validation fails, StartContentSpawn is skipped and error holds the validation
            // message; the window hides only when both calls succeed.
            if (CommonSetupScript.StaticReference.ContentBoardSync.ValidateContentSpawn(file, out error) && CommonSetupScript.StaticReference.ContentBoardSync.StartContentSpawn(file, transform, out error))
            {
                HideWindow();
            }

            // A popup appears whenever either call left a message in error.
            if (error != null)
            {
                ShowErrorPopup(error);
            }

            // Both analytics events are sent whether or not the spawn succeeded.
            new CustomAnalyticsEvent("ContentBrowser", new Dictionary<string, object>()
            {
                {"Action", "SpawnContent"},
                {"Category", _contentBrowserType.ToString()},
                {"Id", file?.id},
                {"OriginalFilename", file?.originalFileName},
                { "Memory", MemoryUtil.AsDictionary()},
                { "ContentMemoryMb", MemoryUtil.ConvertBytesToMegabytes(file.MetaData.MemoryUsage)}
            });

            new CustomAnalyticsEvent("ContentSpawned", new Dictionary<string, object>()
            {
                {"ContentType", _contentBrowserType.ToString()},
                {"FileExtension", file?.fileExtension},
                { "Memory", MemoryUtil.AsDictionary()},
                { "ContentMemoryMb", MemoryUtil.ConvertBytesToMegabytes(file.MetaData.MemoryUsage)}
            });
        }

        public void ShowErrorPopup(string errorMessage, System.Action closeAction = null)
        {
            // A single Ok button, which runs closeAction when one is given.
            var buttonList = new List<PopupButton>() { new PopupButton("Ok", closeAction, global::Common.CVI.StylableButton.ColorTheme.Default) };
            MonoSingleton<PopupManager>.Instance.CallRequestPopup(new RequestPopupSettings()
            {
                Header = "Error",
                Message = errorMessage,
                MessageType = PopupManager.MessageType.Error,
                Buttons = buttonList
            });
        }

        /// <summary>
        /// Handles change of the main content browser mode
        /// </summary>
        private void ChangeContentBrowserMode(Toggle toggle, ContentType newMode)
        {
            // This checks the component's enabled flag, not _enabled; RefreshView itself still
            // returns early until _initialized is set.
            if(!enabled)
            {
                return;
            }

            // Turning a toggle on switches to its type; turning one off keeps the current type and
            // only rebuilds the layout.
            if (toggle.isOn)
            {
                RefreshView(newMode, _includeSharedWorkSpace);
            }
            else
            {
                RefreshView();
            }

            new CustomAnalyticsEvent("ContentBrowser", new Dictionary<string, object>()
            {
                {"Action", "SelectCategory"},
                {"Category", newMode.ToString()},
                {"Value", toggle.isOn}
            });
        }
    
        private void RefreshTriggered()
        {
            RefreshView();
        }

        private void DeActivate()
        {
            if(!_enabled)
            {
                return;
            }
            _enabled = false;

            // Saving before the provider goes away sends the last type, sort and search to the
            // backend.
            SaveContentState();

            if (_contentProvider != null)
            {
                _contentProvider.OnEntriesUpdated -= RefreshView;
                _contentProvider.Dispose();
                _contentProvider = null;
            }

            if (_sortDropdown != null)
            {
                _sortDropdown.Cleanup();
            }

            SynergyStateManager.ClearAllSubscriptions(this);
            _browserFrame.Cleanup();

            // _enabled is false here, so this always hides the window; when deactivation comes
            // from a connection drop rather than OnDisable, this is what closes it.
            gameObject.SetActive(_enabled);
        }

        protected virtual void OnDestroy()
        {
            // Listener removal runs only if the one-time setup in Activate ran.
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
                _searchField.text = string.Empty;
                // Assigning text fires OnSearchValueChanged, which pushes the empty search to the
                // frame; focus is then released if a keyboard manager exists.
                CommonSetupScript.StaticReference.KeyboardManager?.ReleaseFocus(_searchField);
            }
        }

        private void OnSearchValueChanged(string arg0)
        {
            Debug.Log("OnSearchValueChange arg " + GetInstanceID() + " a " + arg0 + " val" +_searchField.text);
            UpdateSearchButtons();
            if(_browserFrame != null)
            {
                // Changing the frame's search string triggers SaveContentState through the
                // subscription made in Activate.
                _browserFrame.State.CallbackHandler?.SetSearchString(_searchField.text);
            }
        }

        private void UpdateSearchButtons()
        {
            // empty is true when the field has text: then the clear button shows and the search
            // button hides, and an empty field shows the reverse.
            bool empty = !string.IsNullOrEmpty(_searchField.text);
            if (_clearSearchButton != null)
            {
                _clearSearchButton.gameObject.SetActive(empty);
            }
            if (_searchButton != null)
            {
                _searchButton.gameObject.SetActive(!empty);
            }
            
        }

        private void ClickSearch()
        {
            _searchField.ActivateInputField();
        }

        private void RefreshView()
        {
            RefreshView(_contentBrowserType, _includeSharedWorkSpace);
        }

        private void RefreshView(ContentType modeRefreshed, bool includeSharedWorkSpace = true)
        {
            if (!_initialized)
            {
                return;
            }

            foreach (var pair in _toggles)
            {
                // Outside procedure content every toggle is visible; in procedure content only the
                // toggle matching _contentBrowserType, as it stands before this call changes it,
                // stays visible.
                pair.Toggle.gameObject.SetActive(!_procedureContent || (_procedureContent && pair.ContentType == _contentBrowserType));
            }

            // The provider re-requests only when type or shared flag differ; otherwise just the
            // layout is rebuilt. Switching from Image to Video with the flag unchanged stores
            // Video and calls SetMode(Video, flag).
            if (_contentBrowserType != modeRefreshed || includeSharedWorkSpace != _includeSharedWorkSpace)
            {
                _contentBrowserType = modeRefreshed;
                _includeSharedWorkSpace = includeSharedWorkSpace;
                _contentProvider.SetMode(modeRefreshed, includeSharedWorkSpace);

            }

            Debug.Log("Refreshing "+ modeRefreshed);
            _browserFrame.BeginLayout();
            // The five real types attach the provider and show the type name as title; None and
            // Null attach nothing and blank the title.
            switch (_contentBrowserType)
            {
                case ContentType.Model:
                case ContentType.Image:
                case ContentType.Video:
                case ContentType.PDF:
                case ContentType.Procedure:
                    _browserFrame.AddProvider(_contentProvider);
                    _contentTypeText.text =_contentBrowserType.ToString();
                    break;
                case ContentType.None:
                case ContentType.Null:
                    _contentTypeText.text = "";
                    break;
                default:
                    Debug.LogError("Unhandled browser mode " + _contentBrowserType);
                    break;
            }
            _browserFrame.EndLayout();
            // Saving after each layout keeps the stored type in step with what is shown.
            SaveContentState();
        }

        internal void HideWindow()
        {
            HideWindow(true);
        }

        /// <summary>
        /// Hiding the GameObject triggers OnDisable and so DeActivate; notify false skips
        /// _closedCallback, as SpawnCallback does when handing the file to its caller.
        /// </summary>
        internal void HideWindow(bool notify)
        {
            if (_searchField != null)
            {
                _searchField.DeactivateInputField();
            }
            gameObject.SetActive(false);
            if (notify && _closedCallback != null)
            {
                _closedCallback();
            }

        }

        /// <summary>
        /// SetActive(true) runs OnEnable, which activates and loads the saved type if the user is
        /// authorized. typeContent and includeSharedWorkSpace are used only when procedureContent
        /// is true; otherwise the saved type is kept.
        /// </summary>
        public void OpenBrowser(ContentType typeContent, bool procedureContent = false, System.Action<BackendFileInfo> spawnCallback = null, bool includeSharedWorkSpace = false, Action closedCallback=null)
        {
            _procedureContent = procedureContent;
            _spawnCallback = spawnCallback;
            _closedCallback = closedCallback;
            if (_canvas != null)
            {
                // Order in canvas is rendering order
                _canvas.sortingOrder = _procedureContent ? 5 : 0;
            }
            gameObject.SetActive(true);
            if (_procedureContent)
            {
                Toggle t =GetToggleForContentType(typeContent);
                if(t != null)
                {
                    // If the toggle was off, turning it on fires ChangeContentBrowserMode; the
                    // RefreshView after it then applies the requested shared-workspace flag.
                    t.isOn = true;
                }
                RefreshView(typeContent, includeSharedWorkSpace);
            }
        }


        private void OnKeyboardSubmit(string s)
        {
            OnInputUpdated(s);
        }

        private void OnInputUpdated(string s)
        {
            // Unlike SetTextWithoutNotify, assigning text notifies onValueChanged listeners when
            // the value differs, so OnSearchValueChanged runs.
            _searchField.text = s;
        }
    }
}
