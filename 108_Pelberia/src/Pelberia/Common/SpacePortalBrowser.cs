/*
 * Shows a browser window that lists featured and saved spaces, with search and sorting, and spawns
 * a chosen space as content in front of the user. Enabling the GameObject activates the browser
 * once the user, backend-settings and space-list states exist and the connection has reached
 * COMPLETED. Activation reloads the space list, builds two portal providers with headlines and
 * subscribes to state changes. Disabling, hiding or a connection drop deactivates it, which
 * disposes the providers and clears the subscriptions. Search text flows from the input field into
 * the browser frame's state, and provider updates or sort changes re-run the layout of the
 * headline and provider pairs.
 */
using Synergy.StateManager;
using System;
using System.Collections.Generic;
using System.Linq;
using Synergy.SynergyAppState;
using TMPro;

using UnityEngine;
using UnityEngine.UI;

using BelvoTo.ContentSystem.GenericBrowser;

namespace Pelberia.Common
{
    /// <summary>
    /// UI frame for browsing the available scanned and augmebted spaces
    /// </summary>
    public class SpacePortalBrowser : MonoBehaviour
    {
        [Header("Prefabs")]
        [SerializeField] private RectTransform _existingSpaceEntryPrefab;
        [SerializeField] private RectTransform _headlinePrefab; //This is content row without any content. Used for headlines
        [SerializeField] private Sprite _fallbackThumbnail;
        [SerializeField] private Sprite _scannedSpaceDefaultThumbnail;
        [SerializeField] private Sprite _quickArDefaultThumbnail;
        [SerializeField] private Sprite _featuredHeadlineImage;

        /// <summary>
        /// This entry prefab replaces the normal one when the platform state reports iOS.
        /// </summary>
        [Header("iOS Specific Prefabs")]
        [SerializeField] private RectTransform _existingSpaceEntryPrefabIos;

        [Header("UI References")]
        [SerializeField] private Button _searchButton;
        [SerializeField] private Button _clearSearchButton;
        [SerializeField] public GenericBrowserFrame _browserFrame;
        [SerializeField] private TMP_InputField _searchField;
        [SerializeField] private ThumbnailSortDropdown _sessionSortDropdown;
        [SerializeField] private Button _closeBtn;
        [SerializeField] private Button _closeWindowBackgroundBtn;

        [Header("Sort icons")]
        [SerializeField] private Sprite _sortIconTitle;

        private PortalProvider _portalProvider;
        private PortalProvider _featuredSpacesPortalProvider;
        private HeadlineProvider _portalHeadline;
        private HeadlineProvider _featuredSpacesPortalHeadline;
        private SynergyUserState _userState;
        private SynergyBackendUserSettings _userBackendState;
        private SpaceListState _spaceListState;
        private BrowserFrameState _browserFrameState;
        private PlatformState _platformState;

        /// <summary>
        /// _initialized marks the one-time setup done on the first activation: the search
        /// listeners, the frame's Init and caching its state. _enabled marks whether the browser is
        /// active right now and flips on every open and close.
        /// </summary>
        private bool _initialized = false;
        private bool _enabled = false;

        /// <summary>
        /// Wires the close and search buttons, then awaits the four states. OnEnable may run before
        /// these awaits finish, which is why UpdateActivation fetches the states again itself.
        /// </summary>
        private async void Awake()
        {
            if (_closeBtn != null)
            {
                _closeBtn.onClick.AddListener(HideWindow);
            }

            if (_searchButton != null)
            {
                _searchButton.onClick.AddListener(ClickSearchButton);
            }

            if (_closeWindowBackgroundBtn)
            {
                _closeWindowBackgroundBtn.onClick.AddListener(HideWindow);
            }

            //Awaiting State Loading
            _userState = await SynergyStateManager.GetSingletonAsync<SynergyUserState>(this);
            _spaceListState = await SynergyStateManager.GetSingletonAsync<SpaceListState>(this);
            _userBackendState = await SynergyStateManager.GetSingletonAsync<SynergyBackendUserSettings>(this);
            _platformState = await SynergyStateManager.GetSingletonAsync<PlatformState>(this);
        }

        private void OnEnable()
        {
            // OnEnable and OnDisable both go through the same check, so the outcome depends on
            // activeInHierarchy rather than on which callback fired.
            UpdateActivation();
        }

