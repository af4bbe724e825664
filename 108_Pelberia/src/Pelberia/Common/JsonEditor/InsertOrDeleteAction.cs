/*
 * Provides the shared machinery for undo records that add or remove list elements in the edited
 * document. Lists are looked up by address on the undo stack, and each change is wrapped in static
 * pre/post events and virtual hooks before the display is refreshed and a selection is suggested.
 * The default post hooks keep the live procedure player in step: inserted content configurations
 * are loaded, deleted ones are removed, and event actions are re-marked. Single-element paths work
 * from an index and JSON, while the cut/insert paths delegate to CopyInfo.
 */
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Pelberia.Common.Procedures;
using Pelberia.Common.Setup;
using Synergy.StateManager;
using UnityEngine;
using BelvoTo.UnityUtil;

namespace Pelberia.Common.JsonEditor
{
    public abstract class InsertOrDeleteAction : Undo.ActionRecord
    {
        /// <summary>
        /// Static events, so every subscriber sees inserts and deletes from every record of any
        /// subclass.
        /// </summary>
        public static event DeleteActionCallback OnPreDeleteActionPerformed;
        public static event DeleteActionCallback OnPostDeleteActionPerformed;
        public static event InsertActionCallback OnPreInsertActionPerformed;
        public static event InsertActionCallback OnPostInsertActionPerformed;

        public Vector3? RecordedPosition;
        public Vector3? RecordedRotation;

        public delegate void DeleteActionCallback(List<string> listAddress, int index, object deletedObject);

        public delegate void InsertActionCallback(InsertOrDeleteAction action, List<string> listAddress, int index,
            object addedObject);

        /// <summary>
        /// The player that was live when the record was constructed; the hooks act on this one.
        /// </summary>
        private ProcedurePlayer _player;

        public InsertOrDeleteAction()
        {
            _player = CommonSetupScript.StaticReference.ProcedureEditor.CurrentLivePlayer;
        }

        /// <summary>
        /// With applyHooks false, the events and virtual hooks are skipped, but the insert, display
        /// refresh and selection still happen. With hooks on, the order is pre event, pre hook,
        /// insert, post hook, post event. A null newValueJS inserts a null element.
        /// </summary>
        protected void DoInsertInList(Undo.UndoStack undoStack, List<string> listAddress, int index, System.Type childType,
            string newValueJS, bool expandAfterInsert = false, bool applyHooks = true)
        {
            object list = undoStack.GetObjectFromAddress(listAddress);
            object newValue = (newValueJS != null) ? JsonHelper.FromJson(newValueJS, childType, undoStack.DeserializeSettings) : null;
            if (applyHooks)
                OnPreInsertActionPerformed?.Invoke(this, listAddress, index, newValue);
            IList iList = (IList)list;
            if (applyHooks)
                OnPreInserted(listAddress, index, newValue);
            iList.Insert(index, newValue);
            if (applyHooks)
            {
                OnPostInserted(listAddress, index, newValue);
                OnPostInsertActionPerformed?.Invoke(this, listAddress, index, newValue);
            }

            List<string> newAddress = Pelberia.Common.Undo.UndoStack.BuildFullAddress(listAddress, index.ToString());
            undoStack.RefreshDisplay(listAddress);
            // Expanding adds Focus to Highlight and Scroll for the new element.
            ActionSuggestsSelect(newAddress,
                expandAfterInsert ? FocusHandler.FocusState.Focus | FocusHandler.FocusState.Highlight | FocusHandler.FocusState.Scroll :
                FocusHandler.FocusState.Highlight | FocusHandler.FocusState.Scroll);
        }

        protected virtual void OnPreInserted(List<string> listAddress, int index, object inserted)
        {
        }

        protected virtual void OnPostInserted(List<string> listAddress, int index, object inserted)
        {
            // Loading a content configuration is queued as an async post task on the undo stack,
            // and the validation-error cache is cleared once it finishes.
            if (inserted is ContentConfiguration cc)
            {
                // no need to wait for remote assets to load for the UI to update (and it currently wouldn't display properly if we await this)
                _undoStack.AddAsyncPostTask(async () =>
                {
                    var result = await _player.LoadExtraContent(new[] { cc });
                    ClearValidationErrorsCache();
                    return result;
                });
            }

            // Runs after every hooked insert, whatever the inserted type.
            _player.MarkEventActions();
        }

        protected virtual void OnPreDeleted(List<string> listAddress, int index, object deletedObject)
        {
        }

        protected virtual void OnPostDeleted(List<string> listAddress, int index, object deletedObject)
        {
            if (deletedObject is ContentConfiguration cc)
            {
                // A deleted content configuration is also removed from the player.
                _player.DeleteSingleContent(cc);
            }
        }

