/*
 * Runs the menu where a user picks spaces to store for offline use and then switches the app into
 * offline mode. Start wires the close, search and go-offline buttons, waits for the user,
 * space-list and platform states, and hides the menu; the menu also hides whenever the user flow
 * leaves DownloadMenu. ActivateMenu is the entry point. Once a connection of Normal or better
 * exists, it does one-time browser setup, builds a space provider whose clicks start downloads,
 * and clears the previous offline cache. Each clicked space gets a side-bar progress holder keyed
 * by file id. Update polls these holders every frame to decide whether going offline is allowed.
 */
using System.Collections.Generic;
using System;
using Common.CVI;
using RuntimeTransformGizmos;
using Pelberia.Common.Multiplayer;
using Pelberia.Common.Setup;
using Synergy.StateManager;
using UnityEngine;
using BelvoTo.ContentSystem;
using BelvoTo.ContentSystem.GenericBrowser;
using BelvoTo.InternalBackend;
using BelvoTo.Synergy.Shared;
using BelvoTo.Synergy.Shared.DeepLink;
using BelvoTo.Utilities;
using Object = UnityEngine.Object;
using BelvoTo.ContentSystem.Tags;
using UnityEngine.UI;
using TMPro;
using System.Linq;

namespace Pelberia.Common
{
    public class DownloadSpaceOfflineBrowser : MonoBehaviour
    {
        [Header("Prefabs")]
        [SerializeField] private RectTransform _spaceEntry;
        /// <summary>
        /// Used instead of _spaceEntry when the platform state reports an iPhone; the choice is
        /// made on each ActivateMenu.
        /// </summary>
        [SerializeField] private RectTransform _spaceEntryIphone;
        [SerializeField] private GameObject _progressHolder;
        [SerializeField] private GameObject _progressHolderIphone;

        [Header("Buttons")]
        [SerializeField] private Button _searchButton;
        [SerializeField] private Button _clearSearchButton;
        [SerializeField] private Button _closeBtn;
        [SerializeField] private Button _closeWindowBackgroundBtn;
        [SerializeField] private Button _goOfflineButton;

        [Header("Other UI Ref")]
        [SerializeField] private TMP_InputField _searchField;
        [SerializeField] private ThumbnailSortDropdown _sortDropdown;
        [SerializeField] private GenericBrowserFrame _browserFrame;
        [SerializeField] private GameObject _selectSpacesMsg;
        [SerializeField] private SynergyTooltipTrigger _goOfflineButtonTooltip;
        [SerializeField] private Transform _sideBarList;

        [Header("Icons")]
        [SerializeField] private Sprite _sortIconTitle;
        [SerializeField] private Sprite _sortIconLastModified;
        [SerializeField] private Sprite _sortIconFileSize;
        [SerializeField] private Sprite _scannedSpaceDefaultThumbnail;
        [SerializeField] private Sprite _quickArDefaultThumbnail;

        // Holds all downloads
        readonly Dictionary<string, DownloadSpaceProgressHolder> _downloads = new();

        /// <summary>
        /// Recreated on each ActivateMenu and disposed in DeActivate; it is null while the menu is
        /// inactive and before setup.
        /// </summary>
        ExistingSpaceProvider _downloadSpaceProvider;

        Synergy.SynergyAppState.SynergyUserState _userState;
        Synergy.SynergyAppState.SpaceListState _spaceListState;
        Synergy.SynergyAppState.BrowserFrameState _browserFrameState;
        Synergy.SynergyAppState.PlatformState _platformState;

        /// <summary>
        /// Set once the browser frame has been initialized. RefreshView and the second half of
        /// ActivateMenu do nothing until then, and OnDestroy removes listeners only if it is true.
        /// </summary>
        bool _initialized = false;

        /// <summary>
        /// Chosen per activation from the platform state, so entries and progress holders match
        /// either the iPhone or the default layout.
        /// </summary>
        RectTransform _activeSpaceEntryPrefab;
        GameObject _activeProgressHolderPrefab;

        /// <summary>
        /// Button listeners are added before the awaits. The three states are fetched one after
        /// another, and the flow-state subscription needs _userState, so it comes after them.
        /// </summary>
        async void Start() 
        {
            _closeBtn.onClick.AddListener(CloseMenuReturnNormalFlow);
            _closeWindowBackgroundBtn.onClick.AddListener(CloseMenuReturnNormalFlow);

            _searchButton.onClick.AddListener(ClickSearchButton);
            _goOfflineButton.onClick.AddListener(GoOffline);

            _userState = await SynergyStateManager.GetSingletonAsync<Synergy.SynergyAppState.SynergyUserState>(this);
            _spaceListState = await SynergyStateManager.GetSingletonAsync<Synergy.SynergyAppState.SpaceListState>(this);
            _platformState = await SynergyStateManager.GetSingletonAsync<Synergy.SynergyAppState.PlatformState>(this);

            SynergyStateManager.Subscribe<DownloadSpaceOfflineBrowser>(this, OnFlowStateChanged, _userState.UserFlowState);

            // The menu starts hidden, and callers must use ActivateMenu to show it.
            DeActivate();
        }

