/*
 * Builds an undoable record that inserts one element into a list reached through a
 * TypeInstanceTracker. The constructors resolve the index (the end of the list by default) and
 * create a default object when none is given. They pack the element into a CopyInfo insert-info
 * string, and CommonInit then validates the list and records its address and the new element's
 * address. Do unpacks that string and inserts through DoInsertIntoList, and Undo cuts the same
 * items through DoCutFromList. If any check fails, the constructor returns early and _valid stays
 * false.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Pelberia.Common.Procedures;
using Pelberia.Common.Setup;
using UnityEngine;
using BelvoTo.UnityUtil;

namespace Pelberia.Common.JsonEditor
{
    public class InsertActionRecord : InsertOrDeleteAction
    {
        /// <summary>
        /// Undo id chain of the target list, which Do and Undo use to find the list again on the
        /// undo stack.
        /// </summary>
        private List<string> _listAddress;
        /// <summary>
        /// Packed CopyInfo string; it is unpacked again on every Do and Undo rather than kept as an
        /// object.
        /// </summary>
        private string _insertInfo;
        /// <summary>
        /// List address plus the insert info's last index, used for selection after the action.
        /// </summary>
        private List<string> _elementAddress;
        public bool ExpandAfterInsert;

        // we can specify prefill data 
        public InsertActionRecord(TypeInstanceTracker listTracker, System.Type childType, int? index = null,
            object childObject = null, bool expandAfterInsert = false)
        {
            // Stops before building the record if the list value is null, leaving the record
            // invalid.
            Debug.Log("Insert new element called");
            // If not specified, insert at the very end
            if (!GetIndexForInsertAction(listTracker, childType, out int actualIndex, index))
                return;
            
            // NewlyAdded is set only when the object is created here, not when the caller supplied
            // it.
            if (childObject == null)
            {
                childObject = CreateObjectOfType(childType);
                NewlyAdded = true;
            }

            if (childObject == null)
            {
                Debug.Log("Could not create object of type " + childType);
                return;
            }

            InitActionRecord(listTracker, childType, actualIndex, childObject, expandAfterInsert);
        }

        /// <summary>
        /// This overload takes an existing object and always appends it at the end of the list.
        /// </summary>
        public InsertActionRecord(TypeInstanceTracker listTracker, System.Type childType, object childObject,
            bool expandAfterInsert = false)
        {
            Debug.Log("Insert new element called");
            // in this case, we need to know where to insert the child object. So no null values plz
            // If not specified, insert at the very end
            if (!GetIndexForInsertAction(listTracker, childType, out var actualIndex))
                return;

            InitActionRecord(listTracker, childType, actualIndex, childObject, expandAfterInsert);
        }

        /// <summary>
        /// Takes an already packed insert-info string instead of an object and an index.
        /// </summary>
        public InsertActionRecord(TypeInstanceTracker toListTracker, string insertInfo, bool expandAfterInsert = false)
        {
            CommonInit(toListTracker, insertInfo, expandAfterInsert);
        }

        private void InitActionRecord(TypeInstanceTracker listTracker, System.Type childType, int index,
            object childObject,
            bool expandAfterInsert)
        {
            string info = CopyInfo.PrepareInsertOfNewObject(index, childObject, childType);
            CommonInit(listTracker, info, expandAfterInsert);
        }

        private void CommonInit(TypeInstanceTracker listTracker, string insertInfo, bool expandAfterInsert)
        {
            // The address is filled from the tracker before the null-value check, but the record
            // stays invalid on failure.
            if (!CheckListForManipulation(listTracker, out _listAddress))
            {
                return;
            }

            if (!CanInsertIntoList(listTracker, insertInfo))
            {
                return;
            }

            ExpandAfterInsert = expandAfterInsert;
            // Stores the list's window in asl.
            asl = listTracker.Window;
            _insertInfo = insertInfo;
            CopyInfo copyInfo = CopyInfo.UnpackInfo(_insertInfo);
            // For example, list address ["steps", "items"] with last index 3 gives the element
            // address ["steps", "items", "3"].
            _elementAddress = _listAddress.Append(copyInfo.LastIndexAsString()).ToList();

            SetSelection(listTracker);
            _valid = true;
        }

        private bool CanInsertIntoList(TypeInstanceTracker listTracker, string insertInfo)
        {
            // An Operation list that already holds an element rejects the insert when the tracker
            // two levels up holds a List<EventStep>; an empty Operation list is still accepted.
            if (listTracker.Value is List<Operation> ops && ops.Count > 0)
            {
                if (listTracker.Parent?.Parent?.Value is List<EventStep>)
                {
                    Debug.LogWarning("Not allowed to have more than one operation per event step");
                    return false;
                }
            }

            return true;
        }

        public override void Do()
        {
            CopyInfo copyInfo = CopyInfo.UnpackInfo(_insertInfo);
            DoInsertIntoList(_undoStack, _listAddress, copyInfo);
        }

        public override void Undo()
        {
            CopyInfo copyInfo = CopyInfo.UnpackInfo(_insertInfo);
            DoCutFromList(_undoStack, _listAddress, copyInfo);
        }

        protected override List<string> GetElementAddress()
        {
            // Returns a copy so callers cannot alter the stored address.
            return new List<string>(_elementAddress);
        }

        private bool GetIndexForInsertAction(TypeInstanceTracker listTracker, System.Type childType, out int indexValue,
            int? index = null)
        {
            indexValue = -1;
            if (listTracker.Value == null)
            {
                Debug.LogError("Cannot insert element in null list");
                return false;
            }

            // A null index becomes the current count, so a list of 4 gets index 4 and the element
            // is appended; a supplied index is used without a range check.
            index ??= ((IList)listTracker.Value).Count; // default

            indexValue = (int)index;
            return true;
        }
    }
}
