/*
 * Ties the host window's fullscreen state to the player's view mode. Entering FullScreen or
 * FullScreenTheater snapshots the window's state, decorations, resizability, topmost flag, bounds
 * and border into a WindowCondition, then makes the window fullscreen. Leaving those modes
 * restores the window from that snapshot and clears it. A WindowState subscription maps fullscreen
 * exits made through the window back to a non-fullscreen view mode. While a snapshot exists, the
 * Activated and Deactivated handlers reapply Topmost. Closing the window runs the detach logic.
 */
using System;
using System.Drawing;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Xaml.Interactivity;
using ReactiveUI;
using Serilog;
using Pelberia.Client;
using Pelberia.Editor.Services;
using Pelberia.Editor.View.Dialogs;
using PixelPoint = Avalonia.PixelPoint;
using Rect = Avalonia.Rect;
using WindowBase = Pelberia.Editor.View.Dialogs.WindowBase;

namespace Pelberia.Editor.View.Behaviors;

public class MaximizesOnFullscreenBehavior : BaseFullscreenBehavior<WindowBase>
{
	/// <summary>
	/// Lets a window manage fullscreen even when the player is not docked. It also makes a
	/// fullscreen entered through the window itself take a snapshot.
	/// </summary>
	public static readonly AvaloniaProperty IsStandalonePlayerHostProperty =
		AvaloniaProperty.Register<MaximizesOnFullscreenBehavior, bool>("IsStandalonePlayerHost", false);

	/// <summary>
	/// Non-null while a restore is pending, from snapshot until restore or reset.
	/// </summary>
	private WindowCondition? _beforeFullscreen;

	private CompositeDisposable _subscriptions = new CompositeDisposable();

	public bool IsStandalonePlayerHost
	{
		get => (bool)GetValue(IsStandalonePlayerHostProperty)!;
		set => SetValue(IsStandalonePlayerHostProperty, value);
	}

	protected override void OnAttached()
	{
		base.OnAttached();
		AssociatedObject!.Activated += AssociatedObject_Activated;
		AssociatedObject!.Deactivated += AssociatedObject_Deactivated;
		AssociatedObject!.Closed += AssociatedObject_Closed;
		// Skip(1) drops the value WhenAnyValue emits on subscription, so only real state changes
		// reach the handler.
		AssociatedObject
			.WhenAnyValue(w => w.WindowState)
			.Skip(1)
			.Subscribe(OnWindowStateChanged)
			.DisposeWith(_subscriptions);
	}

	private void OnWindowStateChanged(WindowState newWindowState)
	{
		// Leaving fullscreen through the window itself (for example an OS gesture) maps the view
		// mode back: FullScreenTheater becomes Theater, any other mode becomes Default.
		if (newWindowState != WindowState.FullScreen)
		{
			AppViewMode viewMode = PlayerPlacement.ViewMode == AppViewMode.FullScreenTheater
				? AppViewMode.Theater 
				: AppViewMode.Default;
			// The mode is rewritten only while it is still a fullscreen mode; an already
			// non-fullscreen mode is left alone.
			if (IsWindowFullscreenMode(PlayerPlacement.ViewMode))
				PlayerPlacement.SetViewMode(viewMode);
			return;
		}

		// The null check keeps an existing snapshot, such as one taken by GoFullscreen, from being
		// overwritten with fullscreen settings.
		if(IsStandalonePlayerHost && _beforeFullscreen == null)
			PushBeforeFullscreen();
	}

	protected override void OnDetaching()
	{
		base.OnDetaching();
		AssociatedObject!.Activated -= AssociatedObject_Activated;
		AssociatedObject!.Deactivated -= AssociatedObject_Deactivated;
		AssociatedObject!.Closed -= AssociatedObject_Closed;
		_subscriptions.Dispose();
	}

	protected override void OnViewModeChanged(object? sender, ViewModeChangedEventArgs args)
	{
		// An undocked player in a non-standalone window leaves the window as it is. Any pending
		// snapshot is dropped, so no later restore happens.
		if (!PlayerPlacement.Position.IsDocked && IsStandalonePlayerHost is false)
		{
			_beforeFullscreen = null;
			return;
		}

		bool oldIsFullscreen = IsWindowFullscreenMode(args.OldViewMode);
		bool isFullscreen = IsWindowFullscreenMode(args.NewViewMode);

		// Only crossings of the fullscreen boundary act; switching between FullScreen and
		// FullScreenTheater changes nothing.
		if (oldIsFullscreen is false && isFullscreen)
			GoFullscreen();
		else if (oldIsFullscreen && isFullscreen is false)
			TryRestorePreviousSettings();
	}

	private static bool IsWindowFullscreenMode(AppViewMode viewMode)
		=> viewMode is AppViewMode.FullScreenTheater or AppViewMode.FullScreen;