        void Update()
        {
            // Re-evaluates the go-offline button every frame from the current holders, so adding,
            // removing, finishing or failing a download is reflected without extra wiring.
            CheckSwapToOfflineConditions();
        }

        void OnFlowStateChanged()
        {
            // Any flow state other than DownloadMenu hides the menu; entering DownloadMenu does
            // not show it here.
            if (_userState.UserFlowState.Value != Synergy.SynergyAppState.SynergyUserState.FlowState.DownloadMenu)
            {
                DeActivate();
            }
        }

        /// <summary>
        /// Activates the menu UI and enables its components.
        /// Important: Do not set the root GameObject active externally, use this.
        /// </summary>
        public void ActivateMenu()
        {
            gameObject.SetActive(true);

            // Asks for a fresh space list on every activation, even when setup is skipped because
            // the connection is too weak.
            _spaceListState.CallbackHandler.UserRequestReloadOfSpaceList();

            // One-time setup runs only once a connection at Normal or better exists;
            // _browserFrameState stays null until it runs, so the code below is skipped until then.
            if (!_initialized && _userState is not null && _userState.ConnectionState >= Synergy.SynergyAppState.SynergyUserState.NetworkState.Normal)
            {
                _initialized = true;

                if (_searchField != null)
                {
                    _searchField.onValueChanged.AddListener(OnSearchValueChanged);
                    _searchField.onSubmit.AddListener(OnKeyboardSubmit);
                }
                if (_clearSearchButton != null)
                {
                    _clearSearchButton.onClick.AddListener(ClearSearch);
                }

                _browserFrame.Init();
                _browserFrameState = _browserFrame.State;

                _browserFrame.NoContentMessage = "No spaces are marked as training spaces.\nTraining spaces can be set in the SynergyXR Manager.";
            }

            // Without setup the menu is visible, but no sorting, provider, layout or offline
            // preparation happens.
            if (!_initialized)
                return;

            _sortDropdown.Setup(_browserFrameState);

            _searchField.SetTextWithoutNotify(_browserFrameState.SearchString.Value);

            UpdateSearchButtons();

            _activeSpaceEntryPrefab = (bool)_platformState.IsIphone ? _spaceEntryIphone : _spaceEntry;
            _activeProgressHolderPrefab = (bool)_platformState.IsIphone ? _progressHolderIphone : _progressHolder;

            // A new provider is built per activation and the previous one is disposed in
            // DeActivate. Entry clicks go to DownloadSpaceClicked, and each thumbnail passes
            // through SpaceThumbnailModifier.
            _downloadSpaceProvider = new ExistingSpaceProvider(null, _activeSpaceEntryPrefab, _spaceListState, DownloadSpaceClicked, new List<string>() { "|sxr|workspacetraining" }, TagDefinitions.TemplateLikeSpaces, SpaceThumbnailModifier, true);
            _downloadSpaceProvider.OnEntriesUpdated += RefreshView;

            // Changing the sort mode or sort direction rebuilds the browser view.
            SynergyStateManager.Subscribe<DownloadSpaceOfflineBrowser>(this, RefreshTriggered, _browserFrameState.SortMode, _browserFrameState.SortSmallestFirst);

            _sortDropdown.ChangeSortLayout(new List<ThumbnailSortDropdown.SortModeDescription>
            {
                    new("Space name", Synergy.SynergyAppState.ThumbnailSortMode.Title, true, _sortIconTitle),
                    new("Last modified", Synergy.SynergyAppState.ThumbnailSortMode.LastModified, false, _sortIconLastModified),
                    new("File size", Synergy.SynergyAppState.ThumbnailSortMode.FileSize, false, _sortIconFileSize)
            });

            // The argument is ignored; this pushes the field's current text into the browser state
            // and syncs the search and clear buttons.
            OnSearchValueChanged("");

            // Waits one fixed update before the first layout pass.
            StartCoroutine(CoroutineRunner.Chain(CoroutineRunner.WaitForFixedUpdate(), CoroutineRunner.Run(RefreshView))); 

            // Empties the offline cache and download list before new selections are made, then
            // fetches the offline tips.
            PrepareOfflineDownload();
            DownloadOfflineTips();
        }

