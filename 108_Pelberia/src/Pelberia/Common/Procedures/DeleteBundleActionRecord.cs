/*
 * Undoable deletion of a bundle directory. After the base delete, the directory is moved into a
 * fresh temp location. Undo moves it back before running the base undo, reversing Do's order.
 * After either step the player re-reads its languages and refreshes its localized loader. The temp
 * location is released with the record's unmanaged resources.
 */
using System;
using Pelberia.Common.JsonEditor;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    public class DeleteBundleActionRecord : DeleteActionRecord
    {
        private string _tempDeletedPath;
        private string _originalPath;
        private ProcedurePlayer _player;

        public DeleteBundleActionRecord(TypeInstanceTracker tracker, string originalPath, ProcedurePlayer player) : base(tracker)
        {
            // _valid is only set true after every field is assigned; if an exception is thrown,
            // the constructor logs it and returns with the record invalid.
            _valid = false;
            Debug.Log("Insert new File called");

            try
            {
                _player = player;
                _originalPath = originalPath;
                _tempDeletedPath = ProcedureContentUtility.GetEmptyTempPath();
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
            ProcedureContentUtility.CleanupTempFileUse(_tempDeletedPath);
        }

        public override void Do()
        {
            base.Do();
            ProcedureContentUtility.MoveDirectoryToTempDeleted(_originalPath, _tempDeletedPath);
            // and update languages/locales in procedure and video players
           _player.SetupLanguages(); 
           _player.LocalizedLoader.Refresh();
        }

        public override void Undo()
        {
            // Restoring the directory before base.Undo reverses the order used in Do.
            ProcedureContentUtility.RestoreDirectoryFromTempDeleted(_tempDeletedPath, _originalPath);
            base.Undo();
            _player.SetupLanguages(); 
            _player.LocalizedLoader.Refresh();
        }
    }
}
