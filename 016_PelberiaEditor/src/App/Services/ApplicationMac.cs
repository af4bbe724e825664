/*
 * Implements IApplication on macOS. It detects a single instance through a named mutex, which is
 * created once when the type is first used. It sets up storage and reports unhandled exceptions
 * from both the AppDomain and the UI dispatcher. It opens URIs and reveals files through the
 * `open` command, and it delegates updates to Updater. The constructor sets storage and the
 * install type. Initialize must run before any update call, because it is the only place that
 * creates the updater. Dispose ends the session and releases the mutex only if this process owns
 * it.
 */
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.InteropServices;
using Pelberia.Editor.Services.Interfaces;
using AppKit;
using Avalonia;
using Avalonia.Platform;
using Avalonia.Threading;
using Foundation;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using SkiaSharp;
using SparkleNetCore;
using Pelberia.Data.Storage;
using Pelberia.Editor.App.AppCode;
using Pelberia.Editor.Avalonia.Mac.Services;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model;

namespace Pelberia.Editor.App.Services;

public class ApplicationMac : IApplication, IDisposable
{
    #region Properties

    /// <summary>
    /// Runs once per process. OwnsMutex is written through the out parameter. If MutexHelper fails
    /// even after its retry, this is null while OwnsMutex is true, so the process still counts as
    /// the single instance.
    /// </summary>
    private static Mutex? _singletonMutex = MutexHelper.TryCreateMutex(SingleInstanceName, out OwnsMutex);
    public IStorageManager Storage { get; }

    public bool IsSingleInstance()
    {
        return OwnsMutex;
    }

    public LoggingLevelSwitch LoggingLevel { get; } = new(LogEventLevel.Information);

    public ISystemInfo SystemInfo { get; } = new MacSystemInfo();

    #endregion

    #region Constructor

    public ApplicationMac(bool forceUpdate)
    {
        _forceUpdate = forceUpdate;

        // A non-Exception ExceptionObject becomes null here. IsTerminating decides whether
        // ReportException closes the log.
        AppDomain.CurrentDomain.UnhandledException += (s, e) => ReportException(e.ExceptionObject as Exception, e.IsTerminating);

        var storagePath = Model.Constants.Application.Name;
        // A missing key yields null, which is passed to the storage manager unchanged.
        var environment = ConfigurationManager.AppSettings["AppConfig.Environment"];

        Storage = new LocalAppDataStorageManager(storagePath, environment);

        // Without the Sparkle framework, InstallType stays null.
        if (SparkleSupport.IsSparkleFrameworkPresent())
            InstallType = "Sparkle"; // based on current build configuration; see documentation at the InstallType property
    }

    #endregion

    public void Initialize()
    {
        CrashLoggerWireUp.InitializeCrashLogging();

        Dispatcher.UIThread.UnhandledException += (sender, e) =>
        {
            ReportException(e.Exception, false);
            // Marking the exception handled stops the dispatcher from propagating it. It is
            // reported as non-terminating, so the logger stays open.
            e.Handled = true;
        };

        var service = new BuildCheckService(this);
        if (service.IsWrongArchitecture())
        {
            // rebrand and try again
            service.FixUpdatePath();

            // make the build version number smaller than the already installed version so that autoupdate will actually update
            service.TruncateVersion();
        }

        // This is the only assignment of _updater. Calling CheckForUpdates or
        // CheckForUpdatesInBackground before Initialize dereferences null.
        _updater = new Updater(_forceUpdate);
    }

    public void FocusExistingInstance()
    {
        // Find a running instance with the same bundle identifier
        var app = NSRunningApplication.GetRunningApplications("com.example.maceditor").FirstOrDefault(app => app != NSRunningApplication.CurrentApplication);
        if (app != null)
        {
            app.Activate(NSApplicationActivationOptions.ActivateIgnoringOtherWindows);
            // also relaunch in case the .app has been updated
            NSWorkspace.SharedWorkspace.LaunchApplication(app.ExecutableUrl, NSWorkspaceLaunchOptions.Default | NSWorkspaceLaunchOptions.AllowingClassicStartup, new NSDictionary(), out var error);
            // A relaunch failure is only logged at Debug level and never thrown.
            if (error != null)
            {
                Log.Debug("Unable to re-launch existing instance: {Message}", error.LocalizedDescription);
            }
        }
    }

    public void Quit(bool immediately = false)
    {
        if (immediately)
        {
            // Ends the process at once with exit code 0, skipping the Avalonia shutdown.
            Environment.Exit(0);
            return;
        }

        // Posting to the UI thread lets callers on other threads request a normal Avalonia exit.
        Dispatcher.UIThread.Post(() => Application.Current.Exit(0));
    }

    public void CloseMainWindow()
    {
        Application.Current.MainWindow().Close();
    }

    #region Error handling

    public event Action<Exception>? OnUnhandledException;

    public IObserver<Exception> GetExceptionHandler() => Pelberia.Editor.Avalonia.IApplicationExtensions.GetExceptionHandler(this);

    #endregion

    #region OS

    public void NavigateToUri(string uri)
    {
        try
        {
            var startInfo = new ProcessStartInfo
            {
                FileName = "open"
            };
            // ArgumentList hands the uri to `open` as a single argument, with no shell quoting. A
            // failure to start is logged as a warning and not rethrown.
            startInfo.ArgumentList.Add(uri);
            Process.Start(startInfo)?.Dispose();
        }
        catch (Exception e)
        {
            Log.Logger.Warning(e, "Failed to open {uri} in browser", uri);
        }
    }

