/*
 * Undoable rename of a content file id. Besides setting the string field through the base record,
 * it renames the file in every bundle of the current player's localized loader. It also updates a
 * content configuration's file name when that is the field being changed, and refreshes the
 * editor's metadata view. Do renames old to new and Undo renames new to old, each before the base
 * sets or restores the field.
 */
using Synergy.StateManager;
using System.Collections.Generic;
using Pelberia.Common.JsonEditor;
using Pelberia.Common.Undo;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    public class RenameFileActionRecord : SetActionRecord
    {
        private string _oldId;
        private string _newId;
        private ProcedurePlayer _player;
        private string _tempFile;
        private string _subFolder;
        private LocalizedBundle.ContentGroupId _groupId;
        private readonly ProcedureEditor _editor;

        public RenameFileActionRecord(UndoStack stack, List<string> fieldAddress, string oldId, string newId, string subFolder, LocalizedBundle.ContentGroupId groupId, JsonWindow window) : base(stack, fieldAddress, newId, typeof(string), window)
        {
            var manager = SynergyStateManager.GetSingleton<ProcedureManagerState>();
            _player = manager.CurrentProcedureViewer.GetProcedurePlayer();
            _oldId = oldId;
            _newId = newId;
            // Without an explicit sub folder, the one belonging to the content group is used.
            _subFolder = subFolder ?? LocalizedBundle.GetSubFolderName(groupId);
            _groupId = groupId;
            _tempFile = ProcedureContentUtility.GetEmptyTempPath();
            _editor = window.Manager.GetComponent<ProcedureEditor>();
            Debug.Log("Constructed RenameFileActionRecord " + _oldId + " to " + _newId);
            _valid = true;
        }

        public override void Do()
        {
            RenameFileId(_oldId, _newId);
            base.Do();
        }

        public override void Undo()
        {
            RenameFileId(_newId, _oldId);
            base.Undo();
        }

        private void RenameFileId(string oldId, string newId)
        {
            // update file ids in localized loader
            var loader = _player.LocalizedLoader;
            foreach (var bundle in loader.AllBundles)
            {
                // Appending the bundle name gives each bundle its own temp path, e.g. temp path
                // "tmp1" with bundle "de" gives "tmp1de"; when a path comes back, its thumbnail
                // cache entry is dropped, and the dictionary is refreshed for every bundle either
                // way.
                string oldPath = bundle.RenameFile(oldId, newId, _subFolder, _tempFile + bundle.Name, _groupId);
                if (oldPath != null)
                {
                    loader.DeleteThumbnailCacheFor(oldPath);
                }
                bundle.RefreshNormalDictionary();
            }

            // also rename that content config's file name if it is the content config's file name to use
            var config = _undoStack.GetObjectFromAddress(_parentAddress) as ContentConfiguration;
            // Only applies when the parent object is a ContentConfiguration and the field being
            // set is FileName; the player's cache is renamed along with it.
            if (config != null && _localId == "FileName")
            {
                config.FileName = newId;
                _player.Cache.RenameConfig(config, newId);
            }
            
            // make sure the filename is updated on the file group in the metadata editor
            _editor.RefreshMetadata();
        }
    }
}
