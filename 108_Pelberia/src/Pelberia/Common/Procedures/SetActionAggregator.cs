using System.Collections.Generic;
using System.Linq;
using Pelberia.Common.JsonEditor;
using Pelberia.Common.Undo;
using BelvoTo.UnityUtil;

namespace Pelberia.Common.Procedures
{
    /// <summary>
    /// Handles aggregation of near identical changes only making the last change become part of the stack, undoing other changes provisionally
    /// </summary>
    public class SetActionAggregator
    {
        /// <summary>
        /// aggregation of near identical changes
        /// </summary>
        private Dictionary<TypeInstanceTracker, (int, string, string)> _aggregatedSetActionsMap = new Dictionary<TypeInstanceTracker, (int, string, string)>();

        /// <summary>
        /// Add a set operation to the aggregation map, where only the last value is important
        /// </summary>
        /// <param name="tracker"></param>
        /// <param name="newValue"></param>
        public void AggregateSetAction(TypeInstanceTracker tracker, object newValue)
        {
            // but we need to remember if a change was already aggregated
            // tuple (number of changes, oldvalue as json, newvalue as json)
            string oldValue = JsonHelper.ToJson(tracker.Value, false);
            // Serialized before any change is applied, so the original value is captured from the
            // first call only; later calls keep that first old value.
            string newValueString = JsonHelper.ToJson(newValue, false);
            if (_aggregatedSetActionsMap.ContainsKey(tracker))
            {
                // change value without provisional undo change
                // use new value of tracker for aggregated action
                (int, string, string) result = _aggregatedSetActionsMap[tracker];
                // Counts every call, since each call is assumed to have pushed one provisional
                // entry onto the undo stack that the rollback must pop.
                result.Item1 = _aggregatedSetActionsMap[tracker].Item1 + 1;
                // Only the newest value is kept, so three rapid edits of one field become a single
                // recorded step from the first old value to the last new value.
                result.Item3 = newValueString;
                _aggregatedSetActionsMap[tracker] = result;
            }
            else
            {
                // create a provision entry
                _aggregatedSetActionsMap.Add(tracker, (1, oldValue, newValueString));
            }
        }

        /// <summary>
        /// Rewind aggregated actions and perform last set action only, provisionally undone changes become part of the stack
        /// </summary>
        public void RollBackAndPerformAggregatedSetActions()
        {
            // Nothing aggregated means nothing to rewind; this also keeps First() below from
            // throwing on an empty map.
            if (_aggregatedSetActionsMap.Count == 0)
            {
                return;
            }

            // All trackers are assumed to share one window's undo stack; the first entry's stack
            // is used for every entry.
            UndoStack undostack = _aggregatedSetActionsMap.First().Key.Window.UndoStack;

            // get all provisional changes
            int nbProvisionalChanges = _aggregatedSetActionsMap.Sum(kvp => kvp.Value.Item1);
            // Example: current level 10, two trackers with 3 and 2 provisional changes, so the
            // stack is rewound to level 5.
            int stackLevel = undostack.CurrentLevel - nbProvisionalChanges;
            undostack.SetStackToLevel(stackLevel);
            for (int a = 0; a < _aggregatedSetActionsMap.Count; a++)
            {
                // Linking the remaining entries to the first makes the whole batch undo as one
                // step.
                bool isChildOfPrevious = a > 0; // every performed action is child of previous action except the first one
                KeyValuePair<TypeInstanceTracker, (int, string, string)> kvp = _aggregatedSetActionsMap.ElementAt(a);
                // set to original value, in case more actions were recorded before
                object oldValue = JsonHelper.FromJson(kvp.Value.Item2, kvp.Key.ValueType, undostack.DeserializeSettings);
                // Restores the original value before recording, so the recorded action's old value
                // is the one from before aggregation.
                kvp.Key.Value = oldValue;
                object newValue = JsonHelper.FromJson(kvp.Value.Item3, kvp.Key.ValueType, undostack.DeserializeSettings);
                kvp.Key.RecordAndPerformSetAction(newValue, isChildOfPrevious);
            }

            // Cleared only after replay, so the next edit starts a new aggregation with a fresh
            // old value.
            _aggregatedSetActionsMap.Clear();
        }
    }
}