    public void RevealFile(string filePath)
    {
        // Reveal the file in Finder using the open command with -R flag
        try
        {
            var startInfo = new ProcessStartInfo
            {
                FileName = "open"
            };
            // The -R flag makes `open` select the file in Finder instead of opening it.
            startInfo.ArgumentList.Add("-R");
            startInfo.ArgumentList.Add(filePath);
            Process.Start(startInfo)?.Dispose();
        }
        catch (Exception e)
        {
            Log.Logger.Warning(e, "Failed to reveal file {filePath} in finder", filePath);
        }
    }

    #endregion

    #region Update

    public void CheckForUpdates()
    {
        _updater.CheckForUpdates();
    }

    public void CheckForUpdatesInBackground()
    {
        _updater.CheckForUpdatesInBackground();
    }

    /// <summary>
    /// Based on current build configuration determines how the application will be updated;
    /// None - disables any way to update;
    /// Sparkle - defines to use a library called Sparkle to handle the proper update procedure.
    /// </summary>
    public string InstallType { get; set; }

    #endregion

    #region Start

    public void InitializeBootstrapper(IStorageLocator storageLocator)
    {
        AppBootstrapper.Initialize(this, storageLocator);
    }

    public void StartRootServices()
    {
        AppBootstrapper.StartRootServices();
    }

    /// <summary>
    /// Fires the <see cref="OnUnhandledException"/> event. If the exception
    /// is terminating, the Serilog logger will be closed and flushed.
    /// </summary>
    internal void ReportException(Exception? exception, bool isTerminating)
    {
        // Handlers may receive null when the source was not an Exception.
        OnUnhandledException?.Invoke(exception);

        if (isTerminating)
        {
            Log.Logger.Fatal(exception, "Application crash.");
            // The log is flushed only for terminating exceptions, since the process is about to
            // end.
            Log.CloseAndFlush();
        }
    }

    #endregion

    #region Mutex

    public void Dispose()
    {
        // The session is ended even when no mutex exists.
        ExitChecker.EndSession();

        if (_singletonMutex == null)
        {
            return;
        }

        if (OwnsMutex)
        {
            // Only the owner releases the mutex. Disposing it and setting the field to null makes
            // a second Dispose return early.
            _singletonMutex.ReleaseMutex();
        }
        _singletonMutex.Dispose();
        _singletonMutex = null;
    }

    #endregion

    #region Fields

    //Fields
    private readonly bool _forceUpdate;
    private const string SingleInstanceName = "Global\\Synergy.Editor.Avalonia.Mac";
    /// <summary>
    /// This is assigned only through the out argument in the _singletonMutex initializer.
    /// </summary>
    private static readonly bool OwnsMutex;

    private Updater _updater;

    #endregion
}

/// <summary>
/// Reports macOS system details for the ISystemInfo interface. Screen values come from the main
/// window's screens and are empty when unavailable.
/// </summary>
internal class MacSystemInfo : ISystemInfo
{
    #region Operating system

    public string OperatingSystem => NativeComponents.NativeComponentsManaged.GetOperatingSystemVersion();

    #endregion

    #region Hardware

    /// <summary>
    /// Arm64 and Arm map to Arm. Every other architecture, such as X64 or X86, maps to Intel.
    /// </summary>
    public RuntimeArchitecture RuntimeArchitecture => RuntimeInformation.ProcessArchitecture switch
    {
        Architecture.Arm64 or Architecture.Arm => RuntimeArchitecture.Arm,
        _ => RuntimeArchitecture.Intel
    };

    /// <summary>
    /// An empty string on Windows, e.g. "Silicon" or "Intel" on macOS
    /// </summary>
    public string RuntimeArchitectureInformation => RuntimeArchitecture switch
    {
        RuntimeArchitecture.Intel => "Intel",
        RuntimeArchitecture.Arm => "Silicon",
        _ => ""
    };

    /// <summary>
    /// This is recomputed on every read.
    /// </summary>
    public string MachineId => GetMachineId();

    public string ScreenResolution
    {
        get
        {
            var screen = TryGetPrimaryScreen();
            // A 1440 by 900 screen gives "1440x900". With no screen, the result is an empty
            // string.
            return screen is null ? "" : $"{screen.Bounds.Width}x{screen.Bounds.Height}";
        }
    }

    public string RenderScale
    {
        get
        {
            var screen = TryGetPrimaryScreen();
            // The invariant culture keeps the decimal point fixed, so a scale of 1.5 gives "1.5"
            // in any locale.
            return screen is null ? "" : screen.Scaling.ToString(CultureInfo.InvariantCulture);
        }
    }

    public bool IsOsX => true;

    /// <summary>
    /// If no application exists, this is an empty array.
    /// </summary>
    public SKRectI[] AllScreensBounds => Application.Current?.MainWindow().Screens.All.Select(s => new SKRectI(s.Bounds.X, s.Bounds.Y, s.Bounds.Width, s.Bounds.Height)).ToArray() ?? [];

    #endregion

    private string GetMachineId()
    {
        var md5 = System.Security.Cryptography.MD5.Create();
        // User and machine names are joined with no separator before hashing.
        var data = System.Text.Encoding.UTF8.GetBytes(Environment.UserName + Environment.MachineName);
        var hash = md5.ComputeHash(data);
        // BitConverter yields 16 uppercase hex pairs joined by dashes. Removing the dashes leaves
        // a 32-character string.
        return BitConverter.ToString(hash).Replace("-", string.Empty);
    }

    private Screen? TryGetPrimaryScreen()
    {
        Screen? screen = null;
        try
        {
            // An exception from MainWindow or Screens is logged, and null is returned instead.
            screen = Application.Current?.MainWindow().Screens.Primary;
        }
        catch (Exception e)
        {
            Log.Error(e, "Failed to get primary screen");
        }

        return screen;
    }
}
