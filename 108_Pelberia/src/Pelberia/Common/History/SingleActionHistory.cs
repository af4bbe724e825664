/*
 * Keeps at most one undo action: each Snapshot replaces any stored action, and Undo runs it once
 * and forgets it. CanUndo and CanClear always move together and raise ReactiveUI change
 * notifications only when their value actually changes.
 */
using ReactiveUI;
using System;
using Splat;

namespace Pelberia.Common.History
{
    /// <seealso cref="ReactiveObject" />
    /// <seealso cref="ISingleActionHistory" />
    public class SingleActionHistory : ReactiveObject, ISingleActionHistory
    {
        #region Fields
        private Boolean _canUndo;

        private Boolean _canClear;

        private Action _undo;
        #endregion

        public Boolean CanClear
        {
            get
            {
                return _canClear;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _canClear, value);
            }
        }

        public Boolean CanUndo
        {
            get
            {
                return _canUndo;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _canUndo, value);
            }
        }

        public void Clear()
        {
            _undo = null;
            CanUndo = false;
            CanClear = false;
        }

        public void Snapshot(Action undoAction)
        {
            if (undoAction == null) throw new ArgumentNullException(nameof(undoAction));

            _undo = undoAction;
            CanUndo = true;
            CanClear = true;
        }

        public void Undo()
        {
            if (_undo == null) return;

            // If the action throws, it stays stored and both flags stay true, so Undo can be
            // called again.
            _undo();
            _undo = null;

            CanUndo = false;
            CanClear = false;
        }

        public void Dispose()
        {
            // Drops the action but leaves both flags as they are.
            _undo = null;
        }
    }
}