	private void GoFullscreen()
	{
		WindowBase? hostWindow = AssociatedObject;

		if (hostWindow == null)
			return;

		// An already fullscreen window takes no new snapshot, so an earlier one stays intact.
		if (hostWindow.WindowState == WindowState.FullScreen)
			return;

		PushBeforeFullscreen();


		// On macOS the state is switched first and decorations, header and border are stripped
		// afterwards, without hiding the window.
		if (hostWindow.IsOsx)
		{
			hostWindow.WindowState = WindowState.FullScreen;
			hostWindow.SystemDecorations = SystemDecorations.None;
			hostWindow.IsHeaderVisible = false;
			hostWindow.BorderThickness = new Thickness(0d);
		}
		else
		{
			bool isMaximized = hostWindow.WindowState == WindowState.Maximized;

			// we need to hide the window whenever we're shifting styles.
			if (isMaximized is false)
				hostWindow.Hide();

			hostWindow.SystemDecorations = SystemDecorations.None;
			hostWindow.BringWindowToFront();
			hostWindow.IsHeaderVisible = false;

			if (isMaximized is false)
				hostWindow.Show();

			// The state is set last, after decorations are removed and the window is visible
			// again.
			hostWindow.WindowState = WindowState.FullScreen;
		}
	}

	private void PushBeforeFullscreen()
	{
		WindowBase? hostWindow = AssociatedObject!;

		if (hostWindow == null)
			return;

		// ToPoint(1) keeps the pixel position numbers unchanged. That position is paired with the
		// window's Bounds size.
		_beforeFullscreen = new WindowCondition
		{
			State = hostWindow.WindowState,
			Style = hostWindow.SystemDecorations,
			ResizeMode = hostWindow.CanResize,
			Topmost = hostWindow.Topmost,
			RestoreBounds = new Rect(hostWindow.Position.ToPoint(1), hostWindow.Bounds.Size),
			BorderThickness = hostWindow.BorderThickness,
		};

		// Storing Normal instead of FullScreen ensures a restore actually leaves fullscreen.
		if (_beforeFullscreen.State == WindowState.FullScreen)
			_beforeFullscreen.State = WindowState.Normal;

	}

	private void TryRestorePreviousSettings()
	{
		WindowBase? hostWindow = AssociatedObject;
		WindowCondition? beforeFullscreen = _beforeFullscreen;

		if (beforeFullscreen is null || hostWindow is null)
			return;


		// The snapshot is cleared before any window property changes, so state-change and
		// activation handlers triggered below see no pending restore.
		_beforeFullscreen = null;
		hostWindow.CanResize = beforeFullscreen.ResizeMode;
		hostWindow.SystemDecorations = beforeFullscreen.Style;
		hostWindow.WindowState = beforeFullscreen.State;
		hostWindow.BorderThickness = beforeFullscreen.BorderThickness;
		hostWindow.IsHeaderVisible = true;

		if (hostWindow.IsOsx)
		{
			// The false step makes the second assignment a real change, ending with the client
			// area extended again.
			hostWindow.ExtendClientAreaToDecorationsHint = false;
			hostWindow.ExtendClientAreaToDecorationsHint = true;

			return;
		}

		try
		{
			// Resize and Move are invoked by name on the platform window. Any exception is logged,
			// and Topmost is still restored afterwards.
			hostWindow.PlatformImpl!
				.InvokePublicInternalMethod("Resize",
					new object[] { beforeFullscreen.RestoreBounds.Size, WindowResizeReason.User });
			hostWindow.PlatformImpl!
				.InvokePublicInternalMethod("Move",
					new object[] { new PixelPoint((int)beforeFullscreen.RestoreBounds.Left, (int)beforeFullscreen.RestoreBounds.Top) });
		}
		catch (Exception e)
		{
			// Only pauses when a debugger is attached; otherwise just the log entry is written.
			if (System.Diagnostics.Debugger.IsAttached)
				System.Diagnostics.Debugger.Break();

			Log.Error(e, "Fullscreen restore error");
		}

		hostWindow.Topmost = beforeFullscreen.Topmost;
	}

	private void AssociatedObject_Deactivated(object? sender, EventArgs? e)
	{
		WindowBase? hostWindow = AssociatedObject;

		// Applies only while a snapshot is pending and not on macOS.
		if (!(_beforeFullscreen is {} beforeFullscreen && hostWindow is not null && hostWindow.IsOsx is false))
			return;

		hostWindow.Topmost = beforeFullscreen.Topmost;
	}

	private void AssociatedObject_Activated(object? sender, EventArgs? e)
	{
		WindowBase? hostWindow = AssociatedObject;

		if (!(_beforeFullscreen is { } beforeFullscreen && hostWindow is not null))
			return;

		hostWindow.Focus();

		if (hostWindow.IsOsx is false)
		{
			// Setting true and then the saved value briefly makes the window topmost, then puts
			// the original flag back.
			hostWindow.Topmost = true;
			hostWindow.Topmost = beforeFullscreen.Topmost;
		}
	}

	/// <summary>
	/// Window settings captured before fullscreen; ResizeMode holds CanResize.
	/// </summary>
	private class WindowCondition
	{
		public WindowState State { get; set; }
		public SystemDecorations Style { get; set; }

		public bool ResizeMode { get; set; }

		public bool Topmost { get; set; }

		public Rect RestoreBounds { get; set; }

		public Thickness BorderThickness { get; set; }
	}

	/// <summary>
	/// Releases the window events and the WindowState subscription when the window closes.
	/// </summary>
	private void AssociatedObject_Closed(object? sender, EventArgs e)
		=> OnDetaching();

}
