using System;
using System.Threading.Tasks;
using Pelberia.Asset.EncodeClient;
using Pelberia.Vid.Sdk.Model.Encode;

namespace Pelberia.SourceManager.VMS.Services.Interfaces;

/// <summary>
/// Events receive the affected path as a string.
/// </summary>
public interface IFileSystemWatcher:IDisposable
{
    event Action<string> Changed;
    event Action<string> Created;
    event Action<string> Deleted;
    event Action<string> Renamed;
    bool IncludeSubdirectories { get; set; }
    bool WatchForChanges { get; set; }
}

public interface IFileSystemWatcherFactory
{
    IFileSystemWatcher Create(string path, bool includeSubDir, bool watchForChanges);
    
    IFileSystemWatcher Create(string path, string filter, bool includeSubDir = false, bool watchForChanges = true);
    
    /// <summary>
    /// refreshPeriod sets how often to check for changes, for use where native notifications are
    /// not used.
    /// </summary>
    public IFileSystemWatcher Create(string path, string filter, TimeSpan refreshPeriod, bool includeSubDir = false,
        bool watchForChanges = true);
}

public interface IUploadedAssetsCleanupService
{
    void Start();
}

/// <summary>
/// Event interface for the live-preview state machine. Each call is sent to the current state.
/// </summary>
public interface ILivePreviewManager
{
    /// <summary> Notifies the manager about a preview device change.</summary>
    Task HandlePreviewDeviceChanged(IPreviewDeviceSet devices);
    
    /// <summary> Notifies the manager that a capture is about to start.</summary>
    Task HandleCaptureStarting(IPreviewDeviceSet devices);
    
    /// <summary> Notifies the manager that a capture is about to start from the Editor.</summary>
    Task HandleCaptureStartingFromEditor();

    /// <summary> Notifies the manager that a capture has started successfully and the file preview URL is available.</summary>
    /// <param name="otherMonitor">The monitor for capture's RTMP.</param>
    /// <param name="previewUrls">The preview URL info.</param>
    Task HandleCaptureStarted(EncodeProcessMonitor otherMonitor, IPreviewUrlsSet previewUrls);
    
    /// <summary> Notifies the manager that a capture has stopped.</summary>
    /// <param name="devices">The capture devices  </param>
    Task HandleCaptureStopped(IPreviewDeviceSet devices);
    
    /// <summary> Notifies the manager that the application is shutting down.</summary>
    Task HandleShutdown();
    
    /// <summary>
    /// Resume the preview. If <paramref name="devices"/> is provided it will be used, else
    /// it will use the previous devices that were used in the preview.
    /// </summary>
    Task HandleResume(IPreviewDeviceSet? devices = null);
    
    /// <summary>
    /// Pauses the preview.
    /// </summary>
    Task HandlePause();
    
    /// <summary>
    /// Emits null whenever the preview stops or is being replaced.
    /// </summary>
    IObservable<IPreviewUrlsSet?> PreviewUrlsChanged { get; }
    
    /// <summary>
    /// Network-stream sources report false, because they have no preview monitor.
    /// </summary>
    IObservable<bool> IsPreviewAvailableChanged { get; }
}

/// <summary>
/// Video is required. Audio may be null, meaning no audio device.
/// </summary>
public interface IPreviewDeviceSet
{
    Device Video { get; }
    Device? Audio { get; }
}

/// <summary>
/// Either URL may be null.
/// </summary>
public interface IPreviewUrlsSet
{
    string? Video { get; set; }
    string? Audio { get; set; }
}

public interface ISourceManagerStorageLocator
{
    string Root { get; }

    /// Vendors should use this folder to store their intermediate stores.
    string VendorRoot { get; }

    /// The application should use this folder to store its intermediate stores.
    string AppRoot { get; }

    // The folder used to store log files.
    string Logs { get; }
    
    string CapturesStore { get; }

    string VidSdkEncoderWorkingDirectory { get; }

    string GetAppRoot();
    
    string GetVendorRoot();

    string GetLogs();

    string GetCapturesStore();
    
    string GetVidSdkEncoderWorkingDirectory();
    
    string GetVideoCache();
}
