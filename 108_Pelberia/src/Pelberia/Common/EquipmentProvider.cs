/*
 * Lists Equipment content from the ContentSpaceManager and prepares browser entries for it. Each
 * entry is marked selected when its id is in the browser state's selected ids.
 * MakeEntryReadyForDisplay and UpdateEntryDisplay override the base provider's display hooks,
 * giving each entry the fallback thumbnail and the spawn callback. Dispose clears this provider's
 * state-manager subscriptions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BelvoTo.ContentSystem;
using BelvoTo.ContentSystem.GenericBrowser;
using BelvoTo.InternalBackend;
using System.Linq;
using BelvoTo.Utilities;
using UnityEngine.Networking;
using Synergy.StateManager;
using Synergy.SynergyAppState;

namespace Pelberia.Common
{
    public class EquipmentProvider : GenericFileProvider<EquipmentDataEntry, EquipmentDataEntryUI>, IDisposable
    {
        private bool disposedValue;
        private ContentSpaceManager _contentSpaceManager;
        private Action<BackendFileInfo> _spawnCallback;
        private ContentProvider.ValidateContentDelegate _validateCallback;
        private Sprite _fallbackThumbnail;

        public EquipmentProvider(ContentSpaceManager contentSpaceManager, RectTransform thumbnailPrefab,
            Action<BackendFileInfo> spawnCallback, ContentProvider.ValidateContentDelegate validateCallback, List<string> requiredTags,
            List<string> excludedTags, Sprite fallbackThumbnail) : base(thumbnailPrefab, requiredTags, excludedTags)
        {
            _contentSpaceManager = contentSpaceManager;
            _spawnCallback = spawnCallback;
            _validateCallback = validateCallback;
            _fallbackThumbnail = fallbackThumbnail;
        }

        public void Refresh()
        {
            // Each call takes a new number and hands it to both result callbacks, tying an answer
            // to the request that produced it.
            _requestCounter++;
            int callCount = _requestCounter;

            ClearOnStartRequest();

            _contentSpaceManager.ListAllContentOfType(
                ContentType.Equipment, 
                (list) => OnFileListReady(list, callCount),
                _requiredTags, 
                (error) => HandleErrorResult(error.ErrorText, callCount)
            );
        }

        protected virtual void Dispose(bool disposing)
        {
            // The flag turns later calls into no-ops, whether they come from Dispose or the
            // finalizer.
            if (!disposedValue)
            {
                SynergyStateManager.ClearAllSubscriptions<EquipmentProvider>(this);
                disposedValue = true;
            }
        }

        ~EquipmentProvider()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: false);
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            // Subscriptions are already cleared, so the finalizer is skipped.
            GC.SuppressFinalize(this);
        }


        protected override void MakeEntryReadyForDisplay(EquipmentDataEntry entry, EquipmentDataEntryUI display, string[] searchWords, out Sprite placeholderThumbnail, 
            out BackendFileInfo thumbnailHoldingFile, BrowserFrameState state)
        {
            // Shows the fallback sprite as placeholder and names the entry's own file as the
            // source of its thumbnail.
            placeholderThumbnail = _fallbackThumbnail;
            thumbnailHoldingFile = entry.FileInfo;

            UpdateEntryDisplay(entry, display, searchWords, state);
        }

        protected override void UpdateEntryDisplay(EquipmentDataEntry entry, EquipmentDataEntryUI display, string[] searchWords, BrowserFrameState state)
        {
            // An entry counts as selected when its file id is in the state's SelectedIds.
            var selected = state.SelectedIds.Value.Contains(entry.FileInfo.id);
            display.AssignValues(entry, _spawnCallback, DummyValidate, state, selected);
            display.HighlightSearchTerms(searchWords);
        }

        /// <summary>
        /// Accepts every file and gives no message.
        /// </summary>
        private bool DummyValidate(BackendFileInfo file, out string errormsg)
        {
            errormsg = null;
            return true;
        }
    }
}
