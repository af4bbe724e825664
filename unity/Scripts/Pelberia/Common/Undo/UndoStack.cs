using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Pelberia.Common.JsonEditor;
using Synergy.CsharpUtil.AsyncHelpers;
using UnityEngine;

namespace Pelberia.Common.Undo
{
    /// <summary>
    /// The edit history of one edited object. Each action record is performed as it is recorded; a record chained
    /// to the previous one is undone and redone together with it. CurrentLevel counts the records in effect. The
    /// records address the edited data by field names and list indices from the edited object; the windows hear
    /// each do, undo and redo, the refreshes the records ask for, and the selection a record suggests.
    /// </summary>
    public class UndoStack : IDisposable
    {
        public enum ExecuteMode
        {
            Perform,
            Undo,
            Redo,
        }

        private readonly object _editedObject;
        private readonly AsyncActorBlocker _blocker;
        private readonly List<ActionRecord> _records = new List<ActionRecord>();
        private readonly List<Func<Task>> _asyncPostTasks = new List<Func<Task>>();
        private Task _applyingPostTasks = Task.CompletedTask;
        private int _level;
        private bool _diskChangeIgnored;
        private (ActionRecord record, List<string> address, FocusHandler.FocusState focusState)? _suggestedSelect;

        public event Action<List<string>> OnRefreshDisplay;
        public event Action<ActionRecord> OnPostDoAction;
        public event Action<ActionRecord, bool> OnPostUndoAction;
        public event Action<ActionRecord> OnPreRedoAction;
        public event Action<ActionRecord> OnPostRedoAction;
        public event Action<ActionRecord, List<string>, bool, FocusHandler.FocusState> OnPerformSuggestedSelect;

        /// <summary>Raised once the async post tasks queued so far have run.</summary>
        public event Action OnApplyAsyncPostHook;

        public UndoStack(object editedObject, JsonSerializerSettings deserializeSettings, AsyncActorBlocker blocker)
        {
            _editedObject = editedObject;
            DeserializeSettings = deserializeSettings;
            _blocker = blocker;
        }

        public JsonSerializerSettings DeserializeSettings { get; }

        /// <summary>Whether the last operation was a perform, an undo or a redo (until ClearMode).</summary>
        public ExecuteMode Mode { get; private set; } = ExecuteMode.Perform;

        /// <summary>The number of records in effect.</summary>
        public int CurrentLevel => _level;

        /// <summary>Goes up with every record performed, undone or redone.</summary>
        public long ChangeCounter { get; private set; }

        public bool CanUndo => _level > 0 && !_blocker.IsLocked;

        public bool CanRedo => _level < _records.Count && !_blocker.IsLocked;

        /// <summary>The edited object differs from what was loaded: records are in effect, or a change on disk was ignored.</summary>
        public bool IsDirty => _level > 0 || _diskChangeIgnored;

        /// <summary>There is history: records to undo or to redo.</summary>
        public bool HasContent => _records.Count > 0;

        public void RecordAndPerformAction(ActionRecord record, bool chainToPrevious = false)
        {
            if (record == null || !record.Valid)
            {
                Debug.LogError("UndoStack: not recording invalid action " + record);
                return;
            }

            ClearAllAfterCurrent();
            record.RegisterUndoStack(this);
            record.ChainedToPrevious = chainToPrevious && _level > 0;
            if (record.ChainedToPrevious)
            {
                _records[_level - 1].ChainedToNext = true;
            }

            Mode = ExecuteMode.Perform;
            _suggestedSelect = null;
            record.Do();
            _records.Add(record);
            _level++;
            ChangeCounter++;
            OnPostDoAction?.Invoke(record);
            record.ExtraPostCallback?.Invoke();
            PerformSuggestedSelect(record, true);
            _ = ApplyAccumulatedAsyncPostActions();
        }

        /// <summary>The most recent record in effect, or null.</summary>
        public ActionRecord Peek()
        {
            return _level > 0 ? _records[_level - 1] : null;
        }

        public void UserUndo()
        {
            if (!CanUndo) return;
            Undo();
            _ = ApplyAccumulatedAsyncPostActions();
        }

        public void UserRedo()
        {
            if (!CanRedo) return;
            Redo();
            _ = ApplyAccumulatedAsyncPostActions();
        }

        /// <summary>Undoes the latest record with the ones chained to it; silent leaves the windows' focus as it is.</summary>
        public void Undo(bool silent = false)
        {
            if (_level == 0) return;
            Mode = ExecuteMode.Undo;
            _suggestedSelect = null;
            ActionRecord record;
            do
            {
                record = _records[_level - 1];
                record.Undo();
                _level--;
                ChangeCounter++;
                record.ExtraPostCallback?.Invoke();
            }
            while (record.ChainedToPrevious && _level > 0);

            OnPostUndoAction?.Invoke(record, !silent);
            PerformSuggestedSelect(record, !silent);
        }

        public void Redo()
        {
            if (_level >= _records.Count) return;
            Mode = ExecuteMode.Redo;
            _suggestedSelect = null;
            ActionRecord first = _records[_level];
            OnPreRedoAction?.Invoke(first);
            ActionRecord record;
            do
            {
                record = _records[_level];
                record.Redo();
                _level++;
                ChangeCounter++;
                record.ExtraPostCallback?.Invoke();
            }
            while (record.ChainedToNext && _level < _records.Count);

            OnPostRedoAction?.Invoke(record);
            PerformSuggestedSelect(record, true);
        }

