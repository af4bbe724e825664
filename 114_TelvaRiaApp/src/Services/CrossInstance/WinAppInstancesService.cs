/*
 * Decides single-instance status with a named mutex created when the type is first used, and
 * routes traffic through the injected pipe server and client. The main instance listens; other
 * instances send their arguments. Exits requested before the Avalonia application exists wait for
 * Initialize.
 */
using System.Threading;
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Threading;
using Serilog;
using TelvaRia.App.Utilities;

namespace TelvaRia.App.Services.CrossInstance;

public class WinAppInstancesService : IAppInstancesService
{
    private const string AppSingleInstanceBaseName = "TelvaRia.BCA";
    /// <summary>
    /// With initiallyOwned true, _ownsMutex comes back true only for the process that created the
    /// mutex under this name.
    /// </summary>
    private static Mutex _singletonMutex = new Mutex(true, GetMutexName(), out _ownsMutex);
    /// <summary>
    /// No initializer here: static fields initialize in textual order, so one would overwrite the
    /// value set by the mutex line above.
    /// </summary>
    private static bool _ownsMutex;
    private readonly IPipeServer _pipeServer;
    private readonly IPipeClient _pipeClient;
    private bool _queueAppExit = false;

    public WinAppInstancesService(IPipeServer pipeServer, IPipeClient pipeClient)
    {
        _pipeServer = pipeServer;
        _pipeClient = pipeClient;
    }

    /// <inheritdoc />
    public void Dispose()
    {
        _pipeServer?.Dispose();
        // The mutex is static, so a later Dispose finds it null and returns.
        if (_singletonMutex is null)
            return;
        if (_ownsMutex)
            _singletonMutex.ReleaseMutex();
        _singletonMutex.Dispose();
        _singletonMutex = null;
    }
    
    /// <inheritdoc />
    public bool IsMainInstance => _ownsMutex;

    /// <inheritdoc />
    public void Initialize()
    {
        if (IsMainInstance)
            _pipeServer.InitializePipeServer();
        
        
        if (_queueAppExit)
        {
            _queueAppExit = false;
            ExitApp();
        }
    }

    /// <inheritdoc />
    public void SendIpcMessage(string[] contextLaunchArgs) => _pipeClient.SendMessage(contextLaunchArgs);

    /// <inheritdoc />
    public void QueueAppExit()
    {
        // With no application yet, the flag defers the exit until Initialize runs.
        if (Application.Current is null)
            _queueAppExit = true;
        else
            ExitApp();
    }

    public static string GetMutexName()
    {
        var mutexName = new System.Text.StringBuilder(AppSingleInstanceBaseName);
        if(!string.IsNullOrEmpty(AppVersion.Current.ReleaseType))
            mutexName.Append($".{AppVersion.Current.ReleaseType}");
        return mutexName.ToString();
    }

    private void ExitApp() => Dispatcher.UIThread.Post(() => Application.Current.Exit(), DispatcherPriority.Normal);

}
