/*
 * Mouse callbacks have empty default bodies, so an implementer overrides only the ones it needs
 * but must supply SupportsRightClick.
 */
namespace Pelberia.Client.Skia.Interfaces;

public interface IMouseInteractive
{
    bool SupportsRightClick { get; }

    public void MouseMove(MouseEventData eventData) { }
    public void MouseDown(MouseEventData eventData) { }
    public void MouseDoubleClick(MouseEventData eventData) { }
    public void MouseUp(MouseEventData eventData) { }
    public void MouseLeave(MouseEventData eventData) { }

    public void MouseScroll(int deltaX, int deltaY, MouseEventData eventData) { }
}
