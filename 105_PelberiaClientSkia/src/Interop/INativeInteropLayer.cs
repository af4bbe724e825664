/*
 * Registers and unregisters native control providers with an interop layer.
 */
namespace Pelberia.Client.Skia.Interop
{
    public interface INativeInteropLayer
    {
        void RegisterControl(INativeControlProvider control);
        void UnregisterControl(INativeControlProvider control);
    }
}
