using LanvaLix.Editor;

namespace Pelberia.Data;

/// <summary>
/// Client state of a text overlay.
/// </summary>
public class TextOverlayState : ModelState<TextOverlay>
{
    public TextOverlayState(TextOverlay data) : base(data)
    {
    }
}
