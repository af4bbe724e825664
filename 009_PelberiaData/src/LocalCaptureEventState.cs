using LanvaLix.Editor;

namespace Pelberia.Data;

/// <summary>
/// Client state of a locally captured event.
/// </summary>
public class LocalCaptureEventState : ModelState<LocalCaptureEvent>
{
    public LocalCaptureEventState(LocalCaptureEvent data) : base(data)
    {
    }
}
