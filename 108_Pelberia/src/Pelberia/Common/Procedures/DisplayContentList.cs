/*
 * Lists a procedure's common content configurations in the editor and offers ways to add new ones.
 * Add-new clicks open an optional dropdown whose entries start a local-file import, a backend
 * import or an empty element. Each entry first points the procedure editor's model importer at
 * this list tracker in common import mode. Without a dropdown, a click goes straight to the
 * local-file import.
 */
using Pelberia.Common.JsonEditor;
using Pelberia.Common.Setup;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    public class DisplayContentList : DisplayFoldableList
    {
        [SerializeField] private PopupMenuDropdown _addNewDropdown;

        private ProcedureEditor _procedureEditor;
        private JsonEditorManager _manager;
        private int _baseUndoLevel;

        #region Setup

        protected override void SetupCallbacks()
        {
            base.SetupCallbacks();
            // The tracker must be set before SetupCallbacks. The ProcedureEditor is looked up on
            // the same GameObject as the window's manager.
            _manager = _tracker.Window.Manager;
            _procedureEditor = _manager.GetComponent<ProcedureEditor>();
        }
        public override bool IsTypeSupported(Type type, List<string> parentPrefix)
        {
            if (!base.IsTypeSupported(type, parentPrefix))
                return false;

            return type == typeof(List<ContentConfiguration>);
        }
        #endregion

        #region Spawning
        /// <summary>
        /// Button callback on a button.
        /// </summary>
        protected override void NewElementClicked()
        {
            if (_addNewDropdown != null)
            {
                // Callbacks are cleared before being set again, so repeated clicks do not
                // accumulate handlers.
                _addNewDropdown.ClearCallbacks();
                _addNewDropdown.SetCallback("local", NewElementFromFile);
                _addNewDropdown.SetCallback("cloud", NewElementFromBackend);
                _addNewDropdown.SetCallback("empty", NewEmptyElement);
                _addNewDropdown.ToggleShow();
            }
            else
            {
                NewElementFromFile();
            }
        }

        private void NewElementFromFile()
        {
            // The list tracker fills the first slot and the element slot stays null because no
            // element exists yet. The flag is false for this local path and true for the backend
            // path below.
            _procedureEditor.ModelImport.InitFromTracker(_tracker, null, ProcedureModelImport.ImportMode.ImportCommon);
            _procedureEditor.ModelImport.PromptToImportNewConfiguration(false, "common");
        }
        private void NewElementFromBackend()
        {
            _procedureEditor.ModelImport.InitFromTracker(_tracker, null, ProcedureModelImport.ImportMode.ImportCommon);
            _procedureEditor.ModelImport.PromptToImportNewConfiguration(true, "common");
        }

        private async void NewEmptyElement()
        {
            _procedureEditor.ModelImport.InitFromTracker(_tracker, null, ProcedureModelImport.ImportMode.ImportCommon);
            await _procedureEditor.ModelImport.NewEmptyElement();
        }
        #endregion
    }
}
