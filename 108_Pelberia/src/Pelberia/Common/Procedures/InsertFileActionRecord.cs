/*
 * Undoable insertion of a media file together with its .metadata and .thumbnail companions, paired
 * with a list element insert. The three temp paths are derived from the caller's staged path and
 * registered to this record at construction. Do moves all three files into place and adds the main
 * file to the named bundle. Undo moves them back to temp and removes the file from the bundle. The
 * registrations are released with the record's unmanaged resources.
 */
using System;
using System.IO;
using Pelberia.Common.JsonEditor;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    public class InsertFileActionRecord : InsertActionRecord
    {
        private string _tempDeletedPath;
        private string _tempDeletedPathMetadata;
        private string _tempDeletedPathThumbnail;
        private string _insertPath;
        private string _insertPathMetadata;
        private string _insertPathThumbnail;
        private string _bundleName;
        private ProcedurePlayer _player;

        public InsertFileActionRecord(
            TypeInstanceTracker listTracker, 
            Type childType, 
            object childObject, 
            string tempDeletedPath, 
            string destinationPath,
            ProcedurePlayer player, 
            string bundleName,
            bool expandAfterInsert = false) : base(listTracker, childType, childObject, expandAfterInsert)
        {
            _valid = false;
            Debug.Log("Insert new File called");

            try
            {
                _insertPath = destinationPath;
                // Companion paths keep the file's name with a new extension, e.g. "media/clip.mp4"
                // gives "media/clip.metadata" and "media/clip.thumbnail"; the staged path is
                // treated the same way.
                _insertPathMetadata = Path.ChangeExtension(_insertPath, ".metadata");
                _insertPathThumbnail = Path.ChangeExtension(_insertPath, ".thumbnail");
                _player = player;
                _bundleName = bundleName;
                _tempDeletedPath = tempDeletedPath;
                _tempDeletedPathMetadata = Path.ChangeExtension(tempDeletedPath, ".metadata");
                _tempDeletedPathThumbnail = Path.ChangeExtension(tempDeletedPath, ".thumbnail");
                // Each temp path is registered with this record as its user, and the cleanup calls
                // pass the same record, so every register call needs a matching cleanup.
                ProcedureContentUtility.RegisterPathUser(_tempDeletedPath, this);
                ProcedureContentUtility.RegisterPathUser(_tempDeletedPathMetadata, this);
                ProcedureContentUtility.RegisterPathUser(_tempDeletedPathThumbnail, this);
            }
            catch (Exception e)
            {
                Debug.LogError("Failed to set up action for inserting a new file " + e);
                return;
            }


            _valid = true;
        }

        protected override void ReleaseUnmanagedResources()
        {
            base.ReleaseUnmanagedResources();
            ProcedureContentUtility.CleanupTempFileUse(_tempDeletedPath, this);
            ProcedureContentUtility.CleanupTempFileUse(_tempDeletedPathMetadata, this);
            ProcedureContentUtility.CleanupTempFileUse(_tempDeletedPathThumbnail, this);
        }

        public override void Do()
        {
            // In both Do and Undo the base list change runs before the files move.
            base.Do();
            ProcedureContentUtility.RestoreFileFromTempDeleted(_tempDeletedPath, _insertPath, false);
            ProcedureContentUtility.RestoreFileFromTempDeleted(_tempDeletedPathMetadata, _insertPathMetadata, true);
            ProcedureContentUtility.RestoreFileFromTempDeleted(_tempDeletedPathThumbnail, _insertPathThumbnail, true);
            // Only the main file is added to the bundle; the companion files are just moved on
            // disk.
            _player.LocalizedLoader.AddFileToBundle(_bundleName, _insertPath);
        }

        public override void Undo()
        {
            base.Undo();
            ProcedureContentUtility.MoveFileToTempDeleted(_insertPath, _tempDeletedPath, false);
            ProcedureContentUtility.MoveFileToTempDeleted(_insertPathMetadata, _tempDeletedPathMetadata, true);
            ProcedureContentUtility.MoveFileToTempDeleted(_insertPathThumbnail, _tempDeletedPathThumbnail, true);
            _player.LocalizedLoader.DeleteFileFromBundle(_bundleName, _insertPath);
        }
    }
}
