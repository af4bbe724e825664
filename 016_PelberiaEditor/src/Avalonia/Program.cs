/*
 * Entry point for the macOS build. It sets up crash logging and Cocoa, pins the working directory
 * to the app folder and points ReactiveUI's main-thread scheduler at Avalonia. It then builds the
 * shared app object and runs the desktop lifetime until the main window closes. The app's startup
 * hook runs once platform services exist, deferred initialization runs after setup, and locator
 * disposal and exit run in finally. Native exceptions crossing the Objective-C boundary are logged
 * once setup completes.
 */
using System;
using System.IO;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.ReactiveUI;
using Avalonia.Skia;
using AppKit;
using ObjCRuntime;
using Serilog;
using Splat;
using Pelberia.Client.Communication.Interfaces;
using Pelberia.Editor.Avalonia.Mac.Services;
using Pelberia.Editor.App.Services;
using Pelberia.Editor.Services;
using Pelberia.Editor.Services.Interfaces;
using ReactiveUI;
using Pelberia.Editor.Services.LocalData;
using Pelberia.Client.Security;
using Pelberia.Editor.Avalonia;
using Avalonia.Media;
using Avalonia.Threading;
using CustomAppSchemeService = Pelberia.Editor.Avalonia.Mac.Services.CustomAppSchemeService;

namespace Pelberia.Editor.Avalonia
{
    class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            SimpleExceptionLogger.Initialize();
            InitCocoaFramework();
            // Relative paths then resolve against the app's own folder, not the folder it was
            // launched from.
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            
            SetupReactiveUI();
            // Forcing the update check is the default; -NoForceUpdate, in any letter case, turns
            // it off.
            var forceCheckForUpdates = !args.Any(arg => 
                arg.Equals("-NoForceUpdate", StringComparison.OrdinalIgnoreCase));

            var appConfig = new AppConfigurationService();
            var applicationMac = new ApplicationMac(forceCheckForUpdates);

            var editorApp = new AvaloniaAppCommon(applicationMac, new CustomAppSchemeService(), appConfig);
            
            try
            {
                BuildAvaloniaApp()
                    .AfterPlatformServicesSetup(_ =>
                    {
                        editorApp.OnStartup(args);
                    })
                    .DeferredInitialization(editorApp)
                    .StartWithClassicDesktopLifetime(args, ShutdownMode.OnMainWindowClose);
            }
            catch (Exception e)
            {
                SimpleExceptionLogger.LogException(e);
                // Rethrows with the original stack trace after logging.
                throw;
            }
            finally
            {
                (Locator.Current as IDisposable)?.Dispose();
                // Runs after the dependency locator has been disposed.
                editorApp.OnExit();
            }
        }

        private static AppBuilder BuildAvaloniaApp()
        {
            // The GPU cap is one 3840x2160 frame at 4 bytes per pixel (33,177,600 bytes) times 12,
            // which is 398,131,200 bytes. OpenGL is listed ahead of Metal as a rendering mode.
            return AppBuilder.Configure<App>()
                .UseReactiveUI()
                .UsePlatformDetect()
                .With(new AvaloniaNativePlatformOptions { })
                .UseSkia()
                .UseAvaloniaVideoPlayer()
                .With(new SkiaOptions { MaxGpuResourceSizeBytes = 3840 * 2160 * 4 * 12 })
                .With(new MacOSPlatformOptions()
                {
                    DisableNativeMenus = true
                })
                .With(new AvaloniaNativePlatformOptions()
                {
                    RenderingMode = new[]
                    {
                        AvaloniaNativeRenderingMode.OpenGl,
                        AvaloniaNativeRenderingMode.Metal,
                    },
                })
                .AfterSetup(_ =>
                {
                    SetupObjectiveCExceptionHandlers();
                });
        }

        private static void SetupObjectiveCExceptionHandlers()
        {
            // Logs as fatal and flushes, leaving the runtime's marshaling mode unchanged.
            Runtime.MarshalManagedException += (_, args) =>
            {
                // Handle .NET exceptions that cross native boundaries.
                Log.Logger.Fatal(args.Exception, "Unhandled managed exception.");
                Log.CloseAndFlush();
                return;
            };
            Runtime.MarshalObjectiveCException += (_, args) =>
            {
                // CallStackSymbols may be null, and then the native stack section is logged empty.
                string nativeStack = args.Exception.CallStackSymbols != null
                    ? string.Join(Environment.NewLine, args.Exception.CallStackSymbols)
                    : string.Empty;

                Log.Logger.Fatal(
                    "Application crashed with native exception. {ExceptionName}{NewLine}{ExceptionReason}{NewLine}{NativeStackTrace}",
                    args.Exception.Name,
                    Environment.NewLine,
                    args.Exception.Reason,
                    Environment.NewLine,
                    nativeStack);

                Log.CloseAndFlush();
                return;
            };
        }

        private static void InitCocoaFramework()
        {
            NSApplication.Init();
        }

        private static void SetupReactiveUI()
        {
            // Main calls this before building the app objects, so any work they schedule on
            // RxApp's main thread goes to Avalonia's dispatcher.
            RxApp.MainThreadScheduler = global::Avalonia.ReactiveUI.AvaloniaScheduler.Instance;
        }
    }
}
