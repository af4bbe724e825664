/*
 * Receives pointer or key down and up for an action key, for press-and-hold handling.
 */
using Pelberia.Editor.Model.Configuration;

namespace Pelberia.Editor.Services.Interfaces;

public interface IPressAndHoldHotKeyInteraction
{
    void PointerOrKeyDown(ActionKeys trigger);
    void PointerOrKeyUp(ActionKeys trigger);
}
