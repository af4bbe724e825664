/*
 * Sets up the Avalonia desktop app: it registers services, view models and views with the Splat
 * locator, picks the first window at startup, and cleans up at exit. The framework first calls
 * Initialize for styles, then RegisterServices, then OnFrameworkInitializationCompleted. Only the
 * classic desktop lifetime is accepted, and the same lifetime's Exit event later drives
 * OnApplicationExit. At exit the log is flushed with a time limit, the locator is disposed if it
 * supports that, and on macOS the process is killed.
 */
namespace Pelberia.VideoExpress.App;

using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Input.Platform;
using ReactiveUI;
using Serilog;
using Splat;
using Pelberia.Common.Security;
using Pelberia.Common.Services;
using Pelberia.Security.IdentityServer;
using Pelberia.VideoExpress.App.Views;
using Pelberia.VideoExpress.Core.ViewModels;
using Pelberia.VideoExpress.Model.Interfaces;
using Pelberia.VideoExpress.Model.Services;
using Pelberia.VideoExpress.Services;

public partial class AvaloniaApp : Application
{
    /// <summary>
    /// Caps how long exit blocks on flushing the log; the timeout message prints its TotalSeconds,
    /// so with one second it reads "1 seconds".
    /// </summary>
    private static readonly TimeSpan CloseAndFlushLogTimeout = TimeSpan.FromSeconds(1);

    /// <summary>
    /// The app's resources and styles (the App.xaml content, built in code by PopulateStyles).
    /// </summary>
    public override void Initialize() => PopulateStyles(null, this);

    /// <summary>
    /// Runs after RegisterServices, so the MainWindow lookup below can resolve from the locator.
    /// Any other lifetime throws before the base call is reached.
    /// </summary>
    public override void OnFrameworkInitializationCompleted()
    {
        if (this.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            // Shown only outside a debugger, on macOS, when the base directory does not start with
            // "/Applications". For example, a bundle run from a downloads folder fails the prefix
            // test. The comparison is case-sensitive, so "/applications" would also fail it.
            if (!Debugger.IsAttached && RuntimeInformation.IsOSPlatform(OSPlatform.OSX) &&
                !AppDomain.CurrentDomain.BaseDirectory.StartsWith("/Applications", StringComparison.InvariantCulture))
            {
                desktop.MainWindow = new MoveToApplicationsWindow();
            }

            // ??= keeps the move window when one was set, so MainWindow is resolved from the
            // locator only when no move window was created.
            desktop.MainWindow ??= Locator.Current.GetService<MainWindow>();
            // The exit handler is hooked only in the desktop branch, the only branch that returns
            // normally.
            desktop.Exit += this.OnApplicationExit;
        }
        else
        {
            throw new NotSupportedException($"{this.ApplicationLifetime} is not supported.");
        }

        base.OnFrameworkInitializationCompleted();
    }

    public override void RegisterServices()
    {
        // The base registrations run first, so everything below is added after them.
        base.RegisterServices();

        ServiceLocator.Register<IIdentityServerConfiguration, IdentityServerConfiguration>(Locator.CurrentMutable);
        ServiceLocator.Register<IIdentityServerNotifications, IdentityServerNotifications>(Locator.CurrentMutable);
        ServiceLocator.Register<ITokenProvider, IsolatedStorageTokenProvider>(Locator.CurrentMutable);
        // The desktop system service: no suspend or resume events on these platforms.
        ServiceLocator.Register<ISystemService, Pelberia.Baseball.NetCoreApp.NetCoreAppSystemService>(Locator.CurrentMutable);
        ServiceLocator.RegisterSingleton<IdentityServerService>(Locator.CurrentMutable);
        ServiceLocator.RegisterSingleton<UserPreferencesService>(Locator.CurrentMutable);
        // BrowserLoginDialogIdentityServerService is registered here under its own type and again
        // under IAuthenticationService on the next line.
        ServiceLocator.RegisterSingleton<BrowserLoginDialogIdentityServerService>(Locator.CurrentMutable);
        ServiceLocator.Register<IAuthenticationService, BrowserLoginDialogIdentityServerService>(Locator.CurrentMutable);
        ServiceLocator.Register<IUserPreferencesService, UserPreferencesService>(Locator.CurrentMutable);
        ServiceLocator.RegisterSingleton<MainWindow>(Locator.CurrentMutable);
        ServiceLocator.Register<IFileSystemService, FileSystemService>(Locator.CurrentMutable);
        // The main window's clipboard (Avalonia 11 keeps it on the top level), so ClipboardService
        // sees the same clipboard for the whole run.
        Locator.CurrentMutable.Register<IClipboard>(() => Locator.Current.GetService<MainWindow>()!.Clipboard);
        // ClipboardService can resolve IClipboard through the factory registered just above. That
        // factory runs on each lookup and reads the clipboard from the MainWindow returned at that
        // moment. The ! means a missing MainWindow fails with a null reference.
        ServiceLocator.Register<IClipboardService, ClipboardService>(Locator.CurrentMutable);
        ServiceLocator.Register<IAppWindowManager, AppWindowManager>(Locator.CurrentMutable);
        ServiceLocator.Register<INotificationService, NotificationService>(Locator.CurrentMutable);
        ServiceLocator.Register<INotificationServiceEx, NotificationService>(Locator.CurrentMutable);
        ServiceLocator.Register<ICameraAngleServiceFactory, CameraAngleServiceFactory>(Locator.CurrentMutable);

        RegisterViewModels();
        RegisterViews();
    }

