using System.Collections.Generic;
using LanvaLix.Editor;

namespace Pelberia.Data;

/// <summary>
/// Client state of a clip of an edit, with its tags.
/// </summary>
public class CustomerClipState : ModelState<EditorClip>
{
    public CustomerClipState(EditorClip data) : base(data)
    {
    }

    /// <summary>
    /// Event data of the clip with the values the sports adapters derive from it (names, dates).
    /// </summary>
    public IDictionary<string, object> EventDataCache { get; } = new Dictionary<string, object>();

    /// <summary>A clip's copy keeps the event data its sports adapters cached (game date, period, clock).</summary>
    protected override void CopyClientStateTo(ModelState<EditorClip> clone)
    {
        foreach (var pair in EventDataCache)
            ((CustomerClipState)clone).EventDataCache[pair.Key] = pair.Value;
    }

    /// <summary>
    /// True while the clip is still being cut, so its timings are left as they are.
    /// </summary>
    public bool IsGettingCreated { get; set; }

    /// <summary>
    /// True for a clip bound to a Pelberia sport event; the timeline treats all its incidents as
    /// the one event.
    /// </summary>
    public bool IsPelberiaClip => Data?.CustomerClip?.Event != null;
}
