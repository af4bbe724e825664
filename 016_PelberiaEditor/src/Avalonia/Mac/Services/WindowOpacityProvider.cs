/*
 * Sets an Avalonia window's macOS alpha by briefly pointing a managed NSWindow wrapper at the
 * window's native handle, making it non-opaque and applying the alpha.
 */
using System.Runtime.InteropServices;
using Avalonia.Controls;
using Avalonia.Platform;
using Pelberia.Editor.Infrastructure.Interfaces;
using AppKit;
using Foundation;
using ObjCRuntime;

namespace Pelberia.Editor.Avalonia.Mac.Services;

public class WindowOpacityProvider : IWindowOpacityProvider
{
	public void SetWindowOpacity(object window, double alpha)
	{
		if (window is not Window w) return;

		var platformHandle = w.TryGetPlatformHandle();

		if (platformHandle == null)
			return;

		using (NSWindow nswindow = new NSWindow())
		{
			// The wrapper's own handle is restored before disposal, so disposing it releases the
			// wrapper's object rather than the Avalonia window.
			var o = nswindow.Handle;
			nswindow.Handle = (NativeHandle)platformHandle.Handle;

			nswindow.IsOpaque = false;
			nswindow.AlphaValue = (NFloat)alpha;

			nswindow.Handle = o;
		}
	}

}