        private void OnDisable()
        {
            UpdateActivation();
        }

        private void UpdateActivation()
        {
            // The states are fetched synchronously each time, so activation does not depend on
            // Awake's awaits having completed.
            _userBackendState = SynergyStateManager.GetSingleton<SynergyBackendUserSettings>(true);
            _userState = SynergyStateManager.GetSingleton<SynergyUserState>(true);
            _platformState = SynergyStateManager.GetSingleton<PlatformState>(true);
            _spaceListState = SynergyStateManager.GetSingleton<SpaceListState>(true);

            // Activates only while the object is active, the states are present and the connection
            // state is at or beyond COMPLETED in the enum's order. Every other case deactivates,
            // including a later connection drop reported through the subscription made in
            // Activate.
            if (gameObject.activeInHierarchy && _userBackendState != null && _userState != null && _spaceListState != null && _userState.ConnectionState >= SynergyUserState.NetworkState.COMPLETED)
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
            // This guard turns repeated enable or subscription callbacks into no-ops while the
            // browser is already active.
            if (!_enabled)
            {
                _enabled = true;
                //Load the space list every time the browser is opened
                //This is useful as a user might return to the browser after creating a space.
                _spaceListState.CallbackHandler.UserRequestReloadOfSpaceList();

                if (!_initialized && _userState != null && _userState.ConnectionState >= SynergyUserState.NetworkState.COMPLETED)
                {
                    _initialized = true;

                    if (_searchField != null)
                    {
                        _searchField.onValueChanged.AddListener(OnSearchValueChanged);
                        _searchField.onSubmit.AddListener(this.OnKeyboardSubmit);
                    }

                    if (_clearSearchButton != null)
                    {
                        _clearSearchButton.onClick.AddListener(OnSearchValueClear);
                    }

                    _browserFrame.Init();
                    _browserFrameState = _browserFrame.State;
                }

                // The dropdown is set up on every activation and cleaned up in DeActivate.
                _sessionSortDropdown.Setup(_browserFrameState);

                // Restores the frame state's search text without firing onValueChanged, so
                // reopening does not push the same string back into the state.
                _searchField.SetTextWithoutNotify(_browserFrameState.SearchString.Value);
                UpdateSearchButtons();

                var currentPrefab = _platformState.IsIOS ? _existingSpaceEntryPrefabIos : _existingSpaceEntryPrefab;

                // A new pair of providers is built on each activation and disposed in DeActivate.
                // Both share the prefab, list state, callbacks, template-like tag set and
                // thumbnail modifier; they differ only in the tag list, where the featured
                // provider gets one tag string and the saved provider gets an empty list.
                _featuredSpacesPortalProvider = new PortalProvider(
             currentPrefab,
             _spaceListState,
             HideWindow,
             SpawnPortal,
             new List<string> { "|sxr|workspacefeatured" },
             BelvoTo.ContentSystem.Tags.TagDefinitions.TemplateLikeSpaces,
             _fallbackThumbnail,
             SpaceThumbnailModifier);

                // New entries from either provider re-run the whole layout.
                _featuredSpacesPortalProvider.OnEntriesUpdated += RefreshView;

                _portalProvider = new PortalProvider(
                    currentPrefab,
                    _spaceListState,
                    HideWindow,
                    SpawnPortal,
                    new List<string>(),
                    BelvoTo.ContentSystem.Tags.TagDefinitions.TemplateLikeSpaces,
                    _fallbackThumbnail,
                    SpaceThumbnailModifier);

                _portalProvider.OnEntriesUpdated += RefreshView;

                // Both headlines size themselves from the headline prefab's sizeDelta; only the
                // featured headline has an image.
                _portalHeadline = new HeadlineProvider("Saved Spaces", _headlinePrefab, _headlinePrefab.sizeDelta);
                _featuredSpacesPortalHeadline = new HeadlineProvider("Featured", _headlinePrefab, _headlinePrefab.sizeDelta, _featuredHeadlineImage);

                // A change in ConnectionState re-runs the activation check, so a drop below
                // COMPLETED closes the browser. A change in sort mode or sort order re-renders the
                // view.
                SynergyStateManager.Subscribe(this, UpdateActivation, _userState.ConnectionState);
                SynergyStateManager.Subscribe(this, RefreshTriggered, _browserFrameState.SortMode, _browserFrameState.SortSmallestFirst);

                // The dropdown offers a single entry, which sorts by name.
                _sessionSortDropdown.ChangeSortLayout(new List<ThumbnailSortDropdown.SortModeDescription>
                {
                    new ThumbnailSortDropdown.SortModeDescription("Name", ThumbnailSortMode.Name, true, _sortIconTitle),
                });

                //Delay a callback to refresh to make sure layouts have been done properly, and to batch
                StartCoroutine(
                    BelvoTo.Utilities.CoroutineRunner.Chain(
                        BelvoTo.Utilities.CoroutineRunner.WaitForFixedUpdate(),
                        BelvoTo.Utilities.CoroutineRunner.Run(RefreshView)));
            }
        }

