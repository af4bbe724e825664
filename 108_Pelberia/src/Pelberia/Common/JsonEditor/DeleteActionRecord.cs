/*
 * Records the deletion of one element from a list held by a TypeInstanceTracker, so the deletion
 * can be done and undone. Both constructors end in InitFromInfo, which stores the list's address,
 * window, frame and a serialized copy-info string. The first constructor builds that string itself
 * from the element's position. Do cuts the element out and Undo inserts it back at the same list
 * address, and each of them unpacks the stored string again. _valid is set only when InitFromInfo
 * gets past the list check.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Common.Procedures;
using Synergy.StateManager;

namespace Pelberia.Common.JsonEditor
{
    /// <summary>
    /// Tracks all necessary information so we can restore a deleted list item.
    /// </summary>
    public class DeleteActionRecord : InsertOrDeleteAction
    {
        /// <summary>
        /// Address of the parent list, filled by CheckListForManipulation and shared by Do and
        /// Undo.
        /// </summary>
        private List<string> _listAddress;
        protected JsonWindowFrame _frame;
        /// <summary>
        /// Serialized CopyInfo, kept as a string and unpacked again for each Do and Undo.
        /// </summary>
        private string _deleteInfo;

        /// <summary>
        /// The list address with the deleted element's index appended.
        /// </summary>
        private List<string> _elementAddress;
        
        /// <summary>
        /// For marking a list entry as being deleted
        /// </summary>
        public DeleteActionRecord(TypeInstanceTracker trackerToDelete)
        {
            UnityEngine.Debug.Log("Delete element called");
            TypeInstanceTracker list = trackerToDelete.Parent;
            // When the parent is not a list, InitFromInfo is never reached, so this record does
            // not set _valid.
            if (list == null || !list.Prefab.IsList)
            {
                UnityEngine.Debug.LogError("No list to delete this entry from");
                return;
            }

            UnityEngine.Debug.Log("Delete of " + trackerToDelete.FieldTag + " called");
            ProcedureViewer viewer = SynergyStateManager.GetSingleton<ProcedureManagerState>(false).CurrentProcedureViewer;
            // LocalId is taken as the element's index in the list; Int32.Parse throws if it is not
            // numeric.
            int position = Int32.Parse(trackerToDelete.LocalId);
            // Uses the runtime type of the value when there is one, and otherwise the tracker's
            // ValueType; the single-entry position list packs only this element.
            string deleteInfo = CopyInfo.PrepareForCopyOrCut((IList)list.Value, trackerToDelete.Value?.GetType() ?? trackerToDelete.ValueType, new List<int>{position}, viewer);
            InitFromInfo(list, deleteInfo);
        }

        /// <summary>
        /// Takes copy info that has already been prepared instead of building it from a tracker.
        /// </summary>
        public DeleteActionRecord(TypeInstanceTracker list, string copyInfo)
        {
            InitFromInfo(list, copyInfo);
        }

        private void InitFromInfo(TypeInstanceTracker listTracker, string copyInfo)
        {
            // On failure, returns with window, frame and info unset and _valid untouched.
            if (!CheckListForManipulation(listTracker, out _listAddress))
            {
                return;
            }

            this.asl = listTracker.Window;
            _frame = listTracker.Frame;
            _deleteInfo = copyInfo;
            CopyInfo copyInformation = CopyInfo.UnpackInfo(_deleteInfo);
            // Example: list address ["a","b"] and last index 3 give ["a","b","3"]; LINQ Append
            // leaves _listAddress unchanged.
            _elementAddress = _listAddress.Append(copyInformation.LastIndexAsString()).ToList();
            SetSelection(listTracker);
            _valid = true;
        }

        /// <summary>
        /// Do our delete action.
        /// </summary>
        public override void Do()
        {
            CopyInfo copyInformation = CopyInfo.UnpackInfo(_deleteInfo);
            DoCutFromList(_undoStack, _listAddress, copyInformation);
        }

        public override void Undo()
        {
            CopyInfo copyInformation = CopyInfo.UnpackInfo(_deleteInfo);
            DoInsertIntoList(_undoStack, _listAddress, copyInformation);
        }

        protected override List<string> GetElementAddress()
        {
            // Returns a copy so callers cannot change the stored address.
            return new List<string>(_elementAddress);
        }
    }
}
