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
}