        /// <summary>
        /// Deactivates the menu and disables its components.
        /// Important: Do not set the root GameObject inactive externally, use this.
        /// </summary>
        private void DeActivate()
        {
            // Unhooks and disposes the provider so a later ActivateMenu starts with a fresh one.
            if (_downloadSpaceProvider is not null)
            {
                _downloadSpaceProvider.OnEntriesUpdated -= RefreshView;
                _downloadSpaceProvider.Dispose();
                _downloadSpaceProvider = null;
            }

            if (_sortDropdown != null)
            { 
                _sortDropdown.Cleanup();
            }

            // Assigning the field text raises the field's onValueChanged event, so once setup has
            // run, clearing also resets the browser search string.
            ClearSearch();
            _browserFrame.Cleanup();

            gameObject.SetActive(false);
        }

        void OnDestroy()
        {
            // Listeners are removed only when setup ran; the close buttons stay in place
            // otherwise, while subscriptions are always cleared.
            if (!_initialized)
            {
                SynergyStateManager.ClearAllSubscriptions(this);
                return;
            }

            _initialized = false;

            if (_closeBtn != null)
            {
                _closeBtn.onClick.RemoveListener(CloseMenuReturnNormalFlow);
            }
            if (_closeWindowBackgroundBtn != null)
            {
                _closeWindowBackgroundBtn.onClick.RemoveListener(CloseMenuReturnNormalFlow);
            }
            if (_searchField != null)
            {
                _searchField.onValueChanged.RemoveListener(OnSearchValueChanged);
                _searchField.onSubmit.RemoveAllListeners();
            }
            if (_clearSearchButton != null)
            {
                _clearSearchButton.onClick.RemoveListener(ClearSearch);
            }

            SynergyStateManager.ClearAllSubscriptions(this);
        }

        /// <summary>
        /// Spaces with physical tags get a built-in placeholder instead of a backend thumbnail, and
        /// the file is nulled through the ref parameter. For example, tags matching both physical
        /// and AR sets give the quick-AR sprite, physical tags alone give the scanned-space sprite,
        /// and no physical tag leaves both refs unchanged.
        /// </summary>
        void SpaceThumbnailModifier(ref Sprite placeholderThumbnail, ref BackendFileInfo thumbnailHoldingFile)
        {
            if (thumbnailHoldingFile.tags.Intersect(TagDefinitions.ContainsPhysicalTags).Any())
            {
                placeholderThumbnail = thumbnailHoldingFile.tags.Intersect(TagDefinitions.ContainsARTags).Any() ? _quickArDefaultThumbnail : _scannedSpaceDefaultThumbnail;
                thumbnailHoldingFile = null;
            }
        }

        void RefreshTriggered()
        {
            RefreshView();
        }

        void OnSearchValueChanged(string arg0)
        {
            UpdateSearchButtons();

            if (_browserFrame != null)
            {
                // Reads the field text rather than the argument; the ?. skips the update when the
                // state has no callback handler.
                _browserFrame.State.CallbackHandler?.SetSearchString(_searchField.text);
            }
        }

        private void ClickSearchButton()
        {
            _searchField.ActivateInputField();
        }

        void UpdateSearchButtons()
        {
            bool isSearching = !string.IsNullOrEmpty(_searchField.text);

            if (_clearSearchButton != null)
                _clearSearchButton.gameObject.SetActive(isSearching);

            if (_searchButton != null)
                _searchButton.gameObject.SetActive(!isSearching);
            
        }

        void RefreshView()
        {
            // The provider and browser state exist only after setup.
            if (!_initialized)
                return;

            // The layout is rebuilt from the single provider between BeginLayout and EndLayout.
            _browserFrame.BeginLayout();
            _browserFrame.AddProvider(_downloadSpaceProvider);
            _browserFrame.EndLayout();
        }

        void CloseMenuReturnNormalFlow()
        {
            // CloseMenu only hides the menu and drops the holders. This path also deletes the
            // offline cache and resets the flow state, whereas GoOffline does neither.
            CloseMenu();

            // Always clear the file cache when exiting the menu.
            MonoSingleton<ContentSpaceManager>.Instance.StorageManager.DeleteOfflineCache();

            _userState.UserFlowState.Set(Synergy.SynergyAppState.SynergyUserState.FlowState.Undefined, false);
        }

        void CloseMenu()
        {
            if (_searchField != null)
            {
                _searchField.DeactivateInputField();
            }

            // Destroys every progress holder, so a reopened menu starts with an empty side bar and
            // Update sees no downloads.
            foreach (var progressHolder in _downloads.Values)
            {
                Destroy(progressHolder.gameObject);
            }

            _downloads.Clear();

            gameObject.SetActive(false);
        }

        void OnKeyboardSubmit(string s)
        {
            OnInputUpdated(s);
        }

        void OnInputUpdated(string s)
        {
            _searchField.text = s;
        }

