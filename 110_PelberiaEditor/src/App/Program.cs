using System;
using System.IO;
using Avalonia;
using Avalonia.Controls;
using Avalonia.ReactiveUI;
using Splat;
using Velopack;
using Pelberia.Editor.App.Services;
using Pelberia.Editor.Avalonia;
using Pelberia.Editor.Services;

namespace Pelberia.Editor.App;

/// <summary>
/// The start of the editor on Windows and Linux: the Windows application layer with the common
/// Avalonia start (single instance, logging, bootstrapper, root services), then the App.
/// </summary>
internal static class Program
{
    [STAThread]
    private static void Main(string[] args)
    {
        // Velopack's hooks run first (an install or update step ends here); it also sets the
        // locator that the updater's UpdateManager needs.
        VelopackApp.Build().Run();

        // Exception logging starts first so failures during setup are still recorded.
        SimpleExceptionLogger.Initialize();
        Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);

        var appConfig = new AppConfigurationService();
        var application = new ApplicationWindows();
        var editorApp = new AvaloniaAppCommon(application, new CustomAppSchemeService(appConfig), appConfig);

        try
        {
            AppBuilder.Configure<global::Pelberia.Editor.Avalonia.App>()
                .UsePlatformDetect()
                .UseReactiveUI()
                .UseAvaloniaVideoPlayer()
                .AfterPlatformServicesSetup(_ => editorApp.OnStartup(args))
                .AfterSetup(_ => editorApp.OnUILoaded())
                .StartWithClassicDesktopLifetime(args, ShutdownMode.OnMainWindowClose);
        }
        catch (Exception e)
        {
            SimpleExceptionLogger.LogException(e);
            throw;
        }
        finally
        {
            (Locator.Current as IDisposable)?.Dispose();
            editorApp.OnExit();
        }
    }
}
