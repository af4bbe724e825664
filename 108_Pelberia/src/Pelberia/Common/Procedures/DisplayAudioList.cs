/*
 * List editor for audio entries, whose add button creates either a text-generated speech entry or
 * a local file import. When a dropdown is assigned, its callbacks are cleared and rebuilt on every
 * click; without one, a file import starts directly.
 */
using Pelberia.Common.JsonEditor;
using UnityEngine;
using BelvoTo.ContentSystem;

namespace Pelberia.Common.Procedures
{
    public class DisplayAudioList : DisplayBaseContentList<AudioContentConfiguration>
    {
        protected override void NewElementClicked()
        {
            if (_addNewDropdown != null)
            {
                _addNewDropdown.ClearCallbacks();
                _addNewDropdown.SetCallback("text", NewTextSound);
                _addNewDropdown.SetCallback("local", NewFileSound);
                // The "empty" option gets no action, plus a predicate that always returns false.
                _addNewDropdown.SetCallback("empty", null, () => false);
                _addNewDropdown.ToggleShow();
            }
            else
            {
                NewFileSound();
            }
        }

        private async void NewFileSound() => await ProcedureContentImport.AudioImport.DoNewElementClicked(_tracker);

        private void NewTextSound()
        {
            ProcedurePlayer procedurePlayer = _procedureEditor.ManagerState.CurrentProcedureViewer.GetProcedurePlayer();
            AudioContentConfiguration config;
            config = new AudioContentConfiguration();
            // A new text entry gets the next prefixed file ID and an unused name based on "Speech
            // Audio" in the voice group. It is inserted through the undo stack, so the insertion
            // is recorded and can be undone.
            config.UID = procedurePlayer.IDSet.GetNextPrefixedID(IDClass.F_File);
            config.GenerateFromText = true;
            config.FileName = procedurePlayer.LocalizedLoader.GetUnusedObjectName(null, "Speech Audio", LocalizedBundle.ContentGroupId.Voice);
            InsertActionRecord actionRecord = new InsertActionRecord(_tracker, typeof(AudioContentConfiguration), config);
            _procedureEditor.UndoStack.RecordAndPerformAction(actionRecord);
        }
    }
}
