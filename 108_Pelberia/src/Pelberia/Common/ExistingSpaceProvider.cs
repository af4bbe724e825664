/*
 * Supplies existing spaces to the generic file browser and keeps that list in sync with the shared
 * SpaceListState. The constructor subscribes to SpaceAvailable. Each change either loads SpaceList
 * into the browser, reports an error, or clears the listing. The base class asks it to prepare or
 * refresh each ExistingSpaceEntryUI, and each time it passes the click callback and its own
 * feature and unfeature handlers. Those handlers call SetFeaturedSpaceEntry on the state's
 * CallbackHandler. On success they show a short fade popup, closing any earlier one, and the
 * unfeature popup offers an Undo. Dispose removes the state subscription.
 */
using System;
using System.Collections.Generic;
using Common.CVI;
using Synergy.Modules.PopupSystem;
using Synergy.StateManager;
using Synergy.SynergyAppState;
using UnityEngine;
using BelvoTo.ContentSystem.GenericBrowser;
using BelvoTo.InternalBackend;
using BelvoTo.Utilities;

namespace Pelberia.Common
{
    public class ExistingSpaceProvider : GenericFileProvider<ExistingSpaceDataEntry, ExistingSpaceEntryUI>, IDisposable
    {
        private bool disposedValue;
        
        private SpaceListState _spaceListState;

        private SessionBrowser _browser;

        /// <summary>
        /// Called per entry with both values by reference, so a caller can swap in a placeholder
        /// sprite or point the thumbnail lookup at a different file.
        /// </summary>
        public delegate void ThumbnailModifier(ref Sprite thumbnail, ref BackendFileInfo thumbnailHoldingFile);
        
        private Action<ExistingSpaceDataEntry, Sprite> _onExistingSpaceClicked;
        private ThumbnailModifier _thumbnailModifier;
        /// <summary>
        /// Forwarded to every entry as showFeatured; false hides all feature buttons and the
        /// featured marker button regardless of tags.
        /// </summary>
        private bool _providerShowsFeatured;
        
        /// <summary>
        /// The latest fade popups are kept so a new feature result can close the previous one
        /// before showing its own.
        /// </summary>
        private SynergyPopup _featurePopup;
        private SynergyPopup _unFeaturePopup;

        public ExistingSpaceProvider(
            SessionBrowser browser,
            RectTransform thumbnailPrefab, 
            SpaceListState spaceListState,
            Action<ExistingSpaceDataEntry, Sprite> onExistingSpaceClicked, 
            List<string> requiredTags,
            List<string> excludedTags,
            ThumbnailModifier thumbnailModifier = null, 
            bool providerShowsFeatured = true,
            // The content restrictions module the browser passes this for is not in the tree; the flag is kept for it.
            bool useRestrictions = false) : base(thumbnailPrefab, requiredTags, excludedTags)
        {
            _browser = browser;
            _onExistingSpaceClicked = onExistingSpaceClicked;
            _spaceListState = spaceListState;
            _thumbnailModifier = thumbnailModifier;
            _providerShowsFeatured = providerShowsFeatured;
            
            // Subscription is tied to this instance and removed only by Dispose or the finalizer.
            SynergyStateManager.Subscribe<ExistingSpaceProvider>(this, OnSpaceListChanged, _spaceListState.SpaceAvailable);
        }

        /// <summary>
        /// Re-runs the list through the base filtering with the current SpaceList, only when the
        /// list is available; it passes false as the last argument, while the subscription path
        /// passes true.
        /// </summary>
        public void RefreshFiltering()
        {
            Debug.Log("RefreshFiltering called " + _spaceListState.SpaceAvailable);
            if (_spaceListState.SpaceAvailable.Value == Availability.AVAILABLE)
                OnFileListReady(_spaceListState.SpaceList, _requestCounter, false);
        }
        
        /// <summary>
        /// Maps the three availability cases: AVAILABLE clears the stored error and loads
        /// SpaceList, UNAVAILABLE reports an error, and anything else, such as OUTDATED, clears the
        /// current request.
        /// </summary>
        private void OnSpaceListChanged()
        {
            if (_spaceListState.SpaceAvailable.Value == Availability.AVAILABLE)
            {
                _latestError = null;
                OnFileListReady(_spaceListState.SpaceList, _requestCounter, true);
            }
            else if (_spaceListState.SpaceAvailable.Value == Availability.UNAVAILABLE)
                HandleErrorResult("Failed to get list of spaces", _requestCounter);
            else
                ClearOnStartRequest();
        }

        /// <summary>
        /// Subscriptions are cleared whether called from Dispose or the finalizer; disposedValue
        /// makes any second call a no-op.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                SynergyStateManager.ClearAllSubscriptions(this);

