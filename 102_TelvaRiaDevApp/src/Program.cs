using System;
using System.Diagnostics;
using System.Reactive;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.ReactiveUI;
using Serilog;
using SparkleNetCore;
using TelvaRia.App;
using TelvaRia.App.Services;
using TelvaRia.App.Services.CrossInstance;
using TelvaRia.AppRuntime;
using TelvaRia.Core.Services;
using Pelberia.Common;
using Pelberia.Common.Security;
using Pelberia.Common.Services;
using Pelberia.Controls;
using Pelberia.Security.IdentityServer;

namespace TelvaRia.DevApp
{
    internal static class Program
    {
        // Initialization code. Don't use any Avalonia, third-party APIs or any
        // SynchronizationContext-reliant code before AppMain is called: things aren't initialized
        // yet and stuff might break.
        [STAThread]
        static void Main(string[] args)
        {
            // Avalonia 11 has no Start<TMainWindow>: the window is made once the app is set up and
            // before its initialization completes, then the desktop lifetime runs it.
            BuildAvaloniaApp()
                .AfterSetup(b => ((IClassicDesktopStyleApplicationLifetime)b.Instance!.ApplicationLifetime!).MainWindow = new MainWindow())
                .StartWithClassicDesktopLifetime(args);

            Process.GetCurrentProcess().Kill();
        }


        public static AppBuilder BuildAvaloniaApp()
        {
            return AppBuilder.Configure<TelvaRia.App.App>()
                .UsePlatformDetectCustom()
                .UseReactiveUI()
                .RegisterAppPlatformServices() //for desktop platforms only
                .RegisterMacOsSpecificServices()
                .InitSomePlatformHacks()
                .TryInitMacUpdates()
                .RegisterAppServices()
                .SetupLogging()
                .SetupTelemetry()
                .SetupGlobalErrorHandlers()
                .SetupContextLaunchHandling()
                .InitBasketballApp();
        }
    }
}