    /// <summary>
    /// One class is registered under several service types. MainViewModel is listed as itself, as
    /// the routing IScreen and as INavigationService, so both contracts are served by the same view
    /// model class.
    /// </summary>
    private static void RegisterViewModels()
    {
        ServiceLocator.RegisterSingleton<MainViewModel>(Locator.CurrentMutable);
        ServiceLocator.Register<IScreen, MainViewModel>(Locator.CurrentMutable);
        ServiceLocator.Register<INavigationService, MainViewModel>(Locator.CurrentMutable);
        ServiceLocator.Register<LoginViewModel>(Locator.CurrentMutable);
        ServiceLocator.Register<StartMenuViewModel>(Locator.CurrentMutable);
        ServiceLocator.RegisterSingleton<HomeScreenViewModel>(Locator.CurrentMutable);
        ServiceLocator.Register<UploadChooseTypeViewModel>(Locator.CurrentMutable);
        ServiceLocator.Register<DownloadChooseTypeViewModel>(Locator.CurrentMutable);
        ServiceLocator.Register<UploadChooseGameViewModel>(Locator.CurrentMutable);
        ServiceLocator.Register<DownloadChooseGameVideoViewModel>(Locator.CurrentMutable);
        ServiceLocator.Register<DownloadChooseGameRawVideoViewModel>(Locator.CurrentMutable);
        ServiceLocator.Register<UploadRemindersViewModel>(Locator.CurrentMutable);
        ServiceLocator.Register<UploadInstructionsViewModel>(Locator.CurrentMutable);
        ServiceLocator.Register<UploadInstructionsRosterViewModel>(Locator.CurrentMutable);
        ServiceLocator.Register<UploadDetailsGameViewModel>(Locator.CurrentMutable);
        ServiceLocator.Register<UploadDetailsGameHighSchoolViewModel>(Locator.CurrentMutable);
        ServiceLocator.Register<UploadGameAnglesViewModel>(Locator.CurrentMutable);
        ServiceLocator.Register<UploadDetailsNonGameViewModel>(Locator.CurrentMutable);
        ServiceLocator.Register<NonGameUploadsViewModel>(Locator.CurrentMutable);
        ServiceLocator.Register<DownloadChooseNonGameVideoViewModel>(Locator.CurrentMutable);
        ServiceLocator.Register<DownloadChooseVideoQualityViewModel>(Locator.CurrentMutable);
        ServiceLocator.Register<DownloadChooseVideoTypeViewModel>(Locator.CurrentMutable);
        ServiceLocator.Register<SendFilmExchangeInviteViewModel>(Locator.CurrentMutable);
        ServiceLocator.Register<AttachFilmExchangeInviteViewModel>(Locator.CurrentMutable);
        ServiceLocator.Register<ActivateFilmExchangeInviteViewModel>(Locator.CurrentMutable);
        ServiceLocator.Register<CreateAccountViewModel>(Locator.CurrentMutable);
    }

