/*
 * Undoable insertion of a bundle directory paired with a list element. Do runs the base insert and
 * then restores the directory from a caller-supplied temp location to the destination. Undo runs
 * the base undo and moves the directory back to that temp location. After each step the player
 * re-reads its languages and refreshes its localized loader. The temp location is released with
 * the record's unmanaged resources, so this record takes over cleanup of the path passed in.
 */
using System;
using System.IO;
using Pelberia.Common.JsonEditor;
using UnityEngine;

namespace Pelberia.Common.Procedures {
    public class InsertBundleActionRecord : InsertActionRecord
    {
        private string _tempDeletedPath;
        private string _insertPath;
        private string _bundleName;
        private ProcedurePlayer _player;

        public InsertBundleActionRecord(
            TypeInstanceTracker listTracker, 
            Type childType, 
            object childObject, 
            string tempDeletedPath, 
            string destinationPath,
            ProcedurePlayer player, 
            string bundleName,
            bool expandAfterInsert = false) : base(listTracker, childType, childObject, expandAfterInsert)
        {
            // _valid is only set true after every field is assigned; if an exception is thrown,
            // the constructor logs it and returns with the record invalid.
            _valid = false;
            Debug.Log("Insert new File called");

            try
            {
                _insertPath = destinationPath;
                _player = player;
                _bundleName = bundleName;
                _tempDeletedPath = tempDeletedPath;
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

        /// <summary>
        /// In both Do and Undo the base list change runs first and the directory moves after it.
        /// </summary>
        public override void Do()
        {
            base.Do();
            ProcedureContentUtility.RestoreDirectoryFromTempDeleted(_tempDeletedPath, _insertPath);
            // and update languages/locales in procedure and video players
           _player.SetupLanguages(); 
           _player.LocalizedLoader.Refresh();
        }

        public override void Undo()
        {
            base.Undo();
            ProcedureContentUtility.MoveDirectoryToTempDeleted(_insertPath, _tempDeletedPath);
            _player.SetupLanguages(); 
            _player.LocalizedLoader.Refresh();
        }
    }
}
