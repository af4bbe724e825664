/*
 * Drives the macOS Dock tile: a REC badge label while recording, and a progress bar drawn over the
 * app icon. The tile's content view is built once on first use, as a 128x128 view holding the icon
 * and a bar, and is reused by later updates.
 */
using Avalonia.Platform;
using Pelberia.Editor.Infrastructure.Interfaces;
using System;
using AppKit;
using CoreGraphics;
using Exception = System.Exception;

namespace Pelberia.Editor.Avalonia.Mac.Services;

public class TaskbarBadgeServiceMac : ITaskbarBadgeService
{
	private NSView? _progressBarView;
	private NSProgressIndicator? _progressBar;

	public void HideTaskBarIconRecordingBadge()
	{
		NSApplication.SharedApplication.DockTile.BadgeLabel = null;
	}

	public void ShowTaskBarIconRecordingBadge()
	{
		NSApplication.SharedApplication.DockTile.BadgeLabel = "REC";
	}

	public void SetTaskBarIconProgress(double value, bool showProgress, bool isIndeterminate)
	{
		if (showProgress)
		{
			if (this._progressBarView == null)
			{
				this._progressBarView = new NSView(new CGRect(0, 0, 128, 128))
				{
					WantsLayer = true,
				};

				NSImage appIcon = NSApplication.SharedApplication.ApplicationIconImage;

				NSImageView imageView = new NSImageView(new CGRect(0, 0, 128, 128))
				{
					Image = appIcon,
				};

				// The bar sits near the bottom of the tile and is inset 10 points on each side: x
				// 10 plus width 108 ends at 118 of 128. Its value range is 0 to 1.
				this._progressBar = new NSProgressIndicator(new CGRect(10, 8, 108, 16))
				{
					Indeterminate = false,
					MinValue = 0.0,
					MaxValue = 1.0,
					Style = NSProgressIndicatorStyle.Bar,
				};

				this._progressBarView.AddSubview(imageView);
				this._progressBarView.AddSubview(this._progressBar);
			}

			this._progressBar.DoubleValue = value;
			this._progressBar.Hidden = false;

			NSApplication.SharedApplication.DockTile.ContentView = this._progressBarView;
		}
		else
		{
			// Only the bar is hidden; the custom content view stays on the tile.
			if (this._progressBar != null)
			{
				this._progressBar.Hidden = true;
			}
		}

		// The Dock tile redraws only when Display is called, so every call ends with it, whether
		// the bar is shown or hidden.
		NSApplication.SharedApplication.DockTile.Display();
	}
}
