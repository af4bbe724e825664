/*
 * Relays did-become-key notifications for any window from the default notification center to the
 * callback given at construction.
 */
using System;
using Foundation;
using AppKit;

namespace Pelberia.Editor.Avalonia.Mac.Services;

public class NSWindowObserver : NSObject
{
	private readonly Action<NSWindow> _didBecomeKeyCallback;

	public NSWindowObserver(Action<NSWindow> didBecomeKeyCallback)
	{
		_didBecomeKeyCallback = didBecomeKeyCallback;

		NSNotificationCenter.DefaultCenter.AddObserver(
			NSWindow.DidBecomeKeyNotification,
			WindowDidBecomeKey,
			null);
	}

	private void WindowDidBecomeKey(NSNotification notification)
	{
		// Notifications whose object is not an NSWindow are ignored.
		if (notification.Object is NSWindow window)
		{
			_didBecomeKeyCallback(window);
		}
	}
}
