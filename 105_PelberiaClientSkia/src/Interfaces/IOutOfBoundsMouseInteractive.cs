/*
 * Contract for receiving mouse-down event data through a single MouseDown method.
 */
namespace Pelberia.Client.Skia.Interfaces;

public interface IOutOfBoundsMouseInteractive
{
    void MouseDown(MouseEventData eventData);
}
