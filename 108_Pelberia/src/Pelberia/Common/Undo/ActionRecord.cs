using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Pelberia.Common.JsonEditor;
using Pelberia.Common.Procedures;
using Pelberia.Common.Setup;
using UnityEngine;

namespace Pelberia.Common.Undo
{
    /// <summary>
    /// Base for one undoable editor action. Several records can be chained into one undo through
    /// ChainedToPrevious and ChainedToNext.
    /// </summary>
    public abstract class ActionRecord : IDisposable
    {
        /// <summary>
        /// False until a subclass sets _valid, and false again after Invalidate.
        /// </summary>
        public bool Valid => _valid;
        public JsonWindow Window => GetElementWindow();
        public List<string> ElementAddress => GetElementAddress();
        public UndoStack Stack => _undoStack;

        /// <summary>
        /// true if the action created new data structure items on the heap
        /// </summary>
        public bool NewlyAdded { get; set; }
        
        /// <summary>
        /// Returned by the base GetElementWindow. Subclasses that keep their own window override
        /// that method instead.
        /// </summary>
        protected JsonWindow asl;
        public List<string> SelectionAddressBefore;
        public string SelectionFrameBefore;
        public string SelectionWindowBefore;
        public WindowSetup PreviousWindowSetup;
        public bool ChainedToPrevious;
        /// <summary>
        /// If this undo is composed of several action records, then this flag is true unless this record is the last link in the chain of chained together ActionRecords.
        /// </summary>
        public bool ChainedToNext;
        protected UndoStack _undoStack;
        protected bool _valid;

        public Action ExtraPostCallback;

        public void Invalidate()
        {
            _valid = false;
        }

        protected abstract List<string> GetElementAddress();
        
        public ActionRecord()
        {
            // Taken when the record is constructed, so create the record before the action changes
            // the window setup. Requires CommonSetupScript.StaticReference and its ProcedureEditor
            // to exist.
            PreviousWindowSetup = new WindowSetup(CommonSetupScript.StaticReference.ProcedureEditor.CurrentWindowSetup);
        }

        /// <summary>
        /// Must be called before ActionSuggestsSelect, which uses the stack without a null check.
        /// </summary>
        public void RegisterUndoStack(UndoStack undoStack)
        {
            _undoStack = undoStack;
        }

        public virtual void Do()
        {
            Debug.LogError("Unimplemented Do " + ToString());
        }

        public virtual void Redo()
        {
            // Replays Do unless a subclass needs a different redo.
            Do();
        }

        public virtual void Undo()
        {
            Debug.LogError("Unimplemented UnDo " + ToString());
        }

        /// <summary>
        /// localId is either a public field name or a list index. "2" sets parentObject[2], so a
        /// non-field name must parse as an int, and the parent must be an IList with that index or
        /// this throws.
        /// </summary>
        protected static void SetChildFromObject(object parentObject, string localId, object newValue)
        {
            if (parentObject == null)
            {
                Debug.LogError("Setting child on NULL parent " + localId);
                return;
            }

            FieldInfo thisLevelFieldInfo = parentObject.GetType().GetField(localId);
            if (thisLevelFieldInfo == null)
            {
                // The type is List<something> or something[] which has no fields,         
                int listIndex = int.Parse(localId);
                // We manipulate the list directly.
                ((System.Collections.IList) parentObject)[listIndex] = newValue;
            }
            else
            {
                thisLevelFieldInfo.SetValue(parentObject, newValue);
            }
        }

        /// <summary>
        /// In most cases the subject window is the only window on which we work.
        /// The present base implementation is seldom overridden
        /// </summary>
        protected virtual JsonWindow GetElementWindow()
        {
            return asl;
        }

