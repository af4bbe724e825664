/*
 * Exposes an existing native window handle as an AppKit NSWindow.
 */
using AppKit;
using ObjCRuntime;

namespace Pelberia.Editor.Avalonia.Mac.Services;

internal class WrapWindow : NSWindow
{
    public WrapWindow(NativeHandle handle) : base(handle)
    {
    }
}
