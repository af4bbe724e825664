/*
 * Sets a window's opacity from an alpha value; the window is passed as an untyped object.
 */
namespace Pelberia.Editor.Infrastructure.Interfaces
{
    public interface IWindowOpacityProvider
    {
        void SetWindowOpacity(object window, double alpha);
    }
}
