/*
 * Payload pairing an edit's transient id with its total duration; both stay settable after
 * construction.
 */
using System;

namespace Pelberia.Editor.Model.Events;

public class TotalDurationChangedEventArgs : EventArgs
{
    public ulong TotalDuration { get; set; }
    public Guid EditTransientId { get; set; }

    public TotalDurationChangedEventArgs(Guid editTId, ulong totalDuration)
    {
        EditTransientId = editTId;
        TotalDuration = totalDuration;
    }
}
