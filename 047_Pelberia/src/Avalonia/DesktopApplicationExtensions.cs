/*
 * Extension methods that reach the classic desktop lifetime of an Avalonia application, or do
 * nothing when the application runs under another lifetime. Each helper casts ApplicationLifetime
 * on every call rather than caching it, so it reflects whatever lifetime is set when it is called.
 * Most helpers return null or skip silently when there is no desktop lifetime, but OnExit throws
 * outside design mode.
 */
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Reactive;
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace Avalonia
{
    public static class DesktopApplicationExtensions
    {
        public static bool IsDesktop(this Application app) => app.AsDesktop() != null;

        public static IClassicDesktopStyleApplicationLifetime? AsDesktop(this Application app) => app.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime;

        public static IDisposable OnStartup(this Application app, Action<ControlledApplicationLifetimeStartupEventArgs> action)
        {
            if (app.ApplicationLifetime is IControlledApplicationLifetime lifetime)
            {
                // Take(1) ends the subscription after the first Startup event, and disposing the
                // returned handle before then cancels the callback.
                return Observable.FromEventPattern<ControlledApplicationLifetimeStartupEventArgs>(
                    lifetime, nameof(IControlledApplicationLifetime.Startup))
                    .Take(1)
                    .Subscribe(e => action(e.EventArgs));
            }

            // Without a controlled lifetime Startup is never raised, so an empty handle is
            // returned and callers can still dispose the result the same way.
            return Disposable.Empty;
        }

        public static Window? MainWindow(this Application app) => app.AsDesktop()?.MainWindow;

        public static IEnumerable<Window>? Windows(this Application app) => app.AsDesktop()?.Windows;

        public static void TrySetMainWindow(this Application app, Window? window)
        {
            if (app.AsDesktop() is { } desktop)
                desktop.MainWindow = window;
        }

        public static void Exit(this Application app, int exitCode = 0)
        {
            if (app.AsDesktop() is IControlledApplicationLifetime desktop)
                desktop.Shutdown(exitCode);
        }

        public static void OnExit(this Application app, EventHandler<ControlledApplicationLifetimeExitEventArgs> action)
        {
            if (app.AsDesktop() is { } appLifetime)
            {
                appLifetime.Exit += action;
            }
            else if (!Design.IsDesignMode)
                throw new Exception("Application is not Initialized properly with IClassicDesktopStyleApplicationLifetime!");
        }
    }
}
