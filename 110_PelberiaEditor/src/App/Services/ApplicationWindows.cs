/*
 * Implements the editor's Windows application host: storage, log level, unhandled-exception
 * reporting, single-instance handling, shell integration and update checks. A named mutex created
 * when the type loads decides whether this process is the first instance, and Dispose gives it
 * back. The constructor sets up storage and logging, and on a first network-deployed run it points
 * the matching uninstall entry at the bundled icon. Initialize then hooks UI-thread exceptions and
 * registers file associations in the background, in one of two registry layouts chosen by how
 * DeploymentIdentity says the app was started. Registry failures are logged, not thrown.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Serilog.Core;

using Serilog;

using Pelberia.Client.Communication.Services;
using Pelberia.Data.Storage;
using Pelberia.Editor.App.AppCode;
using Pelberia.Editor.Avalonia;
using Pelberia.Editor.Services.Interfaces;

using Avalonia;
using Avalonia.Controls;
using Avalonia.Threading;
using Microsoft.Win32;
using Pelberia.Editor.Model;
using Constants = Pelberia.Editor.Model.Constants;

namespace Pelberia.Editor.App.Services;

public class ApplicationWindows : IApplication, IDisposable
{
    private static readonly string SingleInstanceName = "Synergy.Editor.WPF";

    /// <summary>
    /// Created during static initialization with a request for initial ownership. The out argument
    /// sets OwnsMutex true only when this call created the named mutex, so a process that opens an
    /// existing one sees false.
    /// </summary>
    private static Mutex? _singletonMutex = new Mutex(true, SingleInstanceName, out OwnsMutex);

    /// <summary>
    /// Has no initializer of its own, so the value written by the out argument above survives
    /// static initialization.
    /// </summary>
    private static readonly bool OwnsMutex;

    public LoggingLevelSwitch LoggingLevel { get; }
    public IStorageManager Storage { get; private set; }

    public string? InstallType { get; set; }

    public void InitializeBootstrapper(IStorageLocator storageLocator) => AppBootstrapper.Initialize(this, storageLocator);

    public void StartRootServices() => AppBootstrapper.StartRootServices();

    public event Action<Exception>? OnUnhandledException;
    public ISystemInfo SystemInfo { get; } = new WindowsSystemInfo();

    /// <summary>
    /// The domain handler forwards IsTerminating, so only fatal exceptions flush the log. The
    /// first-run icon step runs synchronously here and blocks the constructor while it waits on
    /// DeploymentIdentity.
    /// </summary>
    public ApplicationWindows()
    {
        AppDomain.CurrentDomain.UnhandledException += (s, e) => ReportException(e.ExceptionObject as Exception, e.IsTerminating);

        var name = Constants.Application.Name;
        var environment = ConfigurationManager.AppSettings["AppConfig.Environment"];
        Storage = new LocalAppDataStorageManager(name!, environment);
        LoggingLevel = new LoggingLevelSwitch(this.GetLogLevel());

        if (ApplicationDeployment.IsNetworkDeployed)
        {
            InstallType = "ClickOnce";
        }

        // Network deployment alone is not enough; the icon is set only when ClickOnce_IsFirstRun
        // parses as true.
        if (ApplicationDeployment.IsNetworkDeployed)
            if (ApplicationDeployment.CurrentDeployment?.IsFirstRun ?? false)
            {
                SetAddRemoveProgramsIcon();
            }
    }


    /// <summary>
    /// Marking dispatcher exceptions as handled keeps the UI thread running, and they are reported
    /// as non-terminating. Association work runs on the thread pool, so the caller never waits on
    /// DeploymentIdentity or the registry. Identity types other than the two listed register
    /// nothing.
    /// </summary>
    public void Initialize()
    {
        Dispatcher.UIThread.UnhandledException += (s, e) =>
        {
            ReportException(e.Exception, false);

            e.Handled = true;
        };

        Task.Run(async () =>
        {
            var deploymentIdentity = await DeploymentIdentity.Current;

            switch (deploymentIdentity.Type)
            {
                case DeploymentIdentityBase.EntryType.ClickOnceShortcut:
                    RegisterClickOnceFileAssociation(new DaltatoEditFileAssociation(), deploymentIdentity.AppId, DeploymentIdentityBase.DeploymentUri);
                    RegisterClickOnceFileAssociation(new DaltatoTmplFileAssociation(), deploymentIdentity.AppId, DeploymentIdentityBase.DeploymentUri);
                    break;
                case DeploymentIdentityBase.EntryType.Executable:
                    RegisterFileAssociation(new DaltatoEditFileAssociation());
                    RegisterFileAssociation(new DaltatoTmplFileAssociation());
                    break;
            }
        });
    }

    public IObserver<Exception> GetExceptionHandler() => IApplicationExtensions.GetExceptionHandler(this);

    /// <summary>
    /// Subscribers are notified of every exception; only a terminating one is also logged as fatal,
    /// with the logger flushed, because the process ends right after.
    /// </summary>
    internal void ReportException(Exception? exception, bool isTerminating)
    {
        OnUnhandledException?.Invoke(exception!);

        if (isTerminating)
        {
            Log.Logger.Fatal(exception, "Application crash.");
            Log.CloseAndFlush();
        }
    }

    public bool IsSingleInstance() => OwnsMutex;

    /// <summary>
    /// Looks for another process with the same name in the same session. It brings that process
    /// forward only when it has a main window and is responding; any failure is logged as a
    /// warning.
    /// </summary>
    public void FocusExistingInstance()
    {
        try
        {
            var currentProcess = Process.GetCurrentProcess();
            var existingAppInstance = Process.GetProcessesByName(currentProcess.ProcessName)
                .FirstOrDefault(p => p.Id != currentProcess.Id &&
                                     p.SessionId == currentProcess.SessionId);

            if (existingAppInstance is { MainWindowHandle: not 0, Responding: true })
            {
                NativeMethods.SetForegroundWindow(existingAppInstance.MainWindowHandle);
            }
        }
        catch (Exception ex)
        {
            Log.Logger.Warning(ex, "Failed to switch focus to existing app instance");
        }
    }

    /// <summary>
    /// When immediately is true, the process exits at once without Avalonia's shutdown. Otherwise
    /// the exit is posted to the UI thread, so it runs after current dispatcher work and can be
    /// requested from any thread.
    /// </summary>
    public void Quit(bool immediately)
    {
        if (immediately)
        {
            Environment.Exit(0);
        }
        else
        {
            Dispatcher.UIThread.Post(() => global::Avalonia.Application.Current.Exit(0));
        }
    }

    public void CloseMainWindow()
    {
        global::Avalonia.Application.Current.MainWindow().Close();
    }

    /// <summary>
    /// UseShellExecute lets the shell open the URI with its registered handler. Disposing the
    /// Process object does not stop the launched program.
    /// </summary>
    public void NavigateToUri(string uri)
    {
        try
        {
            using var process = new Process
                          {
                              StartInfo = new ProcessStartInfo
                                          {
                                              FileName = uri,
                                              UseShellExecute = true,
                                          }
                          };
            process.Start();
        }
        catch (Exception ex)
        {
            Log.Logger.Warning(ex, "Failed to open {uri} in browser", uri);
        }
    }

    /// <summary>
    /// explorer.exe /select,"path" opens the containing folder with the file selected; the quotes
    /// keep paths with spaces in one argument.
    /// </summary>
    public void RevealFile(string filePath)
    {
        try
        {
            using var process = new Process
                          {
                              StartInfo = new ProcessStartInfo
                                          {
                                              FileName = "explorer.exe",
                                              Arguments = $"/select,\"{filePath}\"",
                                              UseShellExecute = true,
                                          }
                          };
            process.Start();
        }
        catch (Exception ex)
        {
            Log.Logger.Warning(ex, "Failed to reveal {filePath} in explorer", filePath);
        }
    }

    /// <summary>
    /// Both update methods resolve UpdateService on demand and do nothing when it cannot be
    /// resolved.
    /// </summary>
    public void CheckForUpdates()
    {
        // Lets just resolve and check forupdates, since definition is in app...
        DependencyResolver.TryGet<UpdateService>()?.CheckForUpdates();
    }

    public void CheckForUpdatesInBackground()
    {
        DependencyResolver.TryGet<UpdateService>()?.CheckForUpdatesInBackground();
    }

    /// <summary>
    /// Builds the icon path as &lt;assembly folder&gt;\Resources\appIcon.ico. It then scans the
    /// current user's Uninstall subkeys for one whose ShortcutAppId equals the deployment's
    /// shortcut app id and sets that key's DisplayIcon, changing only the first match. Errors are
    /// logged as errors, not thrown.
    /// </summary>
    private void SetAddRemoveProgramsIcon()
    {
        Log.Logger.Information("Setting up Application icon");
        try
        {
            var appIconPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)!, FileAssociation.AppIconFile);

            if (!File.Exists(appIconPath))
            {
                Log.Logger.Error("Application icon not found at {Location}", appIconPath);
                return;
            }

            // Waits synchronously on the identity task, so the caller blocks until the identity is
            // known.
            var deploymentIdentity = DeploymentIdentity.Current.GetAwaiter().GetResult();
            var appId = deploymentIdentity.Type == DeploymentIdentityBase.EntryType.ClickOnceShortcut ? deploymentIdentity.ShortcutAppId : null;

            using var uninstall = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall")!;

            foreach (var appKeyName in uninstall.GetSubKeyNames())
            {
                using var appKey = uninstall.OpenSubKey(appKeyName, true)!;

                if (appKey.GetValue("ShortcutAppId")?.ToString() is { } value && value == appId)
                {
                    appKey.SetValue("DisplayIcon", appIconPath);
                    Log.Logger.Information("Application icon updated");
                    break;
                }
            }
        }
        catch (Exception ex)
        {
            Log.Logger.Error("Application icon update failed. {@Exception}", ex);
        }
    }

    /// <summary>
    /// Writes the plain per-user association under HKCU\Software\Classes. The extension key's
    /// default value names the ProgId, the ProgId key's default value is the description, and
    /// shell\open\command runs the current executable on the opened file.
    /// </summary>
    private void RegisterFileAssociation(FileAssociation fileAssociation)
    {
        try
        {
            using var classesKey = Registry.CurrentUser.OpenSubKey(@"Software\Classes", RegistryKeyPermissionCheck.ReadWriteSubTree)!;

            using var extensionKey = classesKey.CreateSubKey(fileAssociation.Extension);
            extensionKey.SetValue(null, fileAssociation.ProgId);

            using var progIdKey = classesKey.CreateSubKey(fileAssociation.ProgId);
            progIdKey.SetValue(null, fileAssociation.Description);

            using var progIdShellKey = progIdKey.CreateSubKey("shell");

            using var progIdShellOpenKey = progIdShellKey.CreateSubKey("open");

            using var progIdShellOpenCommandKey = progIdShellOpenKey.CreateSubKey("command");
            progIdShellOpenCommandKey.SetValue(null, $"\"{Process.GetCurrentProcess().MainModule!.FileName}\" {Constants.AppScheme.Switches.FilePath}\"%1\"");
        }
        catch (Exception ex)
        {
            Log.Warning(ex, "Failed to register file extension: {FileAssociationExtension}", fileAssociation.Extension);
        }
    }

    /// <summary>
    /// Writes the ClickOnce layout. Both the extension and ProgId keys get AppId, Guid and
    /// DeploymentProviderUrl, the open verb goes through dfshim.dll's ShOpenVerbExtension with
    /// InternalId and %1, and InternalId is registered as a CLSID with dfshim.dll as its in-process
    /// server and the icon file. That CLSID is named as the ProgId's icon handler, so InternalId
    /// has to be a braced GUID string usable as a key name.
    /// </summary>
    private static void RegisterClickOnceFileAssociation(FileAssociation fileAssociation, string appId, string deploymentProviderUri)
    {
        try
        {
            using var classesKey = Registry.CurrentUser.OpenSubKey(@"Software\Classes", RegistryKeyPermissionCheck.ReadWriteSubTree)!;

            using var extensionKey = classesKey.CreateSubKey(fileAssociation.Extension);
            extensionKey.SetValue(null, fileAssociation.ProgId);
            extensionKey.SetValue("AppId", appId);
            extensionKey.SetValue("Guid", fileAssociation.InternalId);
            extensionKey.SetValue("DeploymentProviderUrl", deploymentProviderUri);

            using var progIdKey = classesKey.CreateSubKey(fileAssociation.ProgId);
            progIdKey.SetValue(null, fileAssociation.Description);
            progIdKey.SetValue("AppId", appId);
            progIdKey.SetValue("Guid", fileAssociation.InternalId);
            progIdKey.SetValue("DeploymentProviderUrl", deploymentProviderUri);

            using var progIdShellOpenKey = progIdKey.CreateSubKey("shell");
            // Makes open the default verb, which the command written under open\command below
            // carries out.
            progIdShellOpenKey.SetValue(null, "open");

            using var progIdShellOpenCommandKey = progIdShellOpenKey.CreateSubKey("open\\command");
            progIdShellOpenCommandKey.SetValue(null, $"rundll32.exe dfshim.dll, ShOpenVerbExtension {fileAssociation.InternalId} %1");

            using var progIdIconHandlerKey = progIdKey.CreateSubKey(@"shellex\IconHandler");
            progIdIconHandlerKey.SetValue(null, fileAssociation.InternalId);

            using var classGuidPersistentHandlerKey = classesKey.CreateSubKey(@"CLSID");

            using var classGuidPersistentElementKey = classGuidPersistentHandlerKey.CreateSubKey(fileAssociation.InternalId);
            classGuidPersistentElementKey.SetValue(null, $"Shell Icon Handler For {fileAssociation.Description}");
            classGuidPersistentElementKey.SetValue("AppId", appId);
            classGuidPersistentElementKey.SetValue("DeploymentProviderUrl", deploymentProviderUri);
            classGuidPersistentElementKey.SetValue("IconFile", fileAssociation.DefaultIcon); // Icon file

            using var classGuidPersistentElementHandlerKey = classGuidPersistentElementKey.CreateSubKey("InProcServer32");
            classGuidPersistentElementHandlerKey.SetValue(null, "dfshim.dll");
            classGuidPersistentElementHandlerKey.SetValue(@"ThreadingModel", "Apartment");
        }
        catch (Exception ex)
        {
            Log.Warning(ex, "Failed to register file extension: {FileAssociationExtension}", fileAssociation.Extension);
        }
    }

    /// <summary>
    /// The mutex is static, so this releases it for the whole process. It is released only when
    /// owned, and nulling the field turns later Dispose calls into no-ops.
    /// </summary>
    public void Dispose()
    {
        if (_singletonMutex == null)
        {
            return;
        }

        if (OwnsMutex)
        {
            _singletonMutex.ReleaseMutex();
        }

        _singletonMutex.Dispose();
        _singletonMutex = null;
    }
}
