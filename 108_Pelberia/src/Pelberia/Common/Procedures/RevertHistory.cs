using System.Collections.Generic;

namespace Pelberia.Common.Procedures
{
    /// <summary>
    /// Class for storing revert records for operations and steps, and then accessing them later once,
    /// for example, a step is changed back to its edit version.
    /// </summary>
    public class RevertHistory
    {
        /// <summary>
        /// The procedure player supplying library objects
        /// </summary>
        private ProcedurePlayer _player;

        public RevertHistory(ProcedurePlayer player)
        {
            _player = player;
        }

        /// <summary>
        /// Revert records connected to configurations
        /// </summary>
        private Dictionary<ConfigurationAction, RevertRecord> _actions = new Dictionary<ConfigurationAction, RevertRecord>();

        /// <summary>
        /// Revert records connected to operations
        /// </summary>
        private Dictionary<Operation, RevertRecord> _operations = new Dictionary<Operation, RevertRecord>();

        /// <summary>
        /// Revert records connected to steps
        /// </summary>
        private Dictionary<Step, RevertRecord> _steps = new Dictionary<Step, RevertRecord>();

        /// <summary>
        /// Each lookup creates an empty record by default; pass create as false to probe without
        /// adding an entry, and get null when none exists.
        /// </summary>
        public RevertRecord GetStepRecord(Step step, bool create = true) => GetSomeRecord(step, _steps, create);
        public RevertRecord GetOperationRecord(Operation operation, bool create = true) => GetSomeRecord(operation, _operations, create);
        public RevertRecord GetActionRecord(ConfigurationAction action, bool create = true) => GetSomeRecord(action, _actions, create);

        /// <summary>
        /// Get the revert record from the provided dict, given a key, or create one if it's not there and 'create' is true
        /// </summary>
        private RevertRecord GetSomeRecord<T>(T item, Dictionary<T, RevertRecord> dict, bool create)
        {
            // Keys match by the dictionary's default equality, so one step, operation or action
            // always maps to a single shared record.
            RevertRecord record;
            if (!dict.TryGetValue(item, out record))
            {
                if (create)
                {
                    record = new RevertRecord(_player);
                    // The new record is stored before it is returned, so later lookups return this
                    // same instance and the actions added to it.
                    dict[item] = record;
                }
                else return null;
            }
            return record;
        }

        /// <summary>
        /// Clear the histories out
        /// </summary>
        public void Clear()
        {
            // Records are dropped without running their actions, so anything not yet reverted
            // stays applied.
            _steps.Clear();
            _operations.Clear();
            _actions.Clear();
        }
    }
}
