/*
 * Five alert display modes, with Flash as the default value 0.
 */
namespace Pelberia.Editor.Services;

public enum AlertMode
{
    Flash,
    On,
    Off,
    MaintainUntilCancelled,
    FadeOut
}
