/*
 * Four window states, with Normal as the default value 0.
 */
namespace Pelberia.Editor.Services;

public enum WinState
{
    Normal,
    Minimized,
    Maximized,
    Fullscreen
}
