using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows.Input;
using DynamicData.Kernel;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Pelberia.Client;
using Pelberia.Editor.Infrastructure;
using Pelberia.Editor.Infrastructure.Utilities;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.Services;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Resources;
using Pelberia.Security;
using ILogger = Serilog.ILogger;
using IStorageLocator = Pelberia.Editor.Services.Interfaces.IStorageLocator;

namespace Pelberia.Editor.ViewModel.Tools;

/// <summary>
/// Represents disk usage statistics
/// </summary>
public partial class DiskUsageStatsViewModel : Client.Controls.Timeline.ViewModelWithSubscriptions
{
    private ILogger _logger;

    protected ILogger Logger => _logger ??= Serilog.Log.ForContext(GetType());

    /// <summary>
    /// Gets the disk usage details
    /// </summary>
    public ObservableCollection<DiskSpaceDetailViewModel> DiskSpaceDetails { get; } = new();

    /// <summary>
    /// Gets an observable sequence of low disk space notifications
    /// </summary>
    public virtual IObservable<DiskSpaceLimitMarker> LowDiskSpaceReached => _lowDiskSpaceReached;

    /// <summary>
    /// Gets a limit marker indicating a 10 gigabyte threshold.
    /// </summary>
    public DiskSpaceLimitMarker Marker10Gb { get; } = DiskSpaceUtilities.CreateLimitMarker(10737418240UL, clearFilesDaysOld: 1);

    /// <summary>
    /// Gets a limit marker indicating a 40 gigabyte threshold.
    /// </summary>
    public DiskSpaceLimitMarker Marker40Gb { get; } = DiskSpaceUtilities.CreateLimitMarker(42949672960UL, clearFilesDaysOld: 7);
        

    /// <summary>
    /// Starts as the all-zero, no-free-space value so bindings never see null before the first
    /// refresh completes.
    /// </summary>
    private DiskUsage _lastDiskUsage = UnknownDiskUsage;
    /// <summary>
    /// Replays only the latest marker, so a subscriber that attaches late still gets the most
    /// recent low-space warning.
    /// </summary>
    private readonly ReplaySubject<DiskSpaceLimitMarker> _lowDiskSpaceReached = new(1);

    /// <summary>
    /// A command to refresh the disk usage
    /// </summary>
    public ICommand RefreshDiskUsageCommand { get; private set; }

    /// <summary>
    /// Gets or sets a value indicating whether any data is loading
    /// </summary>
    [Reactive] public partial bool IsLoading { get; set; }

    /// <summary>
    /// Gets or sets the disk usage
    /// </summary>
    [Reactive]
    public partial DiskUsage DiskUsage { get; private set; }

    /// <summary>
    /// Gets the details info block for downloads 
    /// </summary>
    public DiskSpaceDetailViewModel ImportsDiskSpaceDetail { get; }

    /// <summary>
    /// Gets the details info block for exports 
    /// </summary>
    public DiskSpaceDetailViewModel ExportsDiskSpaceDetail { get; }

    /// <summary>
    /// Gets the details info for video cache
    /// </summary>
    public DiskSpaceDetailViewModel VideoCacheDiskSpaceDetail { get; }

    private readonly IApplication _application;

    private readonly IClearCacheNowHandler _clearCacheNowHandler;
    private readonly IMediaCacheCleanupService _mediaCacheCleanupService;
    private readonly IExportFolderProvider _exportFolderProvider;
    private readonly Pelberia.Data.IUserContext _userContext;

    protected readonly IStorageLocator StorageStatsProvider;

    protected readonly IDispatcher Dispatcher;

    private readonly IFileSystemHelper _fileSystemHelper;

