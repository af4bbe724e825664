/*
 * Payload for a slide duration change on one content item or on a group, carrying the old and new
 * durations as unsigned values.
 */
using System;

namespace Pelberia.Editor.Model.Events;

public class SlideDurationChangedEventArgs:EventArgs
{
    public ulong OldDuration { get; }
    public ulong NewDuration { get; }
    public bool IsGroup { get; }
    public string ContentId { get; }

    /// <summary>
    /// Arguments run content id, group flag, old duration, then new duration.
    /// </summary>
    public SlideDurationChangedEventArgs(string contentId,bool isGroup, ulong oldDuration, ulong newDuration)
    {
        ContentId = contentId;
        IsGroup = isGroup;
        OldDuration = oldDuration;
        NewDuration = newDuration;
    }
}
