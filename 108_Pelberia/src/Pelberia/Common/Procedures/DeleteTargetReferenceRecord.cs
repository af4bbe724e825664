/*
 * Deletes a target reference through the base delete. If the address given at construction still
 * resolves to a tracker, that tracker becomes the currently selected item. Undo keeps the base
 * behaviour.
 */
using System.Collections.Generic;
using Pelberia.Common.JsonEditor;

namespace Pelberia.Common.Procedures
{
    public class DeleteTargetReferenceRecord : DeleteActionRecord
    {
        private readonly List<string> _selectAfterAction;

        public DeleteTargetReferenceRecord(TypeInstanceTracker tracker, List<string> selectAfterAction) : base(tracker)
        {
            this._selectAfterAction = selectAfterAction;
        }

        public override void Do()
        {
            base.Do();
            if (_frame.TryGetTrackerFromAddress(_selectAfterAction, out var tracker, out _, true, true, false))
            {
                _frame.Window.Manager.CurrentlySelectedItem = tracker;
            }
        }
    }
}
