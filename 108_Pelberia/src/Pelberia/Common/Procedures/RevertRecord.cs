using System.Collections.Generic;

namespace Pelberia.Common.Procedures
{
    /// <summary>
    /// A container that stores 3 kinds of revert actions associated with an object as its managed:
    ///     When steps are run:
    ///         Cleanup: revert actions executed when the game object is re-configured.
    ///         Rollback: revert actions executed when we need a full rollback back to the configuration state
    ///         StopEdit: revert actions executed when a game object's edit state is switch back to playback
    /// 
    /// This record currently appears in:revert history, keyed by either steps or operations
    /// </summary>
    public class RevertRecord
    {
        /// <summary>
        /// A record of player this revert record is executing on
        /// </summary>
        private ProcedurePlayer _player;

        /// <summary>
        /// Create an emtpy new revert record attached to a given player
        /// </summary>
        public RevertRecord(ProcedurePlayer player)
        {
            _player = player;
        }

        /// <summary>
        /// Actions are appended as they are applied and run in reverse order, so later changes are
        /// undone first.
        /// </summary>
        public List<RevertAction> CleanupActions = new List<RevertAction>();
        public List<RevertAction> RollbackActions = new List<RevertAction>();
        public List<RevertAction> StopEditActions = new List<RevertAction>();

        /// <summary>
        /// Execute revert operations stored in the cleanup list
        /// </summary>
        public void Cleanup()
        {
            // Reverse changes the list in place; it is cleared straight after, so the reversed
            // order is never seen again.
            CleanupActions.Reverse();
            foreach (RevertAction action in CleanupActions) action.Revert(_player);
            CleanupActions.Clear();
        }

        /// <summary>
        /// Execute revert operations on all lists
        /// </summary>
        public void Rollback()
        {
            // The order is edit actions, then rollback actions, then cleanup, so the most recent
            // layer is undone first and all three lists end empty.
            RollbackEdit();
            RollbackActions.Reverse();
            foreach (RevertAction action in RollbackActions) action.Revert(_player);
            RollbackActions.Clear();
            Cleanup();
        }

        /// <summary>
        /// Execute revert operations stored in the stop-edit list
        /// </summary>
        public void RollbackEdit()
        {
            StopEditActions.Reverse();
            foreach (RevertAction action in StopEditActions) action.Revert(_player);
            StopEditActions.Clear();
        }
    }
}