        private void DeActivate()
        {
            // This guard also stops re-entry: SetActive(false) below fires OnDisable, which calls
            // back here and returns at once because _enabled is already false.
            if (!_enabled)
            {
                return;
            }
            _enabled = false;

            if (_featuredSpacesPortalProvider != null)
            {
                _featuredSpacesPortalProvider.OnEntriesUpdated -= RefreshView;
                _featuredSpacesPortalProvider.Dispose();
                _featuredSpacesPortalProvider = null;
            }

            if (_portalProvider != null)
            {
                _portalProvider.OnEntriesUpdated -= RefreshView;
                _portalProvider.Dispose();
                _portalProvider = null;
            }

            if (_portalHeadline != null)
            {
                _portalHeadline.Dispose();
                _portalHeadline = null;
            }

            if (_featuredSpacesPortalHeadline != null)
            {
                _featuredSpacesPortalHeadline.Dispose();
                _featuredSpacesPortalHeadline = null;
            }

            if (_sessionSortDropdown != null)
            {
                _sessionSortDropdown.Cleanup();
            }

            // Removes both subscriptions made in Activate, so a reopened browser subscribes
            // afresh.
            SynergyStateManager.ClearAllSubscriptions(this);
            _browserFrame.Cleanup();
            // _enabled is false here, so this always hides the window; it matters when
            // deactivation comes from a connection drop rather than from disabling.
            this.gameObject.SetActive(_enabled);
        }

        protected virtual void OnDestroy()
        {
            // Listeners are removed only if the first activation has run its setup.
            if (!_initialized) return;
            _initialized = false;

            if (_closeBtn != null)
            {
                _closeBtn.onClick.RemoveListener(HideWindow);
            }

            if (_closeWindowBackgroundBtn != null)
            {
                _closeWindowBackgroundBtn.onClick.RemoveListener(HideWindow);
            }

            if (_searchField != null)
            {
                _searchField.onValueChanged.RemoveListener(OnSearchValueChanged);
                // onSubmit is emptied wholesale rather than by reference.
                _searchField.onSubmit.RemoveAllListeners();
            }

            if (_clearSearchButton != null)
            {
                _clearSearchButton.onClick.RemoveListener(OnSearchValueClear);
            }
        }

        /// <summary>
        /// Places the chosen space in front of the main camera. It passes the camera's forward
        /// direction, its position and a fixed 1.8 to the placer, spawns the space through the
        /// shared content board sync, then closes the browser.
        /// </summary>
        private void SpawnPortal(BelvoTo.InternalBackend.BackendFileInfo portalData)
        {
            //Placement of the portal
            Transform userTransform = Camera.main.transform;
            Vector3 position = BelvoTo.Synergy.Shared.UI.WorldspacePlacer.CalculateIdealPosition(userTransform.forward, userTransform.position, 1.8f);
            Quaternion rotation = BelvoTo.Synergy.Shared.UI.WorldspacePlacer.CalculateIdealRotation(userTransform.forward);

            BelvoTo.ContentSystem.ContentViewerSetup contentViewerData = BelvoTo.ContentSystem.ContentViewerSetup.WrapBackendFileInfo(portalData);

            Common.Setup.CommonSetupScript.StaticReference.ContentBoardSync.SpawnContent(contentViewerData, position, rotation, BelvoTo.Synergy.Shared.UI.WorldspacePlacer.HandlePlacementOnSpawnSuccess);
            HideWindow();
        }