                disposedValue = true;
            }
        }

        ~ExistingSpaceProvider()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: false);
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            // Dispose has already cleared the subscriptions, so the finalizer is no longer needed.
            GC.SuppressFinalize(this);
        }

        protected override void MakeEntryReadyForDisplay(
            ExistingSpaceDataEntry entry, 
            ExistingSpaceEntryUI display,
            string[] searchWords,
            out Sprite placeholderThumbnail,
            out BackendFileInfo thumbnailHoldingFile,
            BrowserFrameState state)
        {
            // Starts with no placeholder and the entry's own file as the thumbnail source; the
            // optional modifier may replace either.
            placeholderThumbnail = null;
            thumbnailHoldingFile = entry.FileInfo;

            _thumbnailModifier?.Invoke(ref placeholderThumbnail, ref thumbnailHoldingFile);
        
            // Passes this provider's methods as the feature callbacks, so entry clicks end up in
            // SetSpaceAsFavorite and SetSpaceAsNotFavorite.
            display.AssignValues(entry, _onExistingSpaceClicked, SetSpaceAsFavorite, SetSpaceAsNotFavorite, _providerShowsFeatured);
            display.HighlightSearchTerms(searchWords);
        }

        /// <summary>
        /// Same assignment as MakeEntryReadyForDisplay, without the thumbnail setup.
        /// </summary>
        protected override void UpdateEntryDisplay(
            ExistingSpaceDataEntry entry, 
            ExistingSpaceEntryUI display, 
            string[] searchWords,
            BrowserFrameState state)
        {
            display.AssignValues(entry, _onExistingSpaceClicked, SetSpaceAsFavorite, SetSpaceAsNotFavorite, _providerShowsFeatured);
            display.HighlightSearchTerms(searchWords);
        }
        
        private void SetSpaceAsFavorite(BackendFileInfo fileInfo)
        {
            _spaceListState.CallbackHandler.SetFeaturedSpaceEntry(fileInfo, true, OnMoveIntoFeatured);
        }
        
        private void SetSpaceAsNotFavorite(BackendFileInfo fileInfo)
        {
            // Captures fileInfo so the result handler can offer an Undo that re-features this same
            // file.
            _spaceListState.CallbackHandler.SetFeaturedSpaceEntry(fileInfo, false, success => OnMoveOutOfFeatured(success, fileInfo));
        }
        
        private void OnMoveIntoFeatured(bool success)
        {
            Transform parent = _browser._browserFrame.transform;
            // On failure no popup is shown and any existing popups stay open.
            if (!success)
                return;
                
            // Closes both previous popups so only one result popup is shown at a time.
            CloseAllPopups();
                
            // Fades after 5 seconds, anchored at the bottom center of the browser frame and raised
            // 150 units, with a small negative Z offset.
            PopupSettings settings = new PopupSettings
            {
                Message = "Space featured",
                MessageType = PopupManager.MessageType.SPACE_FEATURED,
                ActiveTime = 5f,
                ParentTransform = parent,
                OffsetZ = -1f,
                OffsetY = 150f,
                AnchorMin = new Vector2(0.5f, 0f),
                AnchorMax = new Vector2(0.5f, 0f)
            };
            _featurePopup = PopupManager.Instance.CallFadePopup(settings);
        }
        
        private void OnMoveOutOfFeatured(bool success, BackendFileInfo fileInfo)
        {
            Transform parent = _browser._browserFrame.transform;
            // The Undo button calls SetSpaceAsFavorite with the same file; on success that shows
            // the "Space featured" popup and closes this one.
            List<PopupButton> popupButton = new List<PopupButton>
            {
                new PopupButton("Undo", () => SetSpaceAsFavorite(fileInfo)),
            };
            
            if (!success)
                return;
            
            CloseAllPopups();
            
            PopupSettings settings = new PopupSettings
            {
                Message = "Un-featured space",
                MessageType = PopupManager.MessageType.SPACE_UNFEATURED,
                ParentTransform = parent,
                Buttons = popupButton,
                ActiveTime = 5f,
                OffsetZ = -1f,
                OffsetY = 150f,
                AnchorMin = new Vector2(0.5f, 0f),
                AnchorMax = new Vector2(0.5f, 0f)
            };
            _unFeaturePopup = PopupManager.Instance.CallFadePopup(settings);
        }
        
        /// <summary>
        /// Each popup is closed only if the reference passes Unity's null check.
        /// </summary>
        private void CloseAllPopups()
        {
            if (_featurePopup != null)
                _featurePopup.ClosePopup();
            if (_unFeaturePopup != null)
                _unFeaturePopup.ClosePopup();
        }
    }
}
