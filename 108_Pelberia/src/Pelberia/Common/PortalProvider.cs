/*
 * Feeds the list of existing spaces from a SpaceListState into the generic file browser and sets
 * up a PortalEntryUI for each space. The constructor subscribes OnSpaceListChanged to the state's
 * availability, so every change pushes the list, an error or an empty list to the base class. Each
 * entry receives the travel and portal-spawn callbacks given to the constructor. An optional
 * modifier can redirect thumbnails. Dispose, or the finalizer, removes the subscription once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BelvoTo.ContentSystem.GenericBrowser;
using BelvoTo.InternalBackend;
using Common.CVI;
using Synergy.Modules.PopupSystem;
using Synergy.StateManager;
using Synergy.SynergyAppState;

namespace Pelberia.Common
{
    public class PortalProvider : GenericFileProvider<ExistingSpaceDataEntry, PortalEntryUI>, IDisposable
    {
        /// <summary>
        /// Guards Dispose(bool) so the subscription is cleared only once, whether disposal comes
        /// from Dispose or from the finalizer.
        /// </summary>
        private bool disposedValue;

        private System.Action _onPortalTravel;

        private System.Action<BelvoTo.InternalBackend.BackendFileInfo> _onSpawnPortal;

        private SpaceListState _spaceListState;

        private Sprite _fallbackThumbnail;

        private ExistingSpaceProvider.ThumbnailModifier _thumbnailModifier;

        public PortalProvider(RectTransform thumbnailPrefab, SpaceListState spaceListState, System.Action onPortalTravel, System.Action<BelvoTo.InternalBackend.BackendFileInfo> onSpawnPortal, List<string> requiredTags, List<string> excludedTags, Sprite fallbackThumbnail, ExistingSpaceProvider.ThumbnailModifier thumbnailModifier = null) : base(thumbnailPrefab, requiredTags, excludedTags)
        {
            _onPortalTravel = onPortalTravel;
            _onSpawnPortal = onSpawnPortal;
            _spaceListState = spaceListState;
            _fallbackThumbnail = fallbackThumbnail;
            _thumbnailModifier = thumbnailModifier;
            // From construction on, every change to SpaceAvailable runs OnSpaceListChanged until
            // the provider is disposed.
            SynergyStateManager.Subscribe<PortalProvider>(this, OnSpaceListChanged, _spaceListState.SpaceAvailable);
        }

        private void OnSpaceListChanged()
        {
            if (_spaceListState.SpaceAvailable.Value == Availability.Done)
            {
                // A successful list clears any earlier error before the spaces go to the base
                // class together with the current request counter.
                _latestError = null;
                OnFileListReady(_spaceListState.SpaceList, _requestCounter);
            }
            else if (_spaceListState.SpaceAvailable.Value == Availability.Error)
            {
                // The error result is tagged with the same request counter as a successful result
                // would be.
                HandleErrorResult("Failed to get list of spaces", _requestCounter);
            }
            else
            {
                // While the list is neither done nor failed, the browser gets an empty list and is
                // then marked as not ready.
                OnFileListReady(new List<BackendFileInfo>(), _requestCounter);
                _contentReady = false;
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                SynergyStateManager.ClearAllSubscriptions<PortalProvider>(this);
                disposedValue = true;
            }
        }

        // Zusammenfassung:
        //     Umleitung zu Dispose(false).
        ~PortalProvider()
        {
            Dispose(disposing: false);
        }

        public void Dispose()
        {
            // Ändere diesen Code nicht. Füge Bereinigungscode oben in der „Dispose(bool disposing)“-Methode ein.
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        protected override void MakeEntryReadyForDisplay(ExistingSpaceDataEntry entry, PortalEntryUI display, string[] searchWords, out Sprite placeholderThumbnail, out BelvoTo.InternalBackend.BackendFileInfo thumbnailHoldingFile, BrowserFrameState state)
        {
            placeholderThumbnail = _fallbackThumbnail;
            thumbnailHoldingFile = entry.FileInfo;
            // Through ref, the modifier may replace the fallback sprite or the file whose
            // thumbnail is loaded; without one, the entry's own file and the fallback are used.
            _thumbnailModifier?.Invoke(ref placeholderThumbnail, ref thumbnailHoldingFile);
            display.AssignValues(entry, _onPortalTravel, _onSpawnPortal);
            display.HighlightSearchTerms(searchWords);
        }

        protected override void UpdateEntryDisplay(ExistingSpaceDataEntry entry, PortalEntryUI display, string[] searchWords, BrowserFrameState state)
        {
            // Refreshes text and callbacks on an already prepared display without repeating the
            // thumbnail choice.
            display.AssignValues(entry, _onPortalTravel, _onSpawnPortal, first: false);
            display.HighlightSearchTerms(searchWords);
        }
    }
}
