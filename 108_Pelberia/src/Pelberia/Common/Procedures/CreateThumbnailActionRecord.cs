/*
 * Undoable thumbnail write. Do copies a prepared temp image onto the destination path, first
 * saving any existing file to a second temp path. Undo puts that saved file back, or deletes the
 * destination if nothing was saved. Both directions report the destination path through the
 * optional callback so the caller can react to the new image. Both temp paths are released with
 * the record's unmanaged resources.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Pelberia.Common.JsonEditor;
using Pelberia.Common.Undo;

namespace Pelberia.Common.Procedures
{
    public class CreateThumbnailActionRecord : ActionRecord
    {
        private readonly string _destinationPath;
        private readonly string _currentThumbnailTempPath;
        private readonly string _previousThumbnailTempPath;
        private readonly List<string> _parentAddress;
        private readonly string _localId;
        private readonly JsonWindow _window;
        private readonly Action<string> _onThumbnailChangedCallback;
        
        public CreateThumbnailActionRecord(TypeInstanceTracker tracker, string destinationPath, string thumbnailTempPath, Action<string> onThumbnailChangedCallback)
        {
            _window = tracker.Window;
            _destinationPath = destinationPath;
            _currentThumbnailTempPath = thumbnailTempPath;
            _previousThumbnailTempPath = ProcedureContentUtility.GetEmptyTempPath();
            _onThumbnailChangedCallback = onThumbnailChangedCallback;
            // A tracker without a parent gives an empty chain, so the element address is just the
            // local id.
            _parentAddress = tracker.Parent?.GetUndoIdChain() ?? new List<string>();
            _localId = tracker.LocalId;
            _valid = true;
        }

        protected override void ReleaseUnmanagedResources()
        {
            base.ReleaseUnmanagedResources();
            
            ProcedureContentUtility.CleanupTempFileUse(_currentThumbnailTempPath);
            ProcedureContentUtility.CleanupTempFileUse(_previousThumbnailTempPath);
        }

        public override void Do()
        {
            // The previous file is saved only if one exists; for a first thumbnail no file is
            // written to the previous temp path, and Undo relies on that to choose delete over
            // restore.
            if (File.Exists(_destinationPath))
            {
                ProcedureContentUtility.CopyFileToTempDeleted(_destinationPath, _previousThumbnailTempPath, true);
            }
            ProcedureContentUtility.CopyFileFromTempDeleted(_currentThumbnailTempPath, _destinationPath, true);
            _onThumbnailChangedCallback?.Invoke(_destinationPath);
        }

        public override void Undo()
        {
            if (File.Exists(_previousThumbnailTempPath))
            {
                ProcedureContentUtility.CopyFileFromTempDeleted(_previousThumbnailTempPath, _destinationPath, true);
            }
            else
            {
                // No saved previous file means the destination did not exist before Do, so
                // removing it returns to that state.
                File.Delete(_destinationPath);
            }
            
            _onThumbnailChangedCallback?.Invoke(_destinationPath);
        }
        
        protected override JsonWindow GetElementWindow()
        {
            return _window;
        }

        protected override List<string> GetElementAddress()
        {
            return new List<string>(_parentAddress).Append(_localId).ToList();
        }
    }
}
