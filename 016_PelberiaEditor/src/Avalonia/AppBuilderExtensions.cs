/*
 * Hooks a post-setup step into the Avalonia builder. It tells the application its UI is loaded
 * and, separately, polls every 500 ms on the UI scheduler until the main window is active. It then
 * runs the background update check once, unless disabled by a SkipUpdate app setting or by that
 * text in the entry assembly's path.
 */
using System;
using System.Configuration;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Avalonia;
using SparkleNetCore;
using Pelberia.Editor.Services.Interfaces;
using RxApp = ReactiveUI.RxApp;

namespace Pelberia.Editor.Avalonia
{
    public static class AppBuilderExtensions
    {
        internal static AppBuilder DeferredInitialization(this AppBuilder builder, AvaloniaAppCommon application)
        {
            return builder.AfterSetup(_ =>
            {
                // The update check is deferred until the main window is active to improve user experience
                Observable.Interval(TimeSpan.FromMilliseconds(500))
                    .ObserveOn(RxApp.MainThreadScheduler)
                    .Where(_ => Application.Current?.MainWindow()?.IsActive ?? false)
                    .Take(1)
                    .Subscribe(_ =>
                    {
                        if (!SkipUpdate())
                        {
                            InitSparkleUpdate(application.PlatformImpl);
                        }
                    });

                // Runs synchronously inside the setup callback, so it happens before the first
                // poll tick, which is 500 ms away.
                application.OnUILoaded();
            });
        }

        private static bool SkipUpdate()
        {
            if (ConfigurationManager.AppSettings["SkipUpdate"]?.ToLowerInvariant() == "true")
            {
                return true;
            }

            // Matches anywhere in the full path and ignores case, so an install folder named
            // skipupdate also disables updates.
            if (System.Reflection.Assembly.GetEntryAssembly()?.Location.Contains("SkipUpdate", StringComparison.OrdinalIgnoreCase) ?? false)
            {
                return true;
            }

            return false;
        }

        private static void InitSparkleUpdate(IApplication app)
        {
            SparkleSupport.Init(false);
            app.CheckForUpdatesInBackground();
        }
    }
}
