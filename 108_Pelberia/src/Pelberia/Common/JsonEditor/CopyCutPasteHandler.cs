/*
 * Drives copy, cut and paste in the JSON editor through undo-stack actions, and defines two
 * attributes carrying a numeric range with a step and a sort order. A copy stores the copied JSON
 * and its type in private fields and writes a unique tag to the system clipboard. Paste compares
 * the clipboard with that tag: on a match it reuses the stored copy, otherwise it parses the
 * clipboard text as JSON for the target. Cut is a copy followed by a delete action for list
 * copies. Target references are routed to a separate handler at every stage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Pelberia.Common.Procedures;
using Synergy.StateManager;
using TMPro;
using UnityEngine;
using BelvoTo.UnityUtil;

namespace Pelberia.Common.JsonEditor
{
    /// <summary>
    /// Holds a minimum, maximum and step for a float value; the field initialisers are always
    /// overwritten because the only constructor assigns all three.
    /// </summary>
    public class RangeAndChangeAttribute : Attribute
    {
        public float Min
        {
            get { return _min; }
        }

        public float Max
        {
            get { return _max; }
        }

        public float Sensitivity
        {
            get { return _sensitivity; }
        }

        private float _min = 0;

        private float _max = 1;

        private float _sensitivity = 0.01f;

        public RangeAndChangeAttribute(float min,float max, float sensitivity = 0)
        {
            // A sensitivity of zero means a tenth of the range, for example min 0 and max 5 give a
            // step of 0.5.
            if(sensitivity == 0)
            {
                sensitivity = (max - min) * 0.1f;
            }
            _min = min;
            _max = max;
            _sensitivity = sensitivity;
        }
    }

    public class SortOrderAttribute : Attribute
    {
        public int Order;

        public SortOrderAttribute(int order)
        {
            Order = order;
        }
    }
    
    /// <summary>
    /// Copy state lives across calls: Copy or Cut fills _copiedType, _lastCopiedJson, _listCopy and
    /// _copyTag, and Paste reads them, so a paste only reuses them while the clipboard still holds
    /// _copyTag.
    /// </summary>
    public class CopyCutPasteHandler
    {
        private Type _copiedType;

        private string _lastCopiedJson;

        private bool _listCopy = false;

        private int _copyIndex = 1;

        /// <summary>
        /// Unique text written to the system clipboard by RememberCopy; Paste compares the
        /// clipboard against it to decide whether the clipboard still holds this handler's copy.
        /// </summary>
        private string _copyTag;
        
        private readonly TargetReferenceCopyCutPasteHandler _targetReferenceHandler = new TargetReferenceCopyCutPasteHandler();

        public void Copy(TypeInstanceTracker tracker)
        {
            if(!ValidateTracker(tracker))
            {
                return;
            }
            
            TryCopyTracker(tracker);
        }

        public void Cut(TypeInstanceTracker tracker)
        {
            if(!ValidateTracker(tracker))
            {
                return;
            }
            
            TryCopyTracker(tracker);

            // If the target-reference handler performs the cut itself, the generic list delete
            // below is skipped.
            if (_targetReferenceHandler.HandleCut(tracker, _copiedType, tracker.Window))
            {
                return;
            }

            // _listCopy is false when TryCopyTracker stopped early because an input field had
            // focus (Clear resets it), so no delete happens in that case.
            if (_listCopy)
            {
                DeleteActionRecord action = new DeleteActionRecord(tracker.Parent, _lastCopiedJson);
                tracker.Window.UndoStack.RecordAndPerformAction(action);

                if (_targetReferenceHandler.HasAssociatedData)
                {
                    _targetReferenceHandler.DeleteAssociatedData(tracker, tracker.Window);
                }
            }
        }

        public void Paste(TypeInstanceTracker tracker, bool asSibling = false)
        {
            if (!ValidateTracker(tracker))
            {
                return;
            }
            
            var trackerForContent = tracker; // Used to check what type it is.
                // Target references may need the paste target moved: as a sibling it goes up to
                // the parent, then the reference handler may pick a more suitable tracker.
                if (_copiedType != null && _targetReferenceHandler.AppliesTo(_copiedType))
                {
                    if (asSibling && _copiedType == typeof(TargetReference))
                    {
                        var parent = tracker.Parent ?? tracker;
                        trackerForContent = parent;
                        tracker = parent; // Move the tracker up a level.
                    }

                    var promoted =
                        _targetReferenceHandler.PromoteTargetTracker(_copiedType, tracker);
                    if (promoted != null)
                    {
                        tracker = promoted;
                    }
                }
                else
                {
                    // Other copied types can redirect the paste from a container into its child
                    // list, for example a Step pasted on a StepGroup goes into its Steps.
                    tracker = PromoteGenericTracker(_copiedType, tracker);
                }

            var player = SynergyStateManager.GetSingleton<ProcedureManagerState>().CurrentProcedureViewer.GetProcedurePlayer();
            
            var trackerIsList = tracker.Prefab.IsList;
            var trackerParentIsList = tracker.Parent?.Prefab.IsList ?? false;
            
            
            // The destination list is the tracker itself when it is a list, otherwise its parent.
            var toList = trackerIsList ? tracker : tracker.Parent;
            int toIndex = -1;
            
            if (toList?.NestedTrackers != null)
            {
                // Pasting on a list appends at its end; pasting on an element inserts just after
                // it, so an element at index 2 gives toIndex 3.
                toIndex = trackerIsList ? toList.NestedTrackers.Count : toList.NestedTrackers.IndexOf(tracker) + 1;
            }

            // Inserts into toList when the tracker or its parent is a list and the type fits the
            // list's child type, otherwise replaces the tracker's value; each success goes through
            // the undo stack.
            void TryRecordAndPerformAction(object parsedObject, Type copiedType)
            {
                if ((trackerParentIsList || trackerIsList))
                {
                    if (toList?.TypeInfo?.ChildType != null && toList.TypeInfo.ChildType.IsAssignableFrom(copiedType))
                    {
                        InsertActionRecord action =
                            new InsertActionRecord(toList, copiedType, toIndex, parsedObject);
                        tracker.Window.UndoStack.RecordAndPerformAction(action);
                    }
                    else
                    {
                        Debug.Log(("[CopyCutPasteHandler] Cannot insert copied element in in list."));
                    }

                    return;
                }

                if (tracker.ValueType.IsAssignableFrom(copiedType))
                {
                    SetActionRecord action = new SetActionRecord(tracker, parsedObject);
                    tracker.Window.UndoStack.RecordAndPerformAction(action);
                }
                else
                {
                    Debug.Log(("[CopyCutPasteHandler] Cannot set value on selected element."));
                }

            }
            
            try
            {
                // A matching tag means the clipboard still holds this handler's own copy, so the
                // stored JSON and type are used instead of the clipboard text.
                if (_copyTag == GUIUtility.systemCopyBuffer)
                {
                    if (_listCopy)
                    {
                        if ((trackerIsList || trackerParentIsList))
                        {
                            if (toList == null)
                            {
                                Debug.LogError("Trying to paste list but toList is null");
                                return;
                            }
                            // Returns null when preparation fails, which ends the paste with
                            // nothing inserted.
                            string readyToPaste = CopyInfo.PrepareForPaste(_lastCopiedJson,toIndex, player.IDSet, out var copyInfo, toList);
                            if (readyToPaste == null)
                            {
                                return;
                            }
                            if (toList.TypeInfo?.ChildType!= null && toList.TypeInfo.ChildType.IsAssignableFrom(copyInfo.ObjectType))
                            {
                                if (_targetReferenceHandler.AppliesTo(copyInfo.ObjectType))
                                {
                                    // The reference handler receives BuildAndRecordPasteAction as
                                    // a callback so its inserts are recorded the same way as
                                    // ordinary ones.
                                    _targetReferenceHandler.HandlePaste(copyInfo, trackerForContent, toList, player, BuildAndRecordPasteAction);
                                }
                                else
                                {
                                    bool isFirstAction = true;

                                    BuildAndRecordPasteAction(toList, readyToPaste, ref isFirstAction);
                                }

                            }
                            else
                            {
                                Debug.LogWarning(("Trying to paste type "+copyInfo.ObjectType+" into list of "+toList.TypeInfo.ChildType));
                            }
                        }
                    }
                    else
                    {
                        TryRecordAndPerformAction(
                            JsonHelper.FromJson(_lastCopiedJson, _copiedType, Procedure.GetProcedureDeserializeSettings()),
                            _copiedType);
                    }

                }
                else
                {
                    // The clipboard holds outside text: it is parsed as the parent list's child
                    // type or as the tracker's own value type, and a null parse result ends the
                    // paste.
                    if (trackerParentIsList)
                    {
                        var value = JsonHelper.FromJson(GUIUtility.systemCopyBuffer, tracker.Parent.TypeInfo.ChildType, Procedure.GetProcedureDeserializeSettings());
                        if (value == null)
                        {
                            return;
                        }
                        TryRecordAndPerformAction(
                            value,
                            tracker.Parent.TypeInfo.ChildType);
                    }
                    else
                    {
                        var value = JsonHelper.FromJson(GUIUtility.systemCopyBuffer, tracker.ValueType, Procedure.GetProcedureDeserializeSettings());
                        if (value == null)
                        {
                            return;
                        }
                        TryRecordAndPerformAction(value, tracker.ValueType);
                    }

                    // After an outside paste the stored copy is dropped, while _copyTag is kept.
                    _lastCopiedJson = null;
                    _copiedType = null; //clearing copy as there can only be 1 of these
                }
            }
            catch (Exception e)
            {
                Debug.Log("[CopyCutPasteHandler] Caught issue trying to record action." + e);

            }
        }

        /// <summary>
        /// Returns the child tracker for the list that accepts sourceType, or the unchanged tracker
        /// when no case matches.
        /// </summary>
        private TypeInstanceTracker PromoteGenericTracker(Type sourceType, TypeInstanceTracker tracker)
        {
            switch (tracker.Value)
            {
                case StepGroup sg when sourceType == typeof(Step):
                    return tracker.FindChildNamed(nameof(sg.Steps));
                case Step _ when typeof(Operation).IsAssignableFrom(sourceType):
                    return tracker.FindChildNamed(nameof(Step.Operations));
                case EventConfiguration _ when sourceType == typeof(EventStep):
                    return tracker.FindChildNamed(nameof(EventConfiguration.Steps));
                case EventGroup _ when sourceType == typeof(EventConfiguration):
                    return tracker.FindChildNamed(nameof(EventGroup.Events));
                default:
                    return tracker;
            }
        }
        
        /// <summary>
        /// Invalid actions are ignored; the first valid one is recorded with false and any later
        /// ones with true, and isFirstAction is shared by reference between calls.
        /// </summary>
        private void BuildAndRecordPasteAction(TypeInstanceTracker toList, string readyToPaste, ref bool isFirstAction)
        {
            InsertActionRecord action = new InsertActionRecord(toList, readyToPaste);
            if(action.Valid)
            {
                toList.Window.UndoStack.RecordAndPerformAction(action, !isFirstAction);
                isFirstAction = false;
            }
            
        }

        /// <summary>
        /// Refuses null trackers, trackers marked to prevent editing, and the four content
        /// configuration display types.
        /// </summary>
        private bool ValidateTracker(TypeInstanceTracker tracker)
        {
            if(tracker == null)
            {
                return false;
            }
            
            if(tracker.CustomAttributes.HasPreventEdit)
            {
                return false;
            }
            
            if(tracker.DisplayType == typeof(ContentConfiguration) ||
               tracker.DisplayType == typeof(AudioContentConfiguration) ||
               tracker.DisplayType == typeof(ImageContentConfiguration) ||
               tracker.DisplayType == typeof(VideoContentConfiguration))
            {
                return false;
            }

            return true;
        }


        public void Clear(bool clearSystemCopyBuffer = false)
        {
            if (clearSystemCopyBuffer)
            {
                // Empties the system clipboard, which also means a later Paste no longer matches
                // the old tag.
                GUIUtility.systemCopyBuffer = "";
            }
            _lastCopiedJson = null;
            _copiedType = null;
            _listCopy = false;
            _copyTag = null;
            _targetReferenceHandler.Clear();
        }

        /// <summary>
        /// Always clears the previous copy first; while an input field has focus the system
        /// clipboard is left alone, so text copied in that field remains available, and nothing
        /// else is copied.
        /// </summary>
        private void TryCopyTracker(TypeInstanceTracker tracker)
        {
            if(tracker == null)
            {
                return;
            }
            
            var player = SynergyStateManager.GetSingleton<ProcedureManagerState>().CurrentProcedureViewer;
            
            var inputFied = tracker.Window.Manager.CurrentlySelectedInputField;
            
            bool isFocusedInputField = inputFied != null && inputFied.isFocused;
            
            Clear(!isFocusedInputField);

            if (isFocusedInputField)
            {
                return;
            }
            
            // The target-reference handler can take the whole copy, in which case its type and
            // JSON are stored and treated as a list copy.
            if (_targetReferenceHandler.HandleCopy(tracker, player, out var targetReferenceType, out var lastCopiedJson))
            {
                _copiedType = targetReferenceType;
                _lastCopiedJson = lastCopiedJson;

                RememberCopy();
                _listCopy = true;
                
                return;
            }
            // Check if the tracker is an element of a list.
            if ( tracker.Parent != null && tracker.Parent.TypeInfo.IsList)
            {
                // Copy the element in the list that this tracker tracks.
                var list = tracker.Parent.Value as IList;
                // The element is copied through CopyInfo with a one-entry index list, so it later
                // pastes as a list insert.
                int index = tracker.Parent.NestedTrackers.IndexOf(tracker);

                Debug.Log(("Copying index "+index+" from a list"));

                _copiedType = tracker.Parent.TypeInfo.ChildType;
                _lastCopiedJson = CopyInfo.PrepareForCopyOrCut(list,_copiedType,new List<int>(){index},player);
                RememberCopy();
                _listCopy = true;

            }
            else if(tracker.TypeInfo.IsList)
            {
                var list = tracker.Value as IList;
                // An empty list copies nothing, and the clipboard stays empty after the earlier
                // Clear.
                if (list.Count == 0)
                {
                    return;
                }
                Debug.Log(("Copying all "+list.Count+" indices from a list"));


                _copiedType = tracker.TypeInfo.ChildType;
                List<int> idxs = new List<int>();
                for (int i = 0; i < list.Count; i++)
                {
                    idxs.Add(i);
                }
                _lastCopiedJson = CopyInfo.PrepareForCopyOrCut(list, _copiedType, idxs, player);
                RememberCopy();
                _listCopy = true;
                
            }
            else
            {
                // A value that is neither a list nor a list element is stored as plain JSON, and
                // Paste restores it with a set action.
                _lastCopiedJson = JsonHelper.ToJson(tracker.Value);
                _copiedType = tracker.DisplayType; //type which the copy was generated from
                Debug.Log(("Copying simple type  "+_copiedType));
                RememberCopy();
                _listCopy = false;

            }

            
            
        }

        private void RememberCopy()
        {
            // Combines the type name with a new GUID, so every copy writes a different tag even
            // for the same type.
            _copyTag = "PB Copy Type: "+_copiedType.Name+ " UID " + Guid.NewGuid().ToString();
            GUIUtility.systemCopyBuffer = _copyTag;
        }

    }
}