        /// <summary>Undoes single records (chains or not) until the given level is reached.</summary>
        public void SetStackToLevel(int level)
        {
            level = Mathf.Clamp(level, 0, _records.Count);
            Mode = ExecuteMode.Undo;
            while (_level > level)
            {
                ActionRecord record = _records[_level - 1];
                record.Undo();
                _level--;
                ChangeCounter++;
            }
            if (_level > 0) _records[_level - 1].ChainedToNext = false;
        }

        /// <summary>Makes the records above the level one step: they are undone and redone together.</summary>
        public void CollapseAllAbove(int level)
        {
            for (int i = Math.Max(level + 1, 1); i < _level; i++)
            {
                _records[i].ChainedToPrevious = true;
                _records[i - 1].ChainedToNext = true;
            }
        }

        /// <summary>Drops the records that were undone, so they can no longer be redone.</summary>
        public void ClearAllAfterCurrent()
        {
            for (int i = _records.Count - 1; i >= _level; i--)
            {
                _records[i].Dispose();
                _records.RemoveAt(i);
            }
            if (_level > 0) _records[_level - 1].ChainedToNext = false;
        }

        public void ClearMode()
        {
            Mode = ExecuteMode.Perform;
        }

        /// <summary>The file on disk changed and the user kept the edited object: it now differs from the disk.</summary>
        public void MarkAsDiskChangeIgnored()
        {
            _diskChangeIgnored = true;
        }

        /// <summary>Queues work a record left to do in the background (loading content); see ApplyAccumulatedAsyncPostActions.</summary>
        public void AddAsyncPostTask<T>(Func<Task<T>> task)
        {
            _asyncPostTasks.Add(task);
        }

        /// <summary>Runs the queued post tasks, one after the other; completes when they and any run before have finished.</summary>
        public Task ApplyAccumulatedAsyncPostActions()
        {
            if (_asyncPostTasks.Count == 0) return _applyingPostTasks;
            List<Func<Task>> tasks = _asyncPostTasks.ToList();
            _asyncPostTasks.Clear();
            Task previous = _applyingPostTasks;
            _applyingPostTasks = RunPostTasks(previous, tasks);
            return _applyingPostTasks;
        }

        private async Task RunPostTasks(Task previous, List<Func<Task>> tasks)
        {
            await previous;
            foreach (Func<Task> task in tasks)
            {
                try
                {
                    await task();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            OnApplyAsyncPostHook?.Invoke();
        }

        /// <summary>A record's wish for what to select once its operation ends (the last wish wins).</summary>
        public void SuggestSelect(ActionRecord record, List<string> fullAddress, FocusHandler.FocusState focusState)
        {
            _suggestedSelect = (record, fullAddress, focusState);
        }

        /// <summary>Tells the windows to redraw the element at the address (with localId, its child).</summary>
        public void RefreshDisplay(List<string> address, string localId = null)
        {
            OnRefreshDisplay?.Invoke(localId == null ? address : BuildFullAddress(address, localId));
        }

        public static List<string> BuildFullAddress(List<string> address, string localId)
        {
            var fullAddress = new List<string>(address ?? new List<string>());
            fullAddress.Add(localId);
            return fullAddress;
        }

        /// <summary>The object at the address: a public field by its name, a list item by its index, from the edited object.</summary>
        public object GetObjectFromAddress(List<string> address)
        {
            object current = _editedObject;
            foreach (string id in address ?? new List<string>())
            {
                current = GetChild(current, id);
                if (current == null) return null;
            }
            return current;
        }

        /// <summary>
        /// The edited object and each object down the address, then, with localId and includeLocal, the child at
        /// localId. The chain stops at a missing object.
        /// </summary>
        public List<object> GetObjectChain(List<string> address, string localId, bool includeLocal = true)
        {
            var chain = new List<object> { _editedObject };
            object current = _editedObject;
            foreach (string id in address ?? new List<string>())
            {
                current = GetChild(current, id);
                if (current == null) return chain;
                chain.Add(current);
            }
            if (localId != null && includeLocal)
            {
                object child = GetChild(current, localId);
                if (child != null) chain.Add(child);
            }
            return chain;
        }

        public void Dispose()
        {
            foreach (ActionRecord record in _records) record.Dispose();
            _records.Clear();
            _level = 0;
            _asyncPostTasks.Clear();
            OnRefreshDisplay = null;
            OnPostDoAction = null;
            OnPostUndoAction = null;
            OnPreRedoAction = null;
            OnPostRedoAction = null;
            OnPerformSuggestedSelect = null;
            OnApplyAsyncPostHook = null;
        }

        private void PerformSuggestedSelect(ActionRecord lastRecord, bool shouldFocus)
        {
            if (_suggestedSelect is not { } suggestion) return;
            _suggestedSelect = null;
            OnPerformSuggestedSelect?.Invoke(suggestion.record ?? lastRecord, suggestion.address, shouldFocus, suggestion.focusState);
        }

        private static object GetChild(object parent, string id)
        {
            if (parent == null || id == null) return null;
            // A group of fields folded under a heading is its owner's object.
            if (id.StartsWith(TypeInstanceTracker.GroupInFoldableLocalIdPrefix)) return parent;
            FieldInfo field = parent.GetType().GetField(id);
            if (field != null) return field.GetValue(parent);
            PropertyInfo property = parent.GetType().GetProperty(id);
            if (property != null && property.GetIndexParameters().Length == 0) return property.GetValue(parent);
            if (parent is IList list && int.TryParse(id, out int index) && index >= 0 && index < list.Count) return list[index];
            if (parent is IDictionary dictionary && dictionary.Contains(id)) return dictionary[id];
            return null;
        }
    }
}
