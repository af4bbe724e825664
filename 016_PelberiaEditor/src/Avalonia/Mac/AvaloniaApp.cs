/*
 * Implements the macOS host side of IApplication for the Avalonia editor. The constructor claims a
 * named single-instance mutex, creates local storage, and wires logging and exception routing
 * before anything else runs. OnStartup then either hands focus to an already running copy and
 * exits, or brings up telemetry, crash logging, the composition container, the updater and the
 * root services. Exceptions from the AppDomain and the UI dispatcher go through ReportException,
 * which raises OnUnhandledException for the handlers added by RegisterExceptionHandling.
 * Clipboard, Finder and browser helpers call AppKit or the open command directly, and OnExit with
 * Dispose ends the session and releases the static mutex.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using AppKit;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Threading;
using Foundation;
using ObjCRuntime;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using Pelberia.Data;
using Pelberia.Data.Storage;
using Pelberia.Editor.App.AppCode;
using Pelberia.Editor.App.Services;
using Pelberia.Editor.Avalonia.Mac.Services;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Services.LiveCapture;
using Pelberia.Editor.Mac.Services;
using Pelberia.Editor.Model;
using Pelberia.Editor.Services;
using Pelberia.Editor.Services.Interfaces;
using Constants = Pelberia.Editor.Model.Constants;
using Pelberia.Client.Media.Interfaces;


namespace Pelberia.Editor.Avalonia.Mac
{
    public class AvaloniaApp : IApplication
    {
        /// <summary>
        /// Key used for the single-instance mutex; every launch of this app passes the same name to
        /// MutexHelper.
        /// </summary>
        private static readonly string SingletonInstanceName = "Global\\Pelberia.Editor.Avalonia.Mac";

        /// <summary>
        /// Static, so the mutex belongs to the process rather than to one AvaloniaApp; Dispose sets
        /// it to null so a repeated Dispose stops early.
        /// </summary>
        private static Mutex _singletonMutex;

        /// <summary>
        /// Filled through the out parameter of TryCreateMutex; true only for the launch that holds
        /// the mutex, and IsSingleInstance reports it directly.
        /// </summary>
        private static bool _ownsMutex;

        // ReSharper disable once InconsistentNaming
        public LoggingLevelSwitch LoggingLevel { get; } = new(LogEventLevel.Information);

        /// <summary>
        /// Raised by ReportException; RegisterExceptionHandling subscribes HandleExceptionByType
        /// here, which is how dispatcher and AppDomain errors reach the logging and dialog
        /// handlers.
        /// </summary>
        public event Action<Exception> OnUnhandledException;

        public IStorageManager Storage => _storageManager;

        private readonly IStorageManager _storageManager;

        /// <summary>
        /// Created in OnStartup once the container exists, so CheckForUpdates and
        /// CheckForUpdatesInBackground need OnStartup to have run first.
        /// </summary>
        private Updater _updater;

        private readonly IStorageLocator _storageLocator;

        private readonly bool _forceUpdate;

        public ISystemInfo SystemInfo { get; } = new MacSystemInfo();

        /// <summary>
        /// Reads and writes the name of the current Avalonia Application, so it needs
        /// Application.Current to exist.
        /// </summary>
        public string Title
        {
            get => global::Avalonia.Application.Current.Name;
            set => global::Avalonia.Application.Current.Name = value;
        }

        private readonly IAppConfigurationService _appConfiguration = new AppConfigurationService();

        public AvaloniaApp(bool forceUpdate = true)
        {
            _forceUpdate = forceUpdate;
            // Sends AppDomain crashes through ReportException, so OnUnhandledException subscribers
            // see them, and terminating ones are also logged as fatal and flushed.
            AppDomain.CurrentDomain.UnhandledException += (s, e) =>
            {
                ReportException(e.ExceptionObject as Exception, e.IsTerminating);
            };
            _singletonMutex = MutexHelper.TryCreateMutex(SingletonInstanceName, out _ownsMutex);

            var appName = Constants.Application.Name;
            // Environment name from app settings; it is null when the key is absent and is passed
            // as-is to the storage manager.
            var env = ConfigurationManager.AppSettings["AppConfig.Environment"];

            _storageManager = new LocalAppDataStorageManager(appName, env);
            _storageLocator = new DiskStorageLocator(_storageManager);

            // Replaces the initial Information switch with one at GetLogLevel's level (Verbose).
            // This must come before SetupLogging, which binds the logger's minimum level to this
            // switch.
            LoggingLevel = new LoggingLevelSwitch(this.GetLogLevel());

            this.RegisterExceptionHandling();
            this.SetupLogging(_storageLocator, _appConfiguration);

            Log.Logger.Information("Starting {Application} {Version} {OSVersion} {OSArchitecture} {Framework}",
                Constants.Application.Name, Constants.Application.Version, SystemInfo.OperatingSystem,
                RuntimeInformation.OSArchitecture, RuntimeInformation.FrameworkDescription);
        }

        public void OnStartup(string[] initArgs)
        {
            // A launch that does not hold the mutex brings the running copy forward and then ends
            // the process with code 0 before any service starts.
            if (!IsSingleInstance())
            {
                FocusExistingInstance();
                Quit(true);
                return;
            }

            // Order matters here: the bootstrapper must set up the container before
            // BuildCheckService can be created for the Updater, and root services start only after
            // the updater exists.
            Initialize();
            this.SetupTelemetry(_storageLocator);
            CrashLoggerWireUp.InitializeCrashLogging();

            AppBootstrapper.Initialize(this, _storageLocator);
            _updater = new Updater(DependencyResolver.Container.CreateInstance<BuildCheckService>(),_forceUpdate);

            AppBootstrapper.StartRootServices();
        }

        public void CheckForUpdates()
        {
            _updater.CheckForUpdates();
        }

        public void CheckForUpdatesInBackground()
        {
            _updater.CheckForUpdatesInBackground();
        }


        public void FocusExistingInstance()
        {
            // Looks up running applications by bundle identifier and skips the current process, so
            // only another copy is chosen.
            NSRunningApplication existingProcess = 
                NSRunningApplication.GetRunningApplications("com.sylaro.maceditor").FirstOrDefault(app => app != NSRunningApplication.CurrentApplication);

            if (existingProcess != null)
            {
                // Activate the existing instance
                existingProcess.Activate(NSApplicationActivationOptions.ActivateIgnoringOtherApps);

                // Also launches the existing app's executable URL through the workspace; the
                // returned error is not inspected.
                NSWorkspace.SharedWorkspace.LaunchApplication(existingProcess.ExecutableUrl, NSWorkspaceLaunchOptions.Default, new NSDictionary(), out var error);
            }
        }

        public IObserver<Exception> GetExceptionHandler()
        {
            return IApplicationExtensions.GetExceptionHandler(this);
        }

        internal void ReportException(Exception exception, bool isTerminating)
        {
            // Subscribers run first; for a terminating exception the fatal entry is then written
            // and all sinks flushed before the process goes down.
            OnUnhandledException?.Invoke(exception);

            if (isTerminating)
            {
                Log.Logger.Fatal(exception, "Application crash.");
                Log.CloseAndFlush();
            }
        }

        public void Initialize()
        {
            // Setting Handled keeps the dispatcher running; these errors are reported as
            // non-terminating, so only the registered handlers react and nothing is flushed.
            Dispatcher.UIThread.UnhandledException += (sender, e) =>
            {
                ReportException(e.Exception, false);
                e.Handled = true;
            };
        }

        public bool IsSingleInstance()
        {
            return _ownsMutex;
        }

        public void NavigateToUri(string uri)
        {
            try
            {
                // ArgumentList hands the uri to the macOS open command as a single argument with
                // no shell parsing, and open picks the default handler for its scheme.
                var startInfo = new ProcessStartInfo { FileName = "open", ArgumentList = { uri } };
                Process.Start(startInfo);
            }
            catch (Exception ex)
            {
                Log.Logger.Warning(ex, "Failed to open {uri} in browser", uri);
            }
        }

        public void RevealFile(string filePath)
        {
            try
            {
                // The -R flag makes open reveal the file in Finder instead of opening it.
                var startInfo = new ProcessStartInfo { FileName = "open", ArgumentList = { "-R", filePath } };
                Process.Start(startInfo);
            }
            catch (Exception ex)
            {
                Log.Logger.Warning(ex, "Failed to reveal file {filePath} in finder", filePath);
            }
        }

        public void Quit(bool immediately)
        {
            if (immediately)
            {
                // Environment.Exit ends the process at once with code 0, bypassing the Avalonia
                // lifetime; the other branch asks the Avalonia application to exit instead.
                Environment.Exit(0);
            }
            else
            {
                global::Avalonia.Application.Current.Exit(0);
            }
        }

        public void CloseMainWindow()
        {
            global::Avalonia.Application.Current.MainWindow().Close();
        }

        public void SetClipboard(string content)
        {
            try
            {
                global::Avalonia.Application.Current.MainWindow().Clipboard?.SetTextAsync(content);
            }
            catch (Exception ex)
            {
                Log.Logger.Warning(ex, "Failed to set {content} to clipboard", content);
            }
        }

        public void SetClipboardImage(byte[] image)
        {
            try
            {

                var nsimage = new NSImage(NSData.FromArray(image));
                // The general pasteboard must be cleared before new objects are written to it, so
                // the image replaces whatever was there.
                NSPasteboard.GeneralPasteboard.ClearContents();
                NSPasteboard.GeneralPasteboard.WriteObjects(new INSPasteboardWriting[] { nsimage });
            }
            catch (Exception ex)
            {
                Log.Logger.Warning(ex, "Failed to set Image to clipboard");
            }
        }

        public Task<byte[]> GetClipboardImage()
        {
            // Takes the first NSImage on the pasteboard and re-encodes it: image to TIFF, TIFF to
            // a bitmap representation, bitmap to PNG bytes. It returns a completed task holding
            // null when there is no image or no TIFF data, and all the work runs synchronously on
            // the caller's thread.
            NSImage image = (NSImage)NSPasteboard.GeneralPasteboard.ReadObjectsForClasses(new Class[] { new Class("NSImage") }, null).FirstOrDefault();
            if (image == null)
                return Task.FromResult<byte[]>(null);

            using (var imageData = image.AsTiff())
            {
                if (imageData == null)
                    return Task.FromResult<byte[]>(null);

                using (var imageRep = new NSBitmapImageRep(imageData))
                using (var pngData = imageRep.RepresentationUsingTypeProperties(NSBitmapImageFileType.Png))
                {
                    return Task.FromResult(pngData.ToArray());
                }
            }
        }

        public Task<bool> HasClipboardImage()
        {
            return Task.FromResult(NSPasteboard.GeneralPasteboard.CanReadObjectForClasses(
                new Class[] { new Class("NSImage") }, null));
        }

        public Task<string[]> GetClipboardFiles()
        {
            // Reads URL objects, keeps only file URLs and returns their local paths.
            var classes = new ObjCRuntime.Class[] { new ObjCRuntime.Class(typeof(NSUrl)) };
            return Task.FromResult(NSPasteboard.GeneralPasteboard.ReadObjectsForClasses(classes, null)
                .OfType<NSUrl>()
                .Where(u => u.IsFileUrl)
                .Select(u => u.Path)
                .ToArray());
        }

        public Task<bool> HasClipboardFiles()
        {
            // Checks for any readable NSUrl, file or not, so it can be true while
            // GetClipboardFiles yields no paths.
            var classes = new ObjCRuntime.Class[] { new ObjCRuntime.Class(typeof(NSUrl)) };
            return Task.FromResult(NSPasteboard.GeneralPasteboard.CanReadObjectForClasses(classes, null));
        }

        public void OnExit()
        {
            this.OnShutdown();
            Dispose();
        }

        public void Dispose()
        {
            // Runs before the mutex check, so the session ends even when no mutex was created.
            ExitChecker.EndSession();

            if (_singletonMutex == null)
            {
                return;
            }

            // Only the owner releases the mutex; a non-owning instance just disposes its handle.
            // Setting the field to null afterwards makes later Dispose calls return early.
            if (_ownsMutex)
            {
                _singletonMutex.ReleaseMutex();
            }

            _singletonMutex.Dispose();
            _singletonMutex = null;
        }
    }
}