    /// <summary>
    /// The view locator is registered as a constant before the mappings are added. Each
    /// RegisterViewFor pairs a view model type with the view type the locator should build for it.
    /// </summary>
    private static void RegisterViews()
    {
        var viewLocator = new SplatViewLocator();
        Locator.CurrentMutable.RegisterConstant<IViewLocator>(viewLocator);
        // The login view is chosen by a factory. A null or empty IdentityServerAuthorityUrl gives
        // LoginViewOld, and any other value gives LoginViewNew. The ! on GetService means that if
        // IConfigurationService is not registered, the property read throws instead of falling
        // back to a view.
        viewLocator.RegisterViewFor<LoginViewModel>(
            () => string.IsNullOrEmpty(Locator.Current.GetService<IConfigurationService>()!.IdentityServerAuthorityUrl)
                ? typeof(LoginViewOld)
                : typeof(LoginViewNew));

        viewLocator.RegisterViewFor<StartMenuViewModel, StartMenuView>();
        viewLocator.RegisterViewFor<HomeScreenViewModel, HomeScreenView>();
        viewLocator.RegisterViewFor<UploadChooseTypeViewModel, UploadChooseTypeView>();
        viewLocator.RegisterViewFor<DownloadChooseTypeViewModel, DownloadChooseTypeView>();
        viewLocator.RegisterViewFor<UploadChooseGameViewModel, UploadChooseGameView>();
        viewLocator.RegisterViewFor<DownloadChooseGameVideoViewModel, DownloadChooseGameVideoView>();
        viewLocator.RegisterViewFor<UploadRemindersViewModel, UploadRemindersView>();
        viewLocator.RegisterViewFor<UploadInstructionsViewModel, UploadInstructionsView>();
        viewLocator.RegisterViewFor<UploadInstructionsRosterViewModel, UploadInstructionsRosterView>();
        viewLocator.RegisterViewFor<NonGameUploadsViewModel, NonGameUploadsView>();
        viewLocator.RegisterViewFor<DownloadChooseNonGameVideoViewModel, DownloadChooseNonGameVideoView>();
        viewLocator.RegisterViewFor<DownloadChooseVideoTypeViewModel, DownloadChooseVideoTypeView>();
        viewLocator.RegisterViewFor<DownloadChooseVideoQualityViewModel, DownloadChooseVideoQualityView>();
        viewLocator.RegisterViewFor<DownloadChooseGameRawVideoViewModel, DownloadChooseGameRawVideoView>();
        viewLocator.RegisterViewFor<UploadDetailsGameViewModel, UploadDetailsGameView>();
        viewLocator.RegisterViewFor<UploadDetailsGameHighSchoolViewModel, UploadDetailsGameHighSchoolView>();
        viewLocator.RegisterViewFor<UploadGameAnglesViewModel, UploadGameAnglesView>();
        viewLocator.RegisterViewFor<UploadDetailsNonGameViewModel, UploadDetailsNonGameView>();
        viewLocator.RegisterViewFor<SendFilmExchangeInviteViewModel, SendFilmExchangeInviteView>();
    }

    private void OnApplicationExit(object? sender, ControlledApplicationLifetimeExitEventArgs e)
    {
        // The flush runs on a pool thread so the wait can be bounded. WaitAll returns false when
        // the task has not finished within CloseAndFlushLogTimeout, and the task is then left
        // running. Exceptions never reach WaitAll, because TryToCloseAndFlushLog catches them all,
        // so the task always finishes normally.
        if (Task.WaitAll(
                new[]
                {
                    Task.Run(() => TryToCloseAndFlushLog()),
                },
                CloseAndFlushLogTimeout))
        {
            // Written to the console because the logger has just been closed.
            Console.WriteLine("Log closed and flushed successfully.");
        }
        else
        {
            Console.Error.WriteLine($"Failed to close and flush log: timed out after {CloseAndFlushLogTimeout.TotalSeconds} seconds.");
        }

        // Attempt to dispose of all shareable resources manually in newly
        // created services:
        (Locator.Current as IDisposable)?.Dispose();

        // The macOS kill runs after the log flush and the locator disposal, so those steps finish
        // first. Kill ends the process at once, so nothing after this handler runs on that
        // platform.
        if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
        {
            Process.GetCurrentProcess().Kill();
        }
    }

    /// <summary>
    /// Swallowing every exception here keeps the shutdown path going. It also means a failed flush
    /// shows only as a console error and never as a faulted task.
    /// </summary>
    private void TryToCloseAndFlushLog()
    {
        // This is generally client code; just attempt to close and flush the
        // logs quickly, don't worry too much if it throws.

        try
        {
            Log.CloseAndFlush();
        }
        catch (Exception ex)
        {
            // Reported on standard error, since the logger may be in an unknown state after
            // CloseAndFlush throws.
            Console.Error.WriteLine($"Failed to close and flush log: {ex}");
        }
    }
}
