/*
 * Records an undoable move of one element from a position in one list to a position in another
 * list, or in the same list, possibly across windows. The constructor captures the value as JSON
 * with its runtime type, plus its expanded state. Do deletes at the source and inserts the JSON
 * copy at the destination, and Undo does the reverse. Both pass applyHooks false, so subscribers
 * and the player see neither a delete nor an insert. Each direction also sets the element address
 * and window that selection reads.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Pelberia.Common.Setup;
using UnityEngine;
using BelvoTo.UnityUtil;

namespace Pelberia.Common.JsonEditor
{
    public class MoveActionRecord : InsertOrDeleteAction
    {
        /// <summary>
        /// The window of the last direction run, returned by GetElementWindow.
        /// </summary>
        private JsonWindow _window;

        private List<string> _fromListAddress;
        private JsonWindow _fromWindow;
        private int _fromIndex;

        private List<string> _toListAddress;
        private JsonWindow _toWindow;
        private int _toIndex;
        
        private System.Type _valueType;
        private string _valueJS;

        private List<string> _elementAddress;
        /// <summary>
        /// Passed as expandAfterInsert so the reinserted element is focused again if it was
        /// expanded.
        /// </summary>
        private bool _expandState;
        
        public MoveActionRecord(TypeInstanceTracker toMove, 
            TypeInstanceTracker fromList, int fromIndex, TypeInstanceTracker toList, int toIndex)
        {
            // If either list or its value is null, the constructor returns and the record stays
            // invalid.
            if (!CheckListForManipulation(fromList, fromIndex, out _fromListAddress, out _fromIndex) || 
                !CheckListForManipulation(toList, toIndex, out _toListAddress, out _toIndex))
            {
                return;
            }

            _fromWindow = fromList.Window;
            _toWindow = toList.Window;
            var value = toMove.Value;
            // The runtime type is preferred so a derived value deserializes as itself; a null
            // value falls back to the declared type and is reinserted as null.
            _valueType = value?.GetType() ?? toMove.ValueType;
            _valueJS = value != null ? JsonHelper.ToJson(value, false, TypeNameHandling.Auto, NullValueHandling.Include) : null;
            
            SetSelection(toList);
            _valid = true;
            _expandState = toMove.IsExpanded;
        }
        
        private bool CheckListForManipulation(TypeInstanceTracker list, int index, out List<string> listAddress, out int finalIndex)
        {
            listAddress = null;
            finalIndex = -1;
            if (list == null)
            {
                Debug.LogError("Can not move to or from null list");
                return false;
            }

            listAddress = list.GetUndoIdChain();

            if (list.Value == null)
            {
                Debug.LogError("Can not move to from null list value");
                return false;
            }
            
            // The index is passed through without a range check.
            finalIndex = index; 

            return true;
        }

        public override void Do()
        {
            // Removal runs before insertion, so within one list _toIndex applies to the list after
            // the element has been removed.
            _elementAddress = _toListAddress.Append(_toIndex.ToString()).ToList();
            _window = _toWindow;
            DoDeleteFromList(_undoStack, _fromListAddress, _fromIndex, false);
            DoInsertInList(_undoStack, _toListAddress, _toIndex, _valueType, _valueJS, _expandState, false);
        }

        public override void Undo()
        {
            // Undo removes at _toIndex and reinserts at _fromIndex, so these indices have the same
            // meaning as in Do.
            _elementAddress = _fromListAddress.Append(_fromIndex.ToString()).ToList();
            _window = _fromWindow;
            DoDeleteFromList(_undoStack, _toListAddress, _toIndex, false);
            DoInsertInList(_undoStack, _fromListAddress, _fromIndex, _valueType, _valueJS, _expandState, false);
        }

        protected override JsonWindow GetElementWindow()
        {
            return _window;
        }

        protected override List<string> GetElementAddress()
        {
            return _elementAddress;
        }
    }
}