        /// <summary>
        /// The element is read before removal so the hooks receive it. Here the post event fires
        /// after the display refresh, whereas in DoInsertInList both post callbacks come before it.
        /// </summary>
        protected void DoDeleteFromList(Undo.UndoStack undoStack, List<string> listAddress, int index, bool applyHooks = true)
        {
            object list = undoStack.GetObjectFromAddress(listAddress);
            object deleteObj = null;
            IList iList = (IList)list;
            deleteObj = iList[index];
            if (applyHooks)
            {
                OnPreDeleteActionPerformed?.Invoke(listAddress, index, deleteObj);
                OnPreDeleted(listAddress, index, deleteObj);
            }

            iList.RemoveAt(index);
            if (applyHooks)
            {
                OnPostDeleted(listAddress, index, deleteObj);
            }

            undoStack.RefreshDisplay(listAddress);
            if (applyHooks)
            {
                OnPostDeleteActionPerformed?.Invoke(listAddress, index, deleteObj);
            }
        }

        protected void DoCutFromList(Undo.UndoStack undoStack, List<string> listAddress, CopyInfo cutInfo)
        {
            // Removal is delegated to CopyInfo.DoDelete using the current procedure viewer's
            // player and state, with per-index callbacks that run the same events and hooks as
            // DoDeleteFromList.
            ProcedureManagerState pvs = SynergyStateManager.GetSingleton<ProcedureManagerState>();
            ProcedureViewer viewer = pvs.CurrentProcedureViewer;
            IList list = (IList)undoStack.GetObjectFromAddress(listAddress);
            cutInfo.DoDelete(list, viewer.GetProcedurePlayer(), viewer.State,
                (index, obj) =>
                {
                    OnPreDeleteActionPerformed?.Invoke(listAddress, index, obj);
                    OnPreDeleted(listAddress, index, obj);
                }
                , (index, obj) =>
                {
                    OnPostDeleted(listAddress, index, obj);
                    OnPostDeleteActionPerformed?.Invoke(listAddress, index, obj);
                });
            _undoStack.RefreshDisplay(listAddress);

            // For example, if lastIndex is 5 and the list now holds 5 items, it is clamped to 4
            // and ".../4" is suggested. If the result is 0, or -1 for an empty list, nothing is
            // suggested.
            int? lastIndex = cutInfo.LastIndex();
            // if lastIndex == count -> make it count - 1
            // if lastIndex !(<= 0), set in the address and suggestselect that (which we should not set elsewhere in that case)
            if (lastIndex != null)
            {
                if (lastIndex >= list.Count)
                {
                    lastIndex = list.Count - 1;
                }

                // if we are removing an element from a list, select the element above and not the removed element
                if (lastIndex > 0)
                {
                    List<string> newListAddress = new List<string>(listAddress);
                    newListAddress.Add(lastIndex.ToString());
                    Debug.Log("List is now " + list.Count + " long. Suggested select address " +
                              newListAddress.ToStringList());
                    ActionSuggestsSelect(newListAddress,
                        FocusHandler.FocusState.Highlight |
                        FocusHandler.FocusState.Scroll);
                }
            }
        }

        /// <summary>
        /// This is the mirror of DoCutFromList; after the insert, the element at the paste info's
        /// last index is always suggested for selection.
        /// </summary>
        protected void DoInsertIntoList(Undo.UndoStack undoStack, List<string> listAddress, CopyInfo pasteInfo)
        {
            ProcedureManagerState pvs = SynergyStateManager.GetSingleton<ProcedureManagerState>();
            ProcedureViewer viewer = pvs.CurrentProcedureViewer;
            IList list = (IList)undoStack.GetObjectFromAddress(listAddress);
            pasteInfo.DoInsert(list, viewer.GetProcedurePlayer(), viewer.State,
                (index, obj) =>
                {
                    OnPreInsertActionPerformed?.Invoke(this, listAddress, index, obj);
                    OnPreInserted(listAddress, index, obj);
                }
                , (index, obj) =>
                {
                    OnPostInserted(listAddress, index, obj);
                    OnPostInsertActionPerformed?.Invoke(this, listAddress, index, obj);
                });
            _undoStack.RefreshDisplay(listAddress);
            List<string> newAddress = new List<string>(listAddress);
            newAddress.Add(pasteInfo.LastIndexAsString());
            ActionSuggestsSelect(newAddress,
                FocusHandler.FocusState.Highlight | FocusHandler.FocusState.Scroll);
        }

        /// <summary>
        /// Strings become "", and value types get their default through Activator (an int gives 0).
        /// Other types need a public parameterless constructor, otherwise an error is logged and
        /// null returned.
        /// </summary>
        public static object CreateObjectOfType(System.Type type)
        {
            if (type == typeof(string))
                return "";

            // Value types are created through Activator and get their default value.
            if (type.IsValueType)
            {
                return System.Activator.CreateInstance(type);
            }
            var constructor = type.GetConstructor(new System.Type[0]);
            if (constructor == null)
            {
                Debug.LogError(" No default constructor found for type " + type.Name);
                return null;
            }

            Debug.Log("Calling default constructor for " + type);
            return constructor.Invoke(new object[]{});
        }

        /// <summary>
        /// Returns false for a null tracker (the address stays null) or a null list value (the
        /// address is already set).
        /// </summary>
        protected bool CheckListForManipulation(TypeInstanceTracker list, out List<string> address)
        {
            address = null;
            if (list == null)
            {
                Debug.LogError("Can not manipulate null list");
                return false;
            }

            address = list.GetUndoIdChain();

            if (list.Value == null)
            {
                Debug.LogError("Can not manipulate null list value");
                return false;
            }

            return true;
        }
    }
}