    /// <summary>
    /// Initializes a new instance of the <see cref="DiskUsageStatsViewModel"/> class.
    /// </summary>
    /// <param name="appBroker">The application broker</param>
    /// <param name="contextBroker">The context broker</param>
    /// <param name="storageLocator">A service locator for data file storages</param>
    /// <param name="exportFolderProvider">Provides the user specific folder in the downloads directory used for exported media </param>
    /// <param name="fileSystemHelper">Provides helper methods to manipulate the application file system</param>
    /// <param name="clearCacheNowHandler">Handles clear cache actions</param>
    /// <param name="mediaCacheCleanupService">Cleanup service for the media cache</param>
    public DiskUsageStatsViewModel(AppBroker appBroker, ContextBroker contextBroker, IStorageLocator storageLocator, IExportFolderProvider exportFolderProvider,
        IFileSystemHelper fileSystemHelper, IClearCacheNowHandler clearCacheNowHandler, IMediaCacheCleanupService mediaCacheCleanupService)
    {
        // Set first so the non-null contract on DiskUsage holds before any subscription below
        // reads it.
        DiskUsage = UnknownDiskUsage;

        _application = appBroker.Application;
        _userContext = contextBroker.UserContext;
        Dispatcher = appBroker.Dispatcher;

        StorageStatsProvider = storageLocator ?? throw new ArgumentNullException(nameof(storageLocator));
        _exportFolderProvider = exportFolderProvider;

        _fileSystemHelper = fileSystemHelper ?? throw new ArgumentNullException(nameof(fileSystemHelper));
        _clearCacheNowHandler = clearCacheNowHandler ?? throw new ArgumentNullException(nameof(clearCacheNowHandler));
        _mediaCacheCleanupService = mediaCacheCleanupService;

        ImportsDiskSpaceDetail = new DiskSpaceDetailViewModel
        {
            Title = "Imports",
            IconResourceName = "DiskUsageImports",
            InfoTooltip = Strings.DiskUsageImportsInfoText
        };

        ExportsDiskSpaceDetail = new DiskSpaceDetailViewModel
        {
            Title = "Exports",
            IconResourceName = "DiskUsageExports",
            CommandText = "View",
            CommandTooltip = "Open Exports folder",
            Command = ReactiveUI.ReactiveCommand.Create(() =>
            {
                var path = GetUserExportFolderOrNull();
                if(!string.IsNullOrEmpty(path))
                    _application.NavigateToUri(path);
            })
        };

        VideoCacheDiskSpaceDetail = new DiskSpaceDetailViewModel
        {
            Title = "Video Cache",
            IconResourceName = "DiskUsageVideoCache",
            CommandText = "Clear",
            CommandTooltip = "Clear Cache now",
            Command = ReactiveUI.ReactiveCommand.CreateFromTask(async () =>
            {
                // Runs the clear action on a pool thread and reports success, keeping the file
                // deletion off the UI thread.
                await _clearCacheNowHandler.ClearCacheNow((action, _) => Task.Run(() =>
                {
                    action();
                    return true;
                }));
            })
        };

        DiskSpaceDetails.Add(ImportsDiskSpaceDetail);
        DiskSpaceDetails.Add(ExportsDiskSpaceDetail);
        DiskSpaceDetails.Add(VideoCacheDiskSpaceDetail);

        // refresh disk usage (until the app is terminated)
        Observable.Timer(TimeSpan.FromSeconds(15), TimeSpan.FromSeconds(30))
            .Subscribe(interval => RefreshDiskUsage(interval % 10 == 0))
            .DisposeWith(Disposables);

        _lowDiskSpaceReached.DisposeWith(Disposables);

        // Manual refresh always does a full update and runs off the UI thread so the scan does not
        // block the view.
        RefreshDiskUsageCommand = ReactiveUI.ReactiveCommand.CreateFromTask(() => Task.Run(() => RefreshDiskUsage(true)))
            .DisposeWith(Disposables);

        // All three detail blocks share the same total, so each bar shows its part of the overall
        // used size.
        this.WhenAnyValue(x => x.DiskUsage).Subscribe(x =>
        {
            ImportsDiskSpaceDetail.TotalSpace = x.TotalUsedSize;
            ExportsDiskSpaceDetail.TotalSpace = x.TotalUsedSize;
            VideoCacheDiskSpaceDetail.TotalSpace = x.TotalUsedSize;

            ImportsDiskSpaceDetail.UsedSpace = x.ImportsSize;
            ExportsDiskSpaceDetail.UsedSpace = x.ExportsSize;
            VideoCacheDiskSpaceDetail.UsedSpace = x.CacheSize;

            ImportsDiskSpaceDetail.ProtectedSpace = x.ProtectedImportsSize;
            ExportsDiskSpaceDetail.ProtectedSpace = x.ProtectedExportsSize;
            VideoCacheDiskSpaceDetail.ProtectedSpace = x.ProtectedCacheSize;
        }).DisposeWith(Disposables);

        // Starts an immediate full scan so the panel fills in before the timer's first tick at 15
        // seconds.
        Task.Run(() => RefreshDiskUsage(true));
    }