        void ClearSearch()
        {
            if (_searchField != null)
            {
                _searchField.text = string.Empty;
                CommonSetupScript.StaticReference.KeyboardManager?.ReleaseFocus(_searchField);
            }
        }

        void DownloadSpaceClicked(ExistingSpaceDataEntry data, Sprite sprite) 
        {
            var id = data.FileInfo.id;

            // A space that is already listed is ignored, so repeated clicks start only one
            // download. Retry removes the entry first to get past this check.
            if (!_downloads.ContainsKey(id)) 
            {
                var downloadHolder = Instantiate(_activeProgressHolderPrefab, _sideBarList).GetComponent<DownloadSpaceProgressHolder>();
                downloadHolder.InitializeProgressHolder(data, sprite, RemoveSpaceFromList, RetryClicked);

                _downloads.Add(id, downloadHolder);

                // The completion, error and progress callbacks are all routed to this space's
                // holder.
                MonoSingleton<ContentSpaceManager>.Instance.StorageManager.StoreSpaceForOfflineUse(data.FileInfo, CurrentPlayerSettings.OfflineModeBackupEnv, 
                    () =>
                    {
                        downloadHolder.Complete();
                    }, (e) =>
                    {
                        downloadHolder.Error(e);
                    }, (p) =>
                    {
                        downloadHolder.SetProgress(p);
                    });
            }
        }

        void RemoveSpaceFromList(DownloadSpaceProgressHolder progressHolder) 
        { 
            var id = progressHolder.GetID();

            if (_downloads.ContainsKey(id))
            {
                _downloads.Remove(id);
            }

            //Remove the space from the offline cache
            MonoSingleton<ContentSpaceManager>.Instance.StorageManager.RemoveInfoFromOfflineCache(id);

            Destroy(progressHolder.gameObject);
        }

        void RetryClicked(DownloadSpaceProgressHolder progressHolder) 
        {
            // Data and sprite are read before RemoveSpaceFromList destroys the holder.
            ExistingSpaceDataEntry data = progressHolder.GetData();
            Sprite sprite = progressHolder.GetSprite();

            // Removing first clears the dictionary key and the cache entry, so
            // DownloadSpaceClicked starts a fresh download with the same data and sprite.
            RemoveSpaceFromList(progressHolder);

            DownloadSpaceClicked(data, sprite);
        }

        void PrepareOfflineDownload()
        {
            //Clear the file cache when entering the menu.
            MonoSingleton<ContentSpaceManager>.Instance.StorageManager.DeleteOfflineCache();
            MonoSingleton<ContentSpaceManager>.Instance.StorageManager.ClearDownloadListOffline();
        }

        void DownloadOfflineTips()
        {
            // The outcome of the tips download is ignored; none of the callbacks affect the menu.
            MonoSingleton<ContentSpaceManager>.Instance.StorageManager.DownloadOfflineTips(
            () =>
            {
                // DO NOTHING - Completed callback
            }, (e) =>
            {
                // DO NOTHING - error callback
            }, (p) =>
            {
                // DO NOTHING - progress callback
            });
        }

        void CheckSwapToOfflineConditions()
        {
            bool anySpacesSelected = false;
            bool waitingOnAnyDownloads = false;

            foreach (var downloadHolder in _downloads.Values)
            {
                // Only holders that report an actual space count as a selection, but any
                // incomplete holder still blocks the button.
                if (downloadHolder.IsActualSpace())
                {
                    anySpacesSelected = true;
                }

                if (!downloadHolder.GetCompleted())
                {
                    waitingOnAnyDownloads = true;
                }
            }

            SetConditions(anySpacesSelected, waitingOnAnyDownloads);
        }

        void SetConditions(bool spacesSelected, bool waitingOnDownload)
        {
            // With no spaces selected, the button is disabled and the select message is shown.
            // With spaces selected but a download pending, it stays disabled with the waiting
            // tooltip. With all downloads complete, it is enabled.
            bool interactable = spacesSelected && !waitingOnDownload;

            _goOfflineButton.interactable = interactable;

            _selectSpacesMsg.SetActive(!spacesSelected);

            if (!spacesSelected)
            {
                _goOfflineButtonTooltip.SetTooltip("Select training spaces to download");
            }
            else if (waitingOnDownload) 
            {
                _goOfflineButtonTooltip.SetTooltip("Waiting for download to finish");
            }
            else
            {
                _goOfflineButtonTooltip.SetTooltip("Enter offline mode");
            }
        }

        void GoOffline()
        {
            // Unlike CloseMenuReturnNormalFlow, this does not delete the offline cache or reset
            // the flow state before closing.
            MonoSingleton<SpecialStateEntryPoint>.Instance.EnterOfflineMode();
            CloseMenu();
        }
    }
}
