/*
 * Extension methods that route every desktop-specific query or action through AsDesktop, which
 * casts the application's lifetime to the classic desktop lifetime and yields null otherwise. Most
 * helpers then return false or null, or do nothing, when the application is not running with that
 * lifetime, while OnExit throws outside the designer. TryActivateMainWindow defers its work to the
 * UI thread, and OnStartup returns a subscription the caller can dispose to cancel a pending
 * startup callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Threading;

// ReSharper disable once CheckNamespace
namespace Avalonia;

public static class DesktopApplicationExtensions
{
	public static bool IsDesktop(this Application app)
	{
		return app.AsDesktop() != null;
	}

	public static IClassicDesktopStyleApplicationLifetime AsDesktop(this Application app)
	{
		return app.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime;
	}

	public static bool IsActiveMainWindow(this Application app)
	{
		// Comparing with true makes a missing lifetime or main window count as not active instead
		// of producing null.
		return app.AsDesktop()?.MainWindow?.IsActive == true;
	}

	public static void TryActivateMainWindow(this Application app)
	{
		// Posting lets this be called from any thread; the main window is looked up when the
		// callback runs, not at call time.
		Dispatcher.UIThread.Post(() =>
		{
			var mainWindow = app.MainWindow();
			if (mainWindow != null)
			{
				mainWindow.Activate();
				//If minimized then restore
				if (mainWindow.WindowState == WindowState.Minimized)
				{
					mainWindow.WindowState = WindowState.Normal;
				}
			}
		});
	}

	public static IDisposable OnStartup(this Application app, Action<ControlledApplicationLifetimeStartupEventArgs>  action)
	{
		if (app.ApplicationLifetime is IControlledApplicationLifetime lifetime)
		{
			// Take(1) ends the subscription after the first Startup event, so the action runs at
			// most once; without a controlled lifetime the action never runs and Disposable.Empty
			// is returned.
			return Observable.FromEventPattern<ControlledApplicationLifetimeStartupEventArgs>(lifetime, nameof(lifetime.Startup))
				.Take(1)
				.Subscribe(e =>
				{
					action(e.EventArgs);
				});
		}

		return Disposable.Empty;
	}

	public static Window MainWindow(this Application app)
	{
		if (app == null)
		{
			return null;
		}
		return app.AsDesktop()?.MainWindow;
	}

	public static IEnumerable<Window> Windows(this Application app)
	{
		// Returns null rather than an empty sequence when the lifetime is not classic desktop, so
		// callers must check before enumerating.
		return app.AsDesktop()?.Windows;
	}

	public static void TrySetMainWindow(this Application app, Window window)
	{
		var classicDesktopApp = app.AsDesktop();

		if (classicDesktopApp != null)
		{
			classicDesktopApp.MainWindow = window;
		}
	}

	public static void Exit(this Application app, int exitCode = 0)
	{
		app.AsDesktop()?.TryShutdown(exitCode);
	}

	public static void OnExit(this Application app, EventHandler<ControlledApplicationLifetimeExitEventArgs> action)
	{
		var classicDesktopApp = app.AsDesktop();
		if (classicDesktopApp != null)
		{
			classicDesktopApp.Exit += action;
			return;
		}

		// In the designer the handler is simply not attached; at run time a missing desktop
		// lifetime is treated as a setup error.
		if (!Avalonia.Controls.Design.IsDesignMode)
		{
			throw new Exception("Application is not Initialized properly with IClassicDesktopStyleApplicationLifetime!");
		}
	}
}