        /// <summary>
        /// Swaps the thumbnail source for AR and scanned spaces through the ref parameters, so the
        /// caller receives a default sprite and a null file. AR is tested first, so a file tagged
        /// both AR and physical gets the AR thumbnail. A file with neither kind of tag keeps both
        /// values unchanged.
        /// </summary>
        private void SpaceThumbnailModifier(ref Sprite placeHolderthumbnail, ref BelvoTo.InternalBackend.BackendFileInfo thumbnailHoldingFile)
        {
            //If this is an asset containing an AR space, use a standard AR thumbnail
            if (thumbnailHoldingFile.tags.Intersect<string>(BelvoTo.ContentSystem.Tags.TagDefinitions.ContainsARTags).Any<string>())
            {
                placeHolderthumbnail = _quickArDefaultThumbnail;
                thumbnailHoldingFile = null;
            }
            //If this is a scanned space file, use the standard scanned space thumbnail
            else if (thumbnailHoldingFile.tags.Intersect(BelvoTo.ContentSystem.Tags.TagDefinitions.ContainsPhysicalTags).Any())
            {
                placeHolderthumbnail = _scannedSpaceDefaultThumbnail;
                thumbnailHoldingFile = null;
            }
        }

        /// <summary>
        /// Enabling runs OnEnable and therefore the activation check. The empty argument is
        /// ignored, because OnSearchValueChanged reads the field's own text, which Activate
        /// restores from the frame state when it succeeds.
        /// </summary>
        internal void LaunchBrowser()
        {
            //Activate the browser
            this.gameObject.SetActive(true);
            OnSearchValueChanged("");
        }

        /// <summary>
        /// Register from refresh view, can be used as general render triggering method.
        /// </summary>
        private void RefreshTriggered()
        {
            RefreshView();
        }

        /// <summary>
        /// Ignores its argument and pushes the field's current text into the frame state. When the
        /// callback handler is null, only the buttons update.
        /// </summary>
        private void OnSearchValueChanged(string arg0)
        {
            UpdateSearchButtons();

            if (_browserFrame != null)
            {
                _browserFrame.State.CallbackHandler?.SetSearchString(_searchField.text);
            }
        }

        private void ClickSearchButton()
        {
            _searchField.ActivateInputField();
        }

        /// <summary>
        /// Exactly one of the two buttons shows: the clear button while there is text, the search
        /// button while the field is empty.
        /// </summary>
        private void UpdateSearchButtons()
        {
            //Only show the clear button when something is typed in the input field        
            bool notEmpty = !(String.IsNullOrEmpty(_searchField.text));
            if (_clearSearchButton != null)
            {
                _clearSearchButton.gameObject.SetActive(notEmpty);
            }
            if (_searchButton != null)
            {
                _searchButton.gameObject.SetActive(!notEmpty);
            }
        }

        /// <summary>
        /// Does nothing before the first setup. Otherwise it rebuilds the frame between BeginLayout
        /// and EndLayout, adding the featured headline and provider before the saved headline and
        /// provider.
        /// </summary>
        private void RefreshView()
        {
            if (!_initialized)
            {
                return;
            }

            _browserFrame.BeginLayout();
            _browserFrame.AddProvider(_featuredSpacesPortalHeadline);
            _browserFrame.AddProvider(_featuredSpacesPortalProvider);
            _browserFrame.AddProvider(_portalHeadline);
            _browserFrame.AddProvider(_portalProvider);
            _browserFrame.EndLayout();
        }

        /// <summary>
        /// Disabling the GameObject fires OnDisable, which deactivates the browser and releases the
        /// providers.
        /// </summary>
        internal void HideWindow()
        {
            if (_searchField != null)
            {
                _searchField.DeactivateInputField(false);
            }

            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// Writes the submitted string back into the field; a changed value then flows through
        /// onValueChanged into the search state.
        /// </summary>
        private void OnKeyboardSubmit(string s)
        {
            OnInputUpdated(s);
        }

        private void OnInputUpdated(string s)
        {
            _searchField.text = s;
        }

        private void OnSearchValueClear()
        {
            if (_searchField != null)
            {
                // Setting text fires onValueChanged, so the cleared string reaches the frame state
                // and the buttons swap before keyboard focus is released.
                _searchField.text = string.Empty;
                Common.Setup.CommonSetupScript.StaticReference.KeyboardManager?.ReleaseFocus(_searchField, true);
            }
        }
    }
}
