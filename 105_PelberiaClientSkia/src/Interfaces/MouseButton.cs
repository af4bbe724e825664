/*
 * Mouse buttons an event can name, with None for no button.
 */
namespace Pelberia.Client.Skia.Interfaces;

public enum MouseButton
{
    Left,
    Right,
    None,
    Middle
}
