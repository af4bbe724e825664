/*
 * Undoable in-place file replacement that is not tied to a field change. It stores the affected
 * element's address and window. Do and Undo both exchange the staged file and its .metadata and
 * .thumbnail companions with the destination, and keep the paths each swap returns. RefreshObject
 * then redraws the element and updates the file's entry in the named bundle of the current
 * player's loader. If a post task delegate was supplied, RefreshObject also queues it on the undo
 * stack with the affected object.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Pelberia.Common.JsonEditor;
using Pelberia.Common.Undo;
using Synergy.StateManager;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    public class ReplaceFileActionRecord : ActionRecord
    {
        /// <summary>
        /// Given the object at the stored address, returns a task whose string result becomes the
        /// result of the queued post task.
        /// </summary>
        public delegate Task<string> PostTaskDelegate(object affectedObject);
        
        private List<string> _trackerAddress;
        private JsonWindow _window;
        private string _tempDeletedPath;
        private string _tempDeletedPathMetadata;
        private string _tempDeletedPathThumbnail;
        private string _replacePath;
        private string _replacePathMetadata;
        private string _replacePathThumbnail;
        private string _bundleName;
        private PostTaskDelegate _asyncPostTask;

        public ReplaceFileActionRecord(TypeInstanceTracker tracker, string tempDeletedPath, string destinationPath, string bundleName, PostTaskDelegate asyncPostTask = null)
        {
            _valid = false;
            Debug.Log("Replace File called " + tempDeletedPath + " to " + destinationPath);

            try
            {
                // The address is read once here; later steps find the object through it rather
                // than keeping the tracker.
                _trackerAddress = tracker.GetUndoIdChain();
                _replacePath = destinationPath;
                // Companion paths differ only in extension, e.g. "a/b.png" gives "a/b.metadata"
                // and "a/b.thumbnail"; the staged path is treated the same way.
                _replacePathMetadata = Path.ChangeExtension(destinationPath, ".metadata");
                _replacePathThumbnail = Path.ChangeExtension(destinationPath, ".thumbnail");
                _asyncPostTask = asyncPostTask;
                _window = tracker.Window;
                _tempDeletedPath = tempDeletedPath;
                _tempDeletedPathMetadata = Path.ChangeExtension(tempDeletedPath, ".metadata");
                _tempDeletedPathThumbnail = Path.ChangeExtension(tempDeletedPath, ".thumbnail");
                _bundleName = bundleName;
                Debug.Log("Replace File called " + tempDeletedPath + " to " + destinationPath + " tracker " + _trackerAddress.ToStringList());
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

        public override void Do()
        {
            // Each swap returns the new pair of paths, which are stored so that the next swap
            // starts from where the files now are.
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

        public override void Undo()
        {
            // Swapping again exchanges the files back, so Undo repeats Do's steps.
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
            // we just replaced the file, so update our content
            var affectedObject = _undoStack.GetObjectFromAddress(_trackerAddress);
            // The player is looked up from the state manager singleton on every refresh; the
            // object fetched just above, before the display refresh, is what the post task later
            // receives.
            var player = SynergyStateManager.GetSingleton<ProcedureManagerState>().CurrentProcedureViewer.GetProcedurePlayer();
            _undoStack.RefreshDisplay(_trackerAddress);
            player.LocalizedLoader.ChangeFileExtensionInBundle(_bundleName, _replacePath);

            // we may want to do an extra step to update stuff too
            if (_asyncPostTask != null)
            {
                // The task runs later through the undo stack; the validation errors cache is
                // cleared after it completes, and the delegate's string is returned as the task
                // result.
                _undoStack.AddAsyncPostTask(async () =>
                {
                    var result = await _asyncPostTask(affectedObject);
                    ClearValidationErrorsCache();
                    return result;
                });
            }
        }
        
        protected override JsonWindow GetElementWindow()
        {
            return _window;
        }

        protected override List<string> GetElementAddress()
        {
            // Returns the stored list itself, not a copy.
            return _trackerAddress;
        }
    }
}
