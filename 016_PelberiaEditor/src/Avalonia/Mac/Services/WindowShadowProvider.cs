/*
 * Toggles the native shadow of an Avalonia window by wrapping the NSWindow handle, taken from the
 * macOS top-level platform handle, in a managed NSWindow subclass.
 */
using Avalonia.Controls;
using Avalonia.Platform;
using Pelberia.Editor.Infrastructure.Interfaces;
using AppKit;
using Foundation;
using ObjCRuntime;

namespace Pelberia.Editor.Avalonia.Mac.Services;

public class WindowShadowProvider : IWindowShadowProvider
{
	public void SetWindowHasShadow(object window, bool hasShadow)
	{
		if (window is not Window w) return;

		var platformHandle = w.TryGetPlatformHandle() as IMacOSTopLevelPlatformHandle;

		var handle = platformHandle?.NSWindow;

		// Non-Window objects and windows without a macOS NSWindow handle are left untouched.
		if (handle.HasValue)
		{
			var nswindow = new WrapWindow((NativeHandle)handle.Value);

			nswindow.HasShadow = hasShadow;
		}
	}

	/// <summary>
	/// Exposes NSWindow's handle-taking constructor, so an existing native window is wrapped
	/// instead of a new one being created.
	/// </summary>
	internal class WrapWindow : NSWindow
	{
		public WrapWindow(NativeHandle handle) : base(handle)
		{

		}
	}
}
