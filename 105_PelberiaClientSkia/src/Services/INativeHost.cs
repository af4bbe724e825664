/*
 * Platform services for a canvas control: it sets the cursor and a tooltip with a show delay,
 * reports keyboard focus, and exposes the native interop layer.
 */
using Pelberia.Client.Skia.Interop;
using Pelberia.Client.Skia.Primitives;

namespace Pelberia.Client.Skia.Services
{
    public interface INativeHost
    {
        void SetCursor(SkiaCursorType cursor);
        void SetToolTip(object view, object value, int showDelay = 400);
        bool IsKeyboardFocusWithin { get; }
        INativeInteropLayer GetNativeInteropLayer();
    }
}
