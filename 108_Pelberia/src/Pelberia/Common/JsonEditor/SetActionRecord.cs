/*
 * Records an undoable assignment of one child value (field, dictionary key or list index) under a
 * parent object. Both constructors snapshot the old and new values as JSON together with their
 * types, falling back to the declared type for null, and store the parent address and local id. Do
 * and Undo deserialize the matching snapshot and set it on the parent through
 * ActionRecord.SetChildFromObject. That call sits between static pre/post events and is followed
 * by a display refresh and a virtual post hook. UpgradeToMoreComplex lets subscribers swap this
 * record for a richer one before it is used.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using BelvoTo.UnityUtil;
using Pelberia.Common.Procedures;
using Pelberia.Common.Setup;
using Pelberia.Common.Undo;

namespace Pelberia.Common.JsonEditor
{
    public class SetActionRecord : ActionRecord
    {
        public delegate void SetActionPerformedHandler(List<string> parentAddress, string localId, object newValue);

        public delegate ActionRecord UpgradeSetActionHandler(ActionRecord oldRecord, List<string> parentAddress,
            string localId,
            object newValue);

        /// <summary>
        /// Static events, so they fire for sets made by every instance, including subclasses.
        /// </summary>
        public static event SetActionPerformedHandler OnPreSetActionPerformed;
        public static event SetActionPerformedHandler OnPostSetActionPerformed;

        /// <summary>
        /// Handlers are asked in subscription order, and the first non-null record returned wins.
        /// </summary>
        public static event UpgradeSetActionHandler OnUpgradeSetAction;
        // adress of parent object
        protected List<string> _parentAddress;

        private JsonWindow _window;

        // local id: either string (id of obj in dictionary), int (id of obj in list) or
        // Reflection Member Field Name (our object or list)
        protected string _localId;
        /// <summary>
        /// Runtime types are stored so that deserializing restores the concrete subtype instead of
        /// the field's declared type.
        /// </summary>
        private System.Type _oldValueType;
        protected string _oldValueJS;
        private System.Type _newValueType;
        protected string _newValueJS;
        /// <summary>
        /// Set only through the stack-based constructor and read by OnPostDoSet.
        /// </summary>
        private List<string> _suggestedSelect;

        public System.Type NewValueType => _newValueType;

        /// <summary>
        /// In Undo mode, the value being written back is the old snapshot, so that is the one
        /// checked.
        /// </summary>
        public bool NewValueIsNull(UndoStack.ExecuteMode mode)
        {
            if (mode == UndoStack.ExecuteMode.Undo)
                return _oldValueJS == null;

            return _newValueJS == null;
        }

        // called with a completely built fieldAddress to an Obj or value (field name, key, index of list)
        //  NOTE: may construct adress out of stack object chain --> no change on address (and therefore no refresh) will be noticed
        //  if no object is on the stack
        public SetActionRecord(UndoStack stack, List<string> fieldAddress, object newValue, System.Type fieldType, JsonWindow window = null, List<string> suggestedSelect = null)
        {
            // Registers the stack directly, since no tracker is available to supply it.
            RegisterUndoStack(stack);
            var objChain = stack.GetObjectChain(fieldAddress, null, true);
            // The current value is read at the chain index equal to the address count. For
            // example, ["steps", "2", "name"] gives parent ["steps", "2"], local id "name" and
            // value objChain[3].
            var chainCount = fieldAddress.Count;
            _parentAddress = new List<string>(fieldAddress);
            // The address needs at least one entry, since its last entry becomes the local id.
            _parentAddress.RemoveAt(chainCount - 1);
            this._window = window;
            var curValue = objChain[chainCount];
            _oldValueJS = curValue != null
                ? JsonHelper.ToJson(curValue, false, TypeNameHandling.Auto, NullValueHandling.Include)
                : null;
            _newValueJS = newValue != null
                ? JsonHelper.ToJson(newValue, false, TypeNameHandling.Auto, NullValueHandling.Include)
                : null;
            _newValueType = newValue != null ? newValue.GetType() : fieldType;
            _oldValueType = curValue != null ? curValue.GetType() : fieldType;

            _localId = fieldAddress[chainCount - 1];
            _suggestedSelect = suggestedSelect;
            if (window != null)
            {
                // Selection is recorded only when a window is given.
                SetSelection(fieldAddress, window.ActiveFrame.FrameID, window.WindowID);
            }
            _valid = true;
        }

        public SetActionRecord(TypeInstanceTracker tracker, object newValue)
        {
            // A null tracker leaves the record invalid.
            if (tracker == null)
            {
                Debug.Log("TrackerLess empty action");
                return;
            }

            Debug.Log("Build SetActionRecord " + tracker.LocalId + " val " + newValue);
            _window = tracker.Window;
            _oldValueJS = tracker.Value != null
                ? JsonHelper.ToJson(tracker.Value, false, TypeNameHandling.Auto, NullValueHandling.Include)
                : null;
            _oldValueType = tracker.Value != null ? tracker.Value.GetType() : tracker.ValueType;
            _newValueJS = newValue != null
                ? JsonHelper.ToJson(newValue, false, TypeNameHandling.Auto, NullValueHandling.Include)
                : null;
            if (_newValueJS != null)
            {
                Debug.Log("Set New value " + _newValueJS);
            }

            _newValueType = newValue != null ? newValue.GetType() : tracker.ValueType;
            // The parent address is the tracker's undo id chain minus its last entry, which
            // LocalId replaces.
            _parentAddress = tracker.GetUndoIdChain();
            _localId = tracker.LocalId;
            _parentAddress.RemoveAt(_parentAddress.Count - 1);
            SetSelection(tracker);
            _valid = true;
        }

        public override ActionRecord UpgradeToMoreComplex()
        {
            // the new value is stored as JSON -> need to decode to send to handler
            object newValue = _newValueJS != null
                ? JsonHelper.FromJson(_newValueJS, _newValueType, _undoStack.DeserializeSettings)
                : null;
            if (OnUpgradeSetAction != null)
            {
                var invocationList = OnUpgradeSetAction.GetInvocationList();
                foreach (SetActionRecord.UpgradeSetActionHandler upgradeMethod in invocationList)
                {
                    ActionRecord complexRecord = upgradeMethod(this, _parentAddress, _localId, newValue);
                    if (complexRecord != null)
                        return complexRecord;
                }
            }

            // When no handler is subscribed or every handler returns null, the base behaviour
            // applies.
            return base.UpgradeToMoreComplex();
        }

        public override void Do()
        {
            SetChildFromJsonValue(_newValueJS, _newValueType, true);
        }


        public override void Undo()
        {
            SetChildFromJsonValue(_oldValueJS, _oldValueType, false);
        }

        protected override JsonWindow GetElementWindow()
        {
            return _window;
        }

        protected override List<string> GetElementAddress()
        {
            // Yields null when the record has no parent address.
            return _parentAddress?.Append(_localId).ToList();
        }

        protected virtual void OnPostDoSet(List<string> parentAdress, string localId, object newValue)
        {
            // this suggests that the set was probably because the user dropped an item on something to replace it
            // that means we should select our new value if it is a "select-able" thing in UI (Authored event, Behaviour, etc.)
            if (_suggestedSelect != null)
            {
                ActionSuggestsSelect(_suggestedSelect, FocusHandler.FocusState.Highlight | FocusHandler.FocusState.Scroll);
            }
        }

        protected virtual void OnPostUndoSet(List<string> parentAddress, string localId, object newObj)
        {
        }

        private object SetChildFromJsonValue(string jsonValue, System.Type childType, bool doing)
        {
            // An invalid record has no parent address, so Do and Undo become no-ops that return
            // null.
            if (_parentAddress == null)
            {
                Debug.Log("Null parent address in SetActionRecord");
                return null;
            }

            Debug.Log("Setting child " + _localId + " to json " + jsonValue);
            
            var parent = _undoStack.GetObjectFromAddress(_parentAddress);
            var newValue = jsonValue != null ? JsonHelper.FromJson(jsonValue, childType, _undoStack.DeserializeSettings) : null;
            // The order is pre event, set on the parent, post event, display refresh, then the Do
            // or Undo hook chosen by doing.
            OnPreSetActionPerformed?.Invoke(_parentAddress, _localId, newValue);
            ActionRecord.SetChildFromObject(parent, _localId, newValue);
            OnPostSetActionPerformed?.Invoke(_parentAddress, _localId, newValue);
            _undoStack.RefreshDisplay(_parentAddress, _localId);
            if (doing)
            {
                OnPostDoSet(_parentAddress, _localId, newValue);
            }
            else
            {
                OnPostUndoSet(_parentAddress, _localId, newValue);
            }

            return newValue;
        }
    }
}
