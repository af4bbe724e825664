/*
 * Wraps Sparkle update checks, starting a user-facing or background check only when the Sparkle
 * framework is present. It keeps Sparkle's status and update-alert windows floating above other
 * windows through a key-window observer held for the updater's lifetime.
 */
using System;
using AppKit;
using SparkleNetCore;

namespace Pelberia.Editor.Avalonia.Mac.Services;

public sealed class Updater : IDisposable
{
	private readonly NSWindowObserver _windowObserver;

	public Updater(bool forceUpdate)
	{
		ForceUpdate = forceUpdate;

		this._windowObserver = new NSWindowObserver(window =>
		{
			if (window.Identifier is "SUStatus" or "SUUpdateAlert")
			{
				window.Level = NSWindowLevel.Floating;
			}
		});
	}

	public bool ForceUpdate { get; }

	public void CheckForUpdates()
	{
		if (SparkleSupport.IsSparkleFrameworkPresent())
		{
			SparkleSupport.CheckForUpdates(false);
		}
	}

	public void CheckForUpdatesInBackground()
	{
		if (SparkleSupport.IsSparkleFrameworkPresent())
		{
			SparkleSupport.CheckForUpdates(true);
		}
	}

	public void Dispose()
	{
		// Disposing releases the observer that raises those windows.
		this._windowObserver?.Dispose();
	}
}
