/*
 * Records the deletion of a content file as an undoable action. Beyond the base record, Do moves
 * the file and its .metadata and .thumbnail siblings into temporary slots reserved at construction
 * and removes the file from the player's named bundle; Undo restores them from the same slots and
 * re-adds the file. When a ContentConfiguration is deleted from the edited data, its loaded
 * content is dropped from the player, and when one is inserted it is reloaded through an async
 * task on the undo stack.
 */
using Pelberia.Common.Undo;
using System;
using System.Collections.Generic;
using Pelberia.Common.JsonEditor;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    public class DeleteFileActionRecord : DeleteActionRecord
    {

        private string _tempDeletedPath, _tempDeletedPathMetadata, _tempDeletedPathThumbnail;
        private string _pathToDelete, _pathToDeleteMetadata, _pathToDeleteThumbnail;
        private ProcedurePlayer _player;
        private string _bundleName;

        public DeleteFileActionRecord(TypeInstanceTracker trackerToDelete, string pathToDelete, ProcedurePlayer player, string bundleName) : base(trackerToDelete)
        {
            _valid = false;
            _valid = false; Debug.Log("DeleteFileActionRecord constructor called");
            // If any path setup throws, the error is logged and the constructor returns early,
            // leaving _valid false; only a fully built record reaches _valid = true.
            try
            {
                _pathToDelete = pathToDelete;
                // Sibling paths swap only the extension, so "a/scan.png" gives "a/scan.metadata"
                // and "a/scan.thumbnail"; the temp slots below are derived the same way.
                _pathToDeleteMetadata = System.IO.Path.ChangeExtension(_pathToDelete, ".metadata");
                _pathToDeleteThumbnail = System.IO.Path.ChangeExtension(_pathToDelete, ".thumbnail");
                _player = player;
                _bundleName = bundleName;
                _tempDeletedPath = ProcedureContentUtility.GetEmptyTempPath();
                _tempDeletedPathMetadata = System.IO.Path.ChangeExtension(_tempDeletedPath, ".metadata");
                _tempDeletedPathThumbnail = System.IO.Path.ChangeExtension(_tempDeletedPath, ".thumbnail");
            }
            catch (Exception e) { Debug.LogError("Failed to set up action for inserting a new file " + e); return; }
            _valid = true;
        }

        public override void Do()
        {
            base.Do();
            // A null path skips all file and bundle work, leaving only the base deletion.
            if (_pathToDelete != null)
            {
                ProcedureContentUtility.MoveFileToTempDeleted(_pathToDelete, _tempDeletedPath, false);
                ProcedureContentUtility.MoveFileToTempDeleted(_pathToDeleteMetadata, _tempDeletedPathMetadata, true);
                ProcedureContentUtility.MoveFileToTempDeleted(_pathToDeleteThumbnail, _tempDeletedPathThumbnail, true);
                _player.LocalizedLoader.DeleteFileFromBundle(_bundleName, _pathToDelete);
            }
        }

        protected override void OnPostDeleted(List<string> listAddress, int index, System.Object deleted)
        {
            base.OnPostDeleted(listAddress, index, deleted);
            
            var deletedConfig = deleted as ContentConfiguration;
            if (deletedConfig != null)
            {
                _player.DeleteSingleContent(deletedConfig);
            }
        }

        public override void Undo()
        {
            base.Undo();
            // return previous file
            if (_pathToDelete != null)
            {
                // Restores in the same order that Do moved the files, reusing the temp paths fixed
                // in the constructor, so Do and Undo work against the same slots.
                ProcedureContentUtility.RestoreFileFromTempDeleted(_tempDeletedPath, _pathToDelete, false);
                ProcedureContentUtility.RestoreFileFromTempDeleted(_tempDeletedPathMetadata, _pathToDeleteMetadata, true);
                ProcedureContentUtility.RestoreFileFromTempDeleted(_tempDeletedPathThumbnail, _pathToDeleteThumbnail, true);
                _player.LocalizedLoader.AddFileToBundle(_bundleName, _pathToDelete);
            }
        }

        protected override void OnPostInserted(List<string> listAddress, int index, System.Object inserted)
        {
            base.OnPostInserted(listAddress, index, inserted);
            var contentConfig = inserted as ContentConfiguration;
            if (contentConfig != null)
            {
                _undoStack.AddAsyncPostTask(async () => {
                    var ret = await _player.LoadExtraContent(new ContentConfiguration[] { contentConfig });
                    // Runs only after the load completes, and the load's result is returned
                    // unchanged from the task.
                    ClearValidationErrorsCache();
                    return ret;
                });
            }
        }
    }
}