        /// <summary>
        /// When an action record does something to a subject, such anction records should find the corresponding 
        /// TypeInstanceTracker and tell it that is is preferred to be selected after the operation. If the 
        /// ActionRecord is a middle ActionRecord then out should not be selected such that the subject itself 
        /// of the ActionRecord is selected instead.
        ///
        /// Recording that the tracker prefers to be selected is just a suggestion. If the last ActionRecord does not 
        /// make such a suggestion then the subject will be selected when the undo/redo is finished.
        /// </summary>
        /// <param name="fullAddress">The address of the element for which we suggest to select</param>
        /// <param name="focusState">How the suggested element should be focused</param>
        protected void ActionSuggestsSelect(
            List<string> fullAddress,
            FocusHandler.FocusState focusState = FocusHandler.FocusState.Highlight | FocusHandler.FocusState.Scroll)
        {
            // Only a suggestion. If the last record in a chain makes none, the stack selects the
            // subject.
            _undoStack.SuggestSelect(this, fullAddress, focusState);
        }
        
        public override string ToString()
        {
            string s = base.ToString();
            s += " SelWin " + (SelectionWindowBefore ?? "NULL") + " SelFrame " + (SelectionFrameBefore ?? "NULL") +
                 " SelAdr " + SelectionAddressBefore.ToStringList();
            return s;
        }

        protected void SetSelection(TypeInstanceTracker tracker)
        {
            if (tracker == null)
            {
                SelectionAddressBefore = null;
                SelectionWindowBefore = null;
                SelectionFrameBefore = null;
            }
            else
            {
                // Keeps the user's current selection when it is in the same frame as the tracker,
                // and otherwise falls back to the tracker. Frame and window always come from the
                // tracker.
                TypeInstanceTracker trackerForSelect = tracker.Window.Manager.CurrentlySelectedItem;
                if (trackerForSelect == null || trackerForSelect.Frame != tracker.Frame)
                {
                    trackerForSelect = tracker;
                }
                SelectionAddressBefore = trackerForSelect.GetUndoIdChain();
                SelectionFrameBefore = tracker.Frame.FrameID;
                SelectionWindowBefore = tracker.Window.WindowID;
            }
        }

        protected void SetSelection(List<string> address, string frameID, string windowID)
        {
            SelectionAddressBefore = address;
            SelectionFrameBefore = frameID;
            SelectionWindowBefore = windowID;
        }
        
        protected void ClearValidationErrorsCache()
        {
            var viewSync = CommonSetupScript.StaticReference.ProcedureEditor.GetComponent<ProcedureEditViewSync>();
            viewSync.ClearCachedErrors();
            var window = Window;
            if (window != null)
            {
                window.ForceRefresh();
            }
            viewSync.Editor.RefreshHierarchyIfShown();
        }

        protected virtual void ReleaseUnmanagedResources()
        {
            // Nothing to do here in the base  
        }

        protected virtual void Dispose(bool disposing)
        {
            // Runs from both Dispose() and the finalizer, so overrides must not rely on other
            // managed objects still being alive.
            ReleaseUnmanagedResources();
        }

        public void Dispose()
        {
            Dispose(true);
            // Prevents the finalizer from releasing resources a second time after an explicit
            // Dispose.
            GC.SuppressFinalize(this);
        }

        ~ActionRecord()
        {
            Dispose(false);
        }

        /// <summary>
        /// When returning an object from Undo or Redo we must return the object bearing the modified parameter list. In some cases
        /// the method called to create that returned object might need more information which is easiest to record in a more 
        /// complex ActionRecord. So when Undo or Redo needs such an ActionRecord, but happens to call the base ActionRecord, then
        /// this method is called. If a tenrd instance method will return a suitably more advanced ActionRecord. Parameter properties
        /// is copied into the more complex ActionRecord.
        /// </summary>
        /// <returns>null if a derived class cannot be represented as a derived ActionRecord instance</returns>
        public virtual ActionRecord UpgradeToMoreComplex()
        {
            // The base has no richer form, so callers must handle null.
            return null;
        }
    }
}
