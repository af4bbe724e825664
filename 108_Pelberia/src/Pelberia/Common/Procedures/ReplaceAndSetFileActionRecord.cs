/*
 * Undoable replacement of a media file that also sets a field through the base record. A staged
 * file and its .metadata and .thumbnail companions are exchanged with the files at the
 * destination. Since exchanging twice returns to the start, Do and Undo run the same three swaps
 * after the base set or undo. Each swap returns updated paths that replace the stored ones, and
 * the bundle entry is then updated for the destination path. When the object passed to a post-set
 * hook is a ContentConfiguration, reloading its content is queued as an async task on the undo
 * stack.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Pelberia.Common.JsonEditor;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    public class ReplaceAndSetFileActionRecord : SetActionRecord
    {
        private string _tempDeletedPath;
        private string _tempDeletedPathMetadata;
        private string _tempDeletedPathThumbnail;
        private string _replacePath;
        private string _replacePathMetadata;
        private string _replacePathThumbnail;
        private string _bundleName;
        private ProcedurePlayer _player;

        public ReplaceAndSetFileActionRecord(TypeInstanceTracker replacedTracker, Type childType, object childObject, string tempDeletedPath, string destinationPath, ProcedurePlayer player, string bundleName) : base(replacedTracker, childObject)
        {
            // _valid stays false if deriving the paths throws; the error is logged and
            // construction ends early.
            _valid = false;
            Debug.Log("Replace and set File called Destination " + destinationPath + " from temp " + tempDeletedPath);

            try
            {
                _replacePath = destinationPath;
                // Companion paths change only the extension, e.g. "a/b.mp4" gives "a/b.metadata"
                // and "a/b.thumbnail"; the staged path is treated the same way.
                _replacePathMetadata = Path.ChangeExtension(destinationPath, ".metadata");
                _replacePathThumbnail = Path.ChangeExtension(destinationPath, ".thumbnail");
                _player = player;
                _bundleName = bundleName;
                _tempDeletedPath = tempDeletedPath;
                _tempDeletedPathMetadata = Path.ChangeExtension(tempDeletedPath, ".metadata");
                _tempDeletedPathThumbnail = Path.ChangeExtension(tempDeletedPath, ".thumbnail");
            }
            catch (Exception e)
            {
                Debug.LogError("Failed to set up action for replacing a file " + e);
                return;
            }


            _valid = true;
        }
        
        protected override void ReleaseUnmanagedResources()
        {
            base.ReleaseUnmanagedResources();
            ProcedureContentUtility.CleanupTempFileUse(_tempDeletedPath);
            ProcedureContentUtility.CleanupTempFileUse(_tempDeletedPathMetadata);
            ProcedureContentUtility.CleanupTempFileUse(_tempDeletedPathThumbnail);
        }

        protected override void OnPostDoSet(List<string> parentAdress, string localId, object replaced)
        {
            base.OnPostDoSet(parentAdress, localId, replaced);
            if (replaced is ContentConfiguration config)
            {
                // The reload runs later through the undo stack's async post tasks; the validation
                // errors cache is cleared after it finishes, and the load result is returned to
                // the stack.
                _undoStack.AddAsyncPostTask(async () =>
                {
                    var result = await _player.LoadChangedContent(config);
                    ClearValidationErrorsCache();
                    return result;
                });
            }
        }
        
        public override void Do()
        {
            base.Do();
            // The returned pair replaces both stored paths, so the next swap, in either direction,
            // starts from the paths this one reports.
            var filesToSwap = ProcedureContentUtility.SwapFileUpdateExtension(_tempDeletedPath, _replacePath);
            _tempDeletedPath = filesToSwap.Item1;
            _replacePath = filesToSwap.Item2;
            filesToSwap = ProcedureContentUtility.SwapFileUpdateExtension(_tempDeletedPathMetadata, _replacePathMetadata, true);
            _tempDeletedPathMetadata = filesToSwap.Item1;
            _replacePathMetadata = filesToSwap.Item2;
            filesToSwap = ProcedureContentUtility.SwapFileUpdateExtension(_tempDeletedPathThumbnail, _replacePathThumbnail, true);
            _tempDeletedPathThumbnail = filesToSwap.Item1;
            _replacePathThumbnail = filesToSwap.Item2;
            // Runs after all swaps so the bundle is updated with the final destination path.
            RefreshObject();
        }
        
        protected override void OnPostUndoSet(List<string> parentAddress, string localId, object restored)
        {
            base.OnPostUndoSet(parentAddress, localId, restored);
            if (restored is ContentConfiguration config)
            {
                _undoStack.AddAsyncPostTask(async () =>
                {
                    var result = await _player.LoadChangedContent(config);
                    ClearValidationErrorsCache();
                    return result;
                });
            }
        }

        public override void Undo()
        {
            base.Undo();
            // Same swap sequence as Do; swapping again exchanges the files back.
            var filesToSwap = ProcedureContentUtility.SwapFileUpdateExtension(_tempDeletedPath, _replacePath);
            _tempDeletedPath = filesToSwap.Item1;
            _replacePath = filesToSwap.Item2;
            filesToSwap = ProcedureContentUtility.SwapFileUpdateExtension(_tempDeletedPathMetadata, _replacePathMetadata, true);
            _tempDeletedPathMetadata = filesToSwap.Item1;
            _replacePathMetadata = filesToSwap.Item2;
            filesToSwap = ProcedureContentUtility.SwapFileUpdateExtension(_tempDeletedPathThumbnail, _replacePathThumbnail, true);
            _tempDeletedPathThumbnail = filesToSwap.Item1;
            _replacePathThumbnail = filesToSwap.Item2;
            RefreshObject();
        }

        private void RefreshObject()
        {
            // Updates the bundle entry for the stored destination path, which the swaps may have
            // reassigned.
            _player.LocalizedLoader.ChangeFileExtensionInBundle(_bundleName, _replacePath);
        }
    }
}
