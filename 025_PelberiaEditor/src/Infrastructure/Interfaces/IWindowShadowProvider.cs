/*
 * Turns a window's shadow on or off; the window is passed as an untyped object.
 */
namespace Pelberia.Editor.Infrastructure.Interfaces
{
    public interface IWindowShadowProvider
    {
        void SetWindowHasShadow(object window, bool hasShadow);
    }
}
