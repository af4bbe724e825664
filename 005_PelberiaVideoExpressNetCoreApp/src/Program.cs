/*
 * Starts the desktop app. It registers the Avalonia file dialog service, and on macOS it prevents
 * App Nap and arranges the deferred Sparkle update check. It then builds the Avalonia app with
 * Win32 composition options, the identity login dialog factory and the macOS global menu, and
 * hands the builder and args to AppBootstrapper.Initialize. Both extension methods only attach
 * AfterSetup callbacks or registrations, so their macOS work runs once Avalonia setup has run.
 */
using System.Runtime.InteropServices;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Controls.Platform;
using ReactiveUI;
using Splat;
using Pelberia.Controls;
using Pelberia.Security.IdentityServer;
using Pelberia.Security.IdentityServer.Mac;
using Pelberia.Security.IdentityServer.Win2;
using Pelberia.VideoExpress.App;
using Pelberia.VideoExpress.App.Views;
using Pelberia.VideoExpress.Model.Interfaces;
using Pelberia.VideoExpress.Services;

namespace Pelberia.VideoExpress.NetCoreApp;

public static class Program
{
    [STAThread]
    public static void Main(string[] args)
    {
        // The locator is initialized before any registration is made against
        // Locator.CurrentMutable.
        ServiceLocator.Initialize();
        ServiceLocator.RegisterSingleton<AvaloniaFileDialogService>(Locator.CurrentMutable);
        ServiceLocator.Register<IFileDialogService, AvaloniaFileDialogService>(Locator.CurrentMutable);

        // This macOS setup runs before the app builder is created, so the IsActive handler from
        // InitializeSparkle is in place before any main window can become active.
        if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
        {
            NativeMacWrapper.PreventAppNap();
            NativeMacWrapper.InitializeSparkle<MainWindow>();
        }

        AppBootstrapper.Initialize(
            AppBuilder.Configure<AvaloniaApp>()
                .UsePlatformDetect()
                .With(new Win32PlatformOptions()
                {
                    // No WinUI composition (Avalonia 11 names the choice of composition modes).
                    CompositionMode = new[] { Win32CompositionMode.RedirectionSurface },
                })
                .InitializeIdentityServer()
                .InitializeNativeMenu(), args);

        // Runs only after AppBootstrapper.Initialize has returned.
        if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
        {
            NativeMacWrapper.CleanupBeforeExit();
        }

    }

    private static AppBuilder InitializeIdentityServer(this AppBuilder builder)
    {
        if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
        {
            // The registered singleton is itself a factory, so each login request gets a new Mac
            // dialog instance.
            ServiceLocator.RegisterSingleton<Func<ILoginModalBrowserDialog>>(
                Locator.CurrentMutable,
                () => () => new IdentityLoginDialogMac());

            // The MonoMac initialization is deferred into AfterSetup, so it happens after
            // Avalonia's own platform setup.
            builder = builder.AfterSetup(_ =>
            {
                // Must be called before NSApplication.Init
                IdentityLoginDialogMac.InitBeforeMonoMacApplicationInit();
                MonoMac.AppKit.NSApplication.Init();
            });
        }
        else
        {
            ServiceLocator.RegisterSingleton<Func<ILoginModalBrowserDialog>>(
                Locator.CurrentMutable,
                () => () => new IdentityLoginDialogWin(1.0));
        }

        return builder;
    }

    /// <summary>
    /// On macOS this installs an application menu whose single item runs a foreground update check.
    /// On other platforms the builder is returned unchanged.
    /// </summary>
    private static AppBuilder InitializeNativeMenu(this AppBuilder builder)
    {
        if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
        {
            return builder.AfterSetup(
                b =>
                {
                    var app = b.Instance!;

                    var globalMenu = new NativeMenu();
                    // Passing false sends checkForUpdates: rather than the background check.
                    globalMenu.Add(new NativeMenuItem("Check for Updates") { Command = ReactiveCommand.Create(() => SparkleMacWrapper.CheckForUpdates(false)) });
                    NativeMenu.SetMenu(app, globalMenu);
                    //There's not always a main window, so we need to set the native menu when it's ready so that it works on the first load.
                    b.Instance.OnStartup(_ => {
                        // The menu is pushed only when the application has a menu and the main
                        // window's platform implementation exposes a top-level native menu
                        // exporter. Otherwise nothing happens.
                        if (NativeMenu.GetMenu(Application.Current!) is { } nativeMenu)
                        if (Application.Current!.MainWindow()?.PlatformImpl is INativeMenuExporterProvider { NativeMenuExporter: ITopLevelNativeMenuExporter exp })
                        {
                            exp.SetNativeMenu(nativeMenu);
                        }
                    });

                })
                .HackFixFirstTimeShowApplicationGlobalMenuBar();
        }

        return builder;
    }
}
