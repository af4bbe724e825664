using LanvaLix.Tagging;

namespace Pelberia.Editor.ViewModel.Panels;

/// <summary>
/// A tag appended to a clip, kept for undo and redo of the append. Redo puts a fresh clone in Tag.
/// </summary>
public class EventTagClipTuple
{
    public EventTagClipTuple(EventTag tag, CustomerClipRowBaseViewModel clip)
    {
        Tag = tag;
        Clip = clip;
    }

    public EventTag Tag { get; set; }

    public CustomerClipRowBaseViewModel Clip { get; }
}
