/*
 * Pub-sub event whose arguments tell whether the history step is an undo, plus a Handled flag
 * subscribers can set.
 */
using System;
using Pelberia.Editor.Infrastructure.Events;

namespace Pelberia.Editor.ViewModel.Events
{
    public class ClipCuttingHistoryEvent:PubSubEvent<HistoryEventArgs>
    {
    }

    public class HistoryEventArgs : EventArgs
    {
        public bool Undo { get; }
        public bool Handled { get; set; }
        public HistoryEventArgs(bool undo)
        {
            Undo = undo;
        }
    }
}
