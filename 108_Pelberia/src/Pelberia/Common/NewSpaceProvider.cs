/*
 * Supplies new-space templates to the generic file browser from the shared SpaceListState. The
 * constructor subscribes to RoomAvailable, and each change either loads RoomList, reports an
 * error, or clears the listing. For each entry the base class asks it to fill in a NewSpaceEntryUI
 * with the click callback and to use a fallback sprite as the placeholder thumbnail. Dispose
 * removes the state subscription.
 */
using System;
using System.Collections.Generic;
using Synergy.StateManager;
using Synergy.SynergyAppState;
using UnityEngine;
using BelvoTo.ContentSystem.GenericBrowser;
using BelvoTo.InternalBackend;

namespace Pelberia.Common
{

    public class NewSpaceProvider : GenericFileProvider<NewSpaceDataEntry, NewSpaceEntryUI>, IDisposable
    {
        private bool disposedValue;
        
        private SpaceListState _spaceListState;
        
        Action<NewSpaceDataEntry, Sprite> _onNewSpaceClicked;
        
        /// <summary>
        /// Handed to the base class as the placeholder thumbnail for every entry.
        /// </summary>
        Sprite _missingThumbnailFallback;

        public NewSpaceProvider(RectTransform thumbnailPrefab, SpaceListState spaceListState, 
            Action<NewSpaceDataEntry, Sprite> onNewSpaceClicked, Sprite missingThumbnailFallback, 
            List<string> requiredTags, List<string> excludedTags) : base(thumbnailPrefab, requiredTags, excludedTags)
        {
            _onNewSpaceClicked = onNewSpaceClicked;
            _spaceListState = spaceListState;
            _missingThumbnailFallback = missingThumbnailFallback;
            // Listens to RoomAvailable, not SpaceAvailable, so it reacts to the room list rather
            // than the existing-space list.
            SynergyStateManager.Subscribe<NewSpaceProvider>(this, OnListStateChanged, _spaceListState.RoomAvailable);
        }
        
        /// <summary>
        /// AVAILABLE clears the stored error and loads RoomList; UNAVAILABLE reports an error; any
        /// other value clears the current request.
        /// </summary>
        private void OnListStateChanged()
        {
            if (_spaceListState.RoomAvailable.Value == Availability.AVAILABLE)
            {
                _latestError = null;
                OnFileListReady(_spaceListState.RoomList, _requestCounter, true);
            }
            else if (_spaceListState.RoomAvailable.Value == Availability.UNAVAILABLE)
                HandleErrorResult("Failed to get room List", _requestCounter);
            else
                ClearOnStartRequest();
        }

        /// <summary>
        /// Clears subscriptions on either path; disposedValue makes repeated calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                SynergyStateManager.ClearAllSubscriptions(this);

                disposedValue = true;
            }
        }

        ~NewSpaceProvider()
        {
            Dispose(disposing: false);
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            // Subscriptions are already removed, so finalization is skipped.
            GC.SuppressFinalize(this);
        }
        
        protected override void MakeEntryReadyForDisplay(NewSpaceDataEntry entry, NewSpaceEntryUI display, string[] searchWords, out Sprite placeholderThumbnail, out BackendFileInfo thumbnailHoldingFile, BrowserFrameState state)
        {
            // Every entry starts with the fallback sprite, and its own file is the source for the
            // real thumbnail.
            placeholderThumbnail = _missingThumbnailFallback;
            thumbnailHoldingFile = entry.FileInfo;

            display.AssignValues(entry, _onNewSpaceClicked);

            display.HighlightSearchTerms(searchWords);
        }
        
        protected override void UpdateEntryDisplay(NewSpaceDataEntry entry, NewSpaceEntryUI display, string[] searchWords, BrowserFrameState state)
        {
            display.AssignValues(entry, _onNewSpaceClicked, false);
            display.HighlightSearchTerms(searchWords);
        }
    }
}
