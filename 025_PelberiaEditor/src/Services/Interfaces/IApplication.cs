/*
 * Application host contract. It covers a logging level switch, system info and storage,
 * single-instance checks and focusing, quitting, closing the main window, unhandled exception
 * reporting, initialization, install type, URI navigation, revealing files, update checks and
 * bootstrapper setup.
 */
using Serilog.Core;
using Pelberia.Data.Storage;

namespace Pelberia.Editor.Services.Interfaces;

public interface IApplication : IDisposable
{
    /// <summary>
    /// Observerable property for controling <b>default</b> logging level
    /// </summary>
    LoggingLevelSwitch LoggingLevel { get; }
    
    ISystemInfo SystemInfo { get; }
        
    IStorageManager Storage {get; }

    /// <summary>
    /// The single-instance check and FocusExistingInstance are separate calls.
    /// </summary>
    bool IsSingleInstance();

    void FocusExistingInstance();

    /// <summary>
    /// The immediately flag defaults to false, so a plain Quit() gets the non-immediate path.
    /// </summary>
    void Quit(bool immediately = false);
    
    void CloseMainWindow();

    /// <summary>
    /// Exceptions have two channels: an event to subscribe to, and an IObserver to push exceptions
    /// into.
    /// </summary>
    event Action<Exception> OnUnhandledException;

    IObserver<Exception> GetExceptionHandler();

    /// <summary>
    /// Allow application to initialize all services
    /// </summary>    
    void Initialize();

    /// <summary>
    /// The only settable member here.
    /// </summary>
    string InstallType { get; set; }

    void NavigateToUri(string uri);

    void RevealFile(string filePath);

    void CheckForUpdates();
    
    void CheckForUpdatesInBackground();

    /// <summary>
    /// Takes a storage locator, separate from the Storage manager property above.
    /// </summary>
    void InitializeBootstrapper(IStorageLocator storageLocator);
    
    void StartRootServices();
}
