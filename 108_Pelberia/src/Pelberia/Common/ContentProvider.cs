/*
 * Supplies a generic browser frame with backend files of one content type at a time. SetMode asks
 * ContentSpaceManager for the file list whenever the type or the shared-workspace flag changes.
 * The answer goes to the base class's OnFileListReady or HandleErrorResult. Each entry is drawn
 * through ContentDataEntryUI with the spawn and validate callbacks given at construction, and
 * Dispose drops the state-manager subscriptions held for this object.
 */
using Synergy.StateManager;
using Synergy.SynergyAppState;
using System;
using System.Collections.Generic;
using UnityEngine;
using BelvoTo.ContentSystem;
using BelvoTo.ContentSystem.DataManagement;
using BelvoTo.ContentSystem.GenericBrowser;
using BelvoTo.InternalBackend;
using BelvoTo.UnityUtil;


namespace Pelberia.Common
{
    public class ContentProvider : GenericFileProvider<ContentDataEntry, ContentDataEntryUI>, IDisposable
    {

        private bool disposedValue;
        private ContentSpaceManager _contentSpaceManager;
        private bool _includeSharedWorkSpace = false;
        private System.Action<BackendFileInfo> _spawnCallback;
        private ValidateContentDelegate _validateCallback;
        private Sprite _fallbackThumbnail;
        private Sprite _procedureFallbackThumbnail;
        public delegate bool ValidateContentDelegate(BackendFileInfo file, out string errorMsg);
        /// <summary>
        /// Starts at None, so a fresh provider reports itself as not real until SetMode picks a
        /// type.
        /// </summary>
        private ContentType _mode = ContentType.None;

        public ContentProvider(ContentSpaceManager contentSpaceManager, RectTransform thumbnailPrefab, Action<BackendFileInfo> spawnCallback, ValidateContentDelegate validateCallback, List<string> requiredTags, List<string> excludedTags, Sprite fallbackThumbnail, Sprite procedureFallbackThumbnail) 
        : base(thumbnailPrefab, requiredTags, excludedTags)
        {
            _contentSpaceManager = contentSpaceManager;
            _spawnCallback = spawnCallback;
            _validateCallback = validateCallback;
            _fallbackThumbnail = fallbackThumbnail;
            _procedureFallbackThumbnail = procedureFallbackThumbnail;
        }

        public void SetMode(ContentType mode, bool includeSharedWorkSpace=true)
        {
            // Repeat calls with the same mode and flag issue no request. Because
            // _includeSharedWorkSpace starts false and the parameter defaults to true, a fresh
            // provider given SetMode(None) still fetches once.
            if (_mode != mode || includeSharedWorkSpace != _includeSharedWorkSpace)
            {
                // The counter is bumped and copied into callCount before the request. Each result
                // then reaches OnFileListReady or HandleErrorResult with the number of the request
                // that produced it, even if a later SetMode has already started another.
                _requestCounter += 1;

                int callCount= _requestCounter;
                _mode = mode;

                _includeSharedWorkSpace = includeSharedWorkSpace;

                // Runs the base class's start-of-request clearing before the new list is
                // requested.
                ClearOnStartRequest();

                _contentSpaceManager.ListAllContentOfType(_mode, list => OnFileListReady(list, callCount), 
                    _requiredTags, 
                    errMsg => HandleErrorResult(errMsg.ErrorText, callCount),
                    null, _includeSharedWorkSpace, false);


            }
        }

        protected virtual void Dispose(bool disposing)
        {
            // The flag stops a second call from doing anything, so subscriptions are cleared at
            // most once.
            if (!disposedValue)
            {
                SynergyStateManager.ClearAllSubscriptions(this);
                disposedValue = true;
            }
        }

        ~ContentProvider()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: false);
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }



        protected override void MakeEntryReadyForDisplay(ContentDataEntry entry, ContentDataEntryUI display, string[] searchWords, out Sprite placeholderThumbnail, out BackendFileInfo thumbnailHoldingFile, BrowserFrameState state)
        {
            thumbnailHoldingFile = entry.FileInfo;
            // The placeholder follows the file's own extension, not the provider's mode: a
            // procedure file gets _procedureFallbackThumbnail and every other type gets
            // _fallbackThumbnail.
            var ct = FileUtilities.GetContentTypeFromFileExtension(thumbnailHoldingFile.fileExtension);
            placeholderThumbnail = ct == ContentType.Procedure? _procedureFallbackThumbnail: _fallbackThumbnail;
            UpdateEntryDisplay(entry, display, searchWords, state);
        }

        protected override void UpdateEntryDisplay(ContentDataEntry entry, ContentDataEntryUI display, string[] searchWords, BrowserFrameState state)
        {
            display.AssignValues(entry, _spawnCallback, _validateCallback, state);
            display.HighlightSearchTerms(searchWords);
        }

        public override bool IsRealContentProvider()
        {
            // Both None and Null count as no real content, the same two cases for which the
            // browser window blanks its title.
            return _mode != ContentType.None && _mode != ContentType.Null;
        }
    }
}