    /// <summary>
    /// Called from the timer, the command and startup, so it can run on pool threads; only the
    /// final assignment is sent to the dispatcher. With the timer firing every 30 seconds, ticks 0,
    /// 10, 20 and so on ask for a full update, which is one in every ten ticks, about every five
    /// minutes.
    /// </summary>
    private void RefreshDiskUsage(bool fullUpdate)
    {
        try
        {
            var updatedDiskUsage = CalculateDiskUsage(fullUpdate);

            // A marker is raised only when free space is known; with no value, no notification is
            // sent. The cast is unchecked, so a negative count would wrap to a very large unsigned
            // value.
            updatedDiskUsage.FreeSpaceOnDisk.Bind(freeSpace => 
                DiskSpaceUtilities.TryGetLowDiskSpaceLimitMarker(unchecked((ulong)freeSpace), Marker10Gb, Marker40Gb))
                    .IfSome(reachedLimitMarker => _lowDiskSpaceReached.OnNext(reachedLimitMarker));

            // DiskUsage drives the bound view and the detail subscription, so it is set on the UI
            // thread.
            Dispatcher.BeginInvoke(() =>
            {
                DiskUsage = updatedDiskUsage;
            });
        }

        catch(Exception ex)
        {
            // Errors are logged and swallowed so one failed scan neither stops the timer nor
            // faults the command.
            Logger.Error(ex, "Disk usage get error");
        }
    }
    

    private static readonly DiskUsage UnknownDiskUsage = new(
        FreeSpaceOnDisk: Optional<long>.None,
        TotalSpaceOnDisk: Optional<long>.None,
        ImportsSize: 0,
        ExportsSize: 0,
        CacheSize: 0,
        ProtectedImportsSize: 0,
        ProtectedExportsSize: 0,
        ProtectedCacheSize: 0);

    /// <summary>
    /// A full update measures the folders again; otherwise only the disk's free and total space are
    /// read again and the folder sizes of the last full update stay.
    /// </summary>
    private DiskUsage CalculateDiskUsage(bool fullUpdate)
    {
        var usage = _lastDiskUsage;

        if (fullUpdate)
        {
            // Cache files the cleanup may not delete are the protected part of the cache.
            var gainedSpace = _mediaCacheCleanupService?.GetRegainedDiskSpace(0);

            usage = usage with
            {
                CacheSize = GetDirSize(StorageStatsProvider.VideoCache),
                ImportsSize = GetDirSize(StorageStatsProvider.LocalVideoCache),
                ExportsSize = GetUserExportDirSize(),
                ProtectedCacheSize = gainedSpace is null ? 0 : gainedSpace.AllFilesSpace - gainedSpace.AllowedFilesOnlySpace
            };
        }

        var freeSpace = _fileSystemHelper.GetAvailableFreeSpace(StorageStatsProvider.Root);
        var totalSpace = _fileSystemHelper.GetTotalSize(StorageStatsProvider.Root);

        _lastDiskUsage = usage with
        {
            FreeSpaceOnDisk = freeSpace.HasValue ? freeSpace.Value : Optional<long>.None,
            TotalSpaceOnDisk = totalSpace.HasValue ? totalSpace.Value : Optional<long>.None
        };

        return _lastDiskUsage;
    }

    private long GetDirSize(string path) =>
        !string.IsNullOrEmpty(path) && _fileSystemHelper.DirectoryExists(path) ? _fileSystemHelper.GetDirSize(path) : 0;

    /// <summary>
    /// Returns 0 when there is no signed-in user, so the export size then counts as empty.
    /// </summary>
    private long GetUserExportDirSize()
    {
        var path = GetUserExportFolderOrNull();
        return !string.IsNullOrEmpty(path) ? _fileSystemHelper.GetDirSize(path) : 0;
    }

    private string GetUserExportFolderOrNull()
    {
        // Without a current user there is no export folder; the folder is created on demand for a
        // known user.
        var userName = _userContext.Current?.UserName;

        return userName is null
            ? null
            : _exportFolderProvider.GetOrCreateExportFolder(userName, "MyEdits");
    }
}
