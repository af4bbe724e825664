/*
 * Records an undoable insertion of a value into a list shown in a JSON editor window. Either
 * constructor checks the target list and stores the window, the parent's undo id chain, the list's
 * local id and the index. It also serializes the value to JSON with type names, so the record
 * keeps no live reference to it. Do and Undo rebuild the same list path from the stored address
 * plus the list id and then insert at, or delete from, the same index. Undo therefore relies on
 * the inserted element still being at that position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using BelvoTo.UnityUtil;

namespace Pelberia.Common.JsonEditor
{
    public class InsertInListActionRecord : InsertOrDeleteAction
    {
        private List<string> _toAddress;
        private JsonWindow _toWindow;
        private string _toListId;
        private int _toIndex;
        
        private Type _valueType;
        private string _valueJS;


        public InsertInListActionRecord(TypeInstanceTracker toPaste, TypeInstanceTracker toList, int toIndex)
        {
            // If the check fails, the constructor returns before _valid is set to true.
            if (!CheckListForManipulation(toList, toIndex, out _toAddress, out _toListId, out _toIndex))
            {
                return;
            }

            _toWindow = toList.Window;

            object val = toPaste.Value;
            // A null value falls back to the tracker's declared type, and _valueJS stays null.
            _valueType = val != null ? val.GetType() : toPaste.ValueType;
            _valueJS = val != null ? JsonHelper.ToJson<object>(val, false, TypeNameHandling.Auto, NullValueHandling.Include) : null;
            SetSelection(toList);

            _valid = true;
        }
        
        public InsertInListActionRecord(object toPaste, Type objectType, TypeInstanceTracker toList, int toIndex)
        {
            if (!CheckListForManipulation(toList, toIndex, out _toAddress, out _toListId, out _toIndex))
            {
                return;
            }

            _toWindow = toList.Window;
            
            _valueType = toPaste != null ? toPaste.GetType() : objectType;
            _valueJS = toPaste != null ? JsonHelper.ToJson<object>(toPaste, false, TypeNameHandling.Auto, NullValueHandling.Include) : null;
            SetSelection(toList);

            _valid = true;
        }
        
        public override void Do()
        {
            DoInsertInList(_undoStack, _toAddress.Append(_toListId).ToList(), _toIndex, _valueType, _valueJS);
        }

        public override void Undo()
        {
            DoDeleteFromList(_undoStack, _toAddress.Append(_toListId).ToList(), _toIndex);
        }

        protected override JsonWindow GetElementWindow()
        {
            return _toWindow;
        }

        protected override List<string> GetElementAddress()
        {
            // This is the path of the inserted element: for example, address [a, b], list id items
            // and index 3 give [a, b, items, 3].
            return _toAddress.Append(_toListId).Append(_toIndex.ToString()).ToList();
        }

        private bool CheckListForManipulation(TypeInstanceTracker list, int index, out List<string> address,
            out string listId, out int finalIndex)
        {
            address = null;
            listId = null;
            finalIndex = -1;
            
            if (list == null)
            {
                Debug.LogError("InsertInListActionRecord: Can not move to or from null list");
                return false;
            }

            TypeInstanceTracker listParent = list.Parent;
            if (listParent == null)
            {
                // A list with no parent is addressed from the root, so its path is only its own
                // id.
                address = new List<string>();
            }
            else
            {
                address = listParent.GetUndoIdChain();
            }

            // The address is already set by this point, so even when this returns false the
            // address out parameter is filled.
            if (list.Value == null)
            {
                Debug.LogError("InsertInListActionRecord: Can not move to from null list value");
                return false;
            }

            listId = list.LocalId;
            // The index is passed through as given, with no range test against the list length
            // here.
            finalIndex = index;
            
            return true;
        }

    }
}
