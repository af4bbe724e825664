/*
 * Runs live captures and file imports as media-sync jobs tied to newly created assets.
 * StartLiveCapture builds the asset and one ingestion job inside a waiting dialog. It keeps the
 * job in _ingestionJob, with its handlers and memory feed grouped in _ingestionJobCleanup. On
 * connection it schedules an optional upload; otherwise it cancels the job and deletes the asset.
 * The job's state handler creates and completes _stopCaptureCompleted, which StopCaptureAsync
 * awaits after cancelling. Stop, pause and resume go through RequestIngestionJobAction, and
 * imports record an original-video link and may schedule an MP4 ingestion.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using ReactiveUI;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Serilog;
using Pelberia.Client.Media;
using Pelberia.Client.Media.Core.Contracts;
using Pelberia.Client.Media.Core.Utilities;
using Pelberia.Client.Media.Interfaces;
using Pelberia.Client.Media.Sync.TelemetryEvents;
using Pelberia.Data;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Interfaces.Services;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Model;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.ViewModel;
using Pelberia.Editor.Services;
using LanvaLix.Assets;
using LanvaLix.Sport;
using Pelberia.SourceManager.VMS.Services.Extensions;
using Pelberia.SourceManager.VMS.Services.Interfaces;
using Pelberia.SourceManager.VMS.Services.Jobs;
using Uri = System.Uri;
using VidDevice = Pelberia.Vid.Sdk.Model.Encode.Device;

namespace Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Services;

using Logger = Pelberia.Data.Logger;
using Asset = LanvaLix.Assets.Asset;

public class LiveCaptureService : ILiveCaptureService
{
    private readonly IMediaSyncService _mediaSyncService;
    private readonly IAssetManager _assetManager;
    private readonly IWaitingConnectionService _waitingConnectionService;
    private readonly IOriginalVideoLinkProvider _originalVideoLinkProvider;
    private readonly IMediaFileAnalyzer _mediaFileAnalyzer;
    /// <summary>
    /// Only one capture job is held at a time; it becomes null when its cleanup runs, and the
    /// query, pause, resume and stop methods check for that.
    /// </summary>
    private LocalCaptureIngestionJob _ingestionJob;
    /// <summary>
    /// Groups the job, its event unsubscriptions and the memory-usage subscription so one Dispose
    /// tears them all down; set to null after a terminal job state.
    /// </summary>
    private CompositeDisposable _ingestionJobCleanup = new();
    /// <summary>
    /// Null until the job reaches InProgress or Pausing; completed with true and cleared on a
    /// terminal state, which is the signal StopCaptureAsync waits for.
    /// </summary>
    private TaskCompletionSource<bool> _stopCaptureCompleted;
    /// <summary>
    /// Set while StopCaptureAsync runs, so a second stop request first waits on the pending
    /// completion.
    /// </summary>
    private bool _isStoppingCapture;

    /// <summary>
    /// Starts at 0 and is pushed back to 0 when the job's cleanup runs; as a BehaviorSubject it
    /// replays the latest value to each new MemoryUsage subscriber.
    /// </summary>
    private readonly BehaviorSubject<ulong> _memoryUsageSubject = new(0);
    public event Action LiveCaptureStateChanged;
    public IObservable<ulong> MemoryUsage => _memoryUsageSubject.AsObservable();

    public LiveCaptureService(IMediaSyncService mediaSyncService, IAssetManager assetManager,
        IWaitingConnectionService waitingConnectionService, IOriginalVideoLinkProvider originalVideoLinkProvider,
        IMediaFileAnalyzer mediaFileAnalyzer)
    {
        _mediaSyncService = mediaSyncService;
        _assetManager = assetManager;
        _waitingConnectionService = waitingConnectionService;
        _originalVideoLinkProvider = originalVideoLinkProvider;
        _mediaFileAnalyzer = mediaFileAnalyzer ?? throw new ArgumentNullException(nameof(mediaFileAnalyzer));
    }

    /// <summary>
    /// Returns the new asset once a connection is made. It returns null when the wait ends without
    /// one. It throws a wrapping exception when showing the dialog failed, or when the job ended in
    /// Ended or Failed without a connection.
    /// </summary>
    public async Task<Asset> StartLiveCapture(
       string assetName,
       DateTime recordingDate,
       IngestionSource source,
       IngestionSource audioSource,
       GameType gameType,
       string assignedGameId,
       object assignedGame,
       bool doUploadToCloud,
       bool startCapturePerformanceMode,
       Uri rtmpServerUrl)
    {
        Log.Verbose($"Starting {nameof(StartLiveCapture)}");
        Asset asset = null;
        AssetViewModel assetModel = null;

        // Captured by the state handler below, so a job that ends before connecting can be
        // reported after Show returns.
        Exception ingestionJobException = null;
        var waitingDialog = _waitingConnectionService.CreateWaitingDialog();
        // Runs inside the waiting dialog; asset and assetModel are built here, so they stay null
        // if the dialog ends before this step creates them.
        waitingDialog.OnInit = async () =>
        {
            waitingDialog.BusyText = "Creating video asset...";

            asset = CreateAsset(assetName, recordingDate, gameType, assignedGameId, assignedGame,
                doUploadToCloud, RecordingSource.Live);
            // The configure callback marks the view model as live before it is returned.
            assetModel = await _assetManager.CreateAsync(asset, am => { am.IsLiveAsset = true; });
            Log.Verbose("Created asset {AssetModelId} for {AssetId}", assetModel.Model.Id, assetModel.AssetId);

            await assetModel.Process(AssetProcessingState.LiveStream, async () =>
            {
                // Used as the job's audio device only in the capture-device branch of
                // GetIngestionJob.
                var device = audioSource.DeviceOrNullIfNoneAudio();
                // Releasing the previous cleanup first, while _ingestionJob still points at its job,
                // keeps a leftover job from one earlier capture from staying subscribed to this service.
                _ingestionJobCleanup?.Dispose();
                _ingestionJob = GetIngestionJob(
                    source,
                    startCapturePerformanceMode,
                    rtmpServerUrl,
                    asset,
                    device
                );

                // A fresh container is needed because the previous one was just disposed, and a
                // disposed CompositeDisposable disposes anything added later at once.
                _ingestionJobCleanup = new CompositeDisposable();
                // Runs when the cleanup is disposed: it reads the _ingestionJob field at that
                // moment, detaches both handlers, clears the field, notifies listeners and resets
                // reported memory to 0.
                Disposable.Create(() =>
                {
                    _ingestionJob.PauseChanged -= OnPauseChanged;
                    _ingestionJob.OnStateChanged -= HandleOnStateChanged;
                    _ingestionJob = null;
                    LiveCaptureStateChanged?.Invoke();
                    _memoryUsageSubject.OnNext(0);
                }).DisposeWith(_ingestionJobCleanup);

                _ingestionJob.DisposeWith(_ingestionJobCleanup);
                // Subscribed before RegisterJob, so the handler sees state changes raised once the
                // job is queued.
                _ingestionJob.OnStateChanged += HandleOnStateChanged;

                _ingestionJob.PauseChanged += OnPauseChanged;

                _mediaSyncService.RegisterJob(_ingestionJob);
                await assetModel.AddEvent("Capture Scheduled ...");
                assetModel.AssetOperationsMonitor.RegisterJob(_ingestionJob);
            });
        };
        // These local functions capture waitingDialog and ingestionJobException from this call, so
        // each capture gets its own handler instances.
        void OnPauseChanged(object sender, PauseEventArgs args)
        {
            LiveCaptureStateChanged?.Invoke();
        }

        void HandleOnStateChanged(MediaSyncJobState state)
        {
            // The completion source is created once the capture runs (InProgress) or pauses. Stopping
            // is done by cancel, so a stop request made before any such transition returns at once.
            if (state is MediaSyncJobState.InProgress or MediaSyncJobState.Pausing && _stopCaptureCompleted == null)
            {
                _stopCaptureCompleted = new TaskCompletionSource<bool>();
            }

            switch (state)
            {
                case MediaSyncJobState.Pending:
                case MediaSyncJobState.InProgress:
                case MediaSyncJobState.Pausing:
                case MediaSyncJobState.Finalizing:
                    break;
                default:
                {
                    // Any state other than waiting, running, Pausing or Finalizing counts as terminal here. Only
                    // Ended and Failed record an exception; Ended is included as well, because
                    // ending before a connection is an error for the caller.
                    if (state is MediaSyncJobState.Ended or MediaSyncJobState.Failed)
                    {
                        // The job's own Error text is preferred; a null or empty Error falls back
                        // to a generic message.
                        ingestionJobException = !string.IsNullOrEmpty(_ingestionJob?.Error)
                            ? new Exception(_ingestionJob.Error)
                            : new Exception("Live capture ingestion job failed");
                    }

                    // Clearing the field after SetResult keeps a later terminal state from
                    // completing the same source twice, while StopCaptureAsync still awaits the
                    // instance it read earlier.
                    _stopCaptureCompleted?.SetResult(true);
                    _stopCaptureCompleted = null;
                    // Disposing runs the teardown action above (null _ingestionJob, memory back to
                    // 0) and disposes the job; the null assignment lets the later ?.Dispose skip
                    // it.
                    if (_ingestionJobCleanup != null)
                    {
                        _ingestionJobCleanup.Dispose();
                        _ingestionJobCleanup = null;
                    }

                    waitingDialog.Close();
                    break;
                }
            }

            // Raised for every state, non-terminal ones included, after any teardown above.
            LiveCaptureStateChanged?.Invoke();
        }

        waitingDialog.OnWait = async () =>
        {
            waitingDialog.BusyText = "Waiting for connection...";
            await assetModel.AddEvent("Waiting for connection ...");
            waitingDialog.AssetId = asset.AssetId;
        };

        // Stays false when Show throws, so the cancel-and-delete branch below also runs after an
        // error.
        var isConnected = false;
        Exception exception = null;
        try
        {
            isConnected = await waitingDialog.Show();
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Cannot establish connection");
            exception = ex;

            await waitingDialog.Close();
        }

        if (isConnected)
        {
            if (_ingestionJob != null)
            {
                // The null-conditional skips both Subscribe and DisposeWith when the job exposes
                // no MemoryUsage; otherwise the subscription ends with the rest of the job's
                // cleanup.
                _ingestionJob.MemoryUsage
                    ?.Subscribe(_memoryUsageSubject)
                    .DisposeWith(_ingestionJobCleanup);
                // Upload mirrors doUploadToCloud from CreateAsset; the upload job is given the
                // ingestion job it follows.
                if (asset.Upload)
                {
                    var uploadJob =
                        new UploadLiveAssetJob(asset.AssetId, asset.Name, _ingestionJob,
                            new TelemetryVideoMetadata());
                    // Events and monitoring are added only when the sync service accepts the job.
                    if (_mediaSyncService.RegisterJob(uploadJob))
                    {
                        await assetModel.AddEvent("Live Upload Scheduled ...");
                        assetModel.AssetOperationsMonitor.RegisterJob(uploadJob);
                    }
                }
            }
        }
        else
        {
            if (_ingestionJob != null)
            {
                try
                {
                    // A failing cancel is only logged, so the asset is still deleted below.
                    _ingestionJob.Cancel(false, "Canceled by user");
                }
                catch (Exception jobEx)
                {
                    Log.Error(jobEx, "Cannot cancel ingestion job {IngestionJobId}", _ingestionJob.Id);
                }

                // The null-conditional covers the case where a terminal state has already disposed
                // and cleared the cleanup.
                _ingestionJobCleanup?.Dispose();
            }

            // assetModel is null when the dialog ended before OnInit created it; delete failures
            // are logged and not rethrown.
            if (assetModel != null)
            {
                try
                {
                    await _assetManager.DeleteLocalAndRemoteAsync(assetModel);
                }
                catch (Exception deleteEx)
                {
                    Log.Error(deleteEx, "Cannot delete asset {AssetModelId} for {AssetId}",
                        assetModel.Model.Id, assetModel.AssetId);
                }
            }

            // Clearing asset makes the method return null when no error is raised.
            asset = null;
        }


        // A dialog exception takes precedence. For example, if the job fails before connecting and
        // Show returns false, the job's exception becomes the inner exception of "Live capture
        // error".
        if (!isConnected && ingestionJobException != null && exception == null)
        {
            exception = ingestionJobException;
        }

        if (exception != null)
        {
            throw new Exception("Live capture error", exception);
        }

        return asset;
    }

    /// <summary>
    /// Guards are tested in order. A local RTMP stream gets a job with no URL or device. A remote
    /// RTMP or RTSP stream gets rtmpServerUrl. Anything else is captured from source.Device with
    /// the given audio device.
    /// </summary>
    private static LocalCaptureIngestionJob GetIngestionJob(
        IngestionSource source,
        bool startCapturePerformanceMode,
        Uri rtmpServerUrl,
        Asset asset,
        VidDevice audioDevice
    ) => source.Device switch
    {
        _ when source.Device.IsLocalRtmpStream() => new LocalCaptureIngestionJob(
            asset.AssetId,
            asset.Name,
            startCapturePerformanceMode,
            id: null
        ),
        _ when source.Device.IsRemoteRtmpStream() || source.Device.IsRemoteRtspStream() => new LocalCaptureIngestionJob(
            rtmpServerUrl,
            asset.AssetId,
            asset.Name,
            startCapturePerformanceMode,
            id: null
        ),
        _ => new LocalCaptureIngestionJob(
            source.Device,
            audioDevice,
            asset.AssetId,
            asset.Name,
            startCapturePerformanceMode,
            id: null
        )
    };

    /// <summary>
    /// Creates an import asset, records its original-video link, and then either schedules an HLS
    /// conversion or only refreshes the asset.
    /// </summary>
    public async Task<Asset> StartImport(string assetName,
        DateTime recordingDate,
        GameType gameType,
        string assignedGameId,
        object assignedGame,
        bool doUploadToCloud,
        string sourceFilePath,
        bool? videoOnly,
        bool isTransmux,
        bool convertToHls)
    {
        Log.Verbose($"Starting {nameof(StartImport)}");


        var length = await GetVideoLength(sourceFilePath, _mediaFileAnalyzer);
        // Lazy import needs a known duration. Example: if analysis throws, length is null, so
        // convertToHls becomes true and the asset gets Length 00:00:00.
        if (!convertToHls && (length == null || length == TimeSpan.Zero))
        {
            Log.Warning("Can't determine video length. Can't use the lazy import feature, file: {SourceFile}",
                sourceFilePath);
            convertToHls = true;
        }

        // length.GetValueOrDefault() is never null, so CreateAsset always sets Length here, to
        // zero when the length is unknown.
        var asset = CreateAsset(
            assetName,
            recordingDate,
            gameType,
            assignedGameId,
            assignedGame,
            doUploadToCloud,
            RecordingSource.Import,
            length.GetValueOrDefault());

        // IsLiveAsset is true exactly when conversion to HLS is scheduled below.
        var assetModel = await _assetManager.CreateAsync(asset, am => { am.IsLiveAsset = convertToHls; });
        Log.Verbose("Created asset {AssetModelId} for {AssetId}", assetModel.Model.Id, assetModel.AssetId);

        // The link is recorded in both branches; a null videoOnly is stored as false, while the
        // conversion path receives it unchanged.
        StartLateImport(sourceFilePath, length ?? TimeSpan.Zero, isTransmux, asset, videoOnly ?? false);

        if (convertToHls)
        {
            await ContinueLateImportOrStartConvert(assetModel, asset, sourceFilePath, videoOnly, isTransmux);
        }
        else
        {
            await _assetManager.RefreshAsync(assetModel);
        }

        return asset;
    }

    /// <summary>
    /// Creates or updates the original-video link keyed by AssetId, holding the source path,
    /// duration and import flags.
    /// </summary>
    private void StartLateImport(string sourceFilePath, TimeSpan length, bool isTransmux, Asset asset, bool videoOnly = false)
    {
        var details = new OriginalVideoLinkData
        {
            CreatedDate = asset.Created, 
            Title = asset.Name, 
            OriginalVideoPath = sourceFilePath, 
            Duration = length, 
            IsTransmux = isTransmux,
            VideoOnly = videoOnly

        };

        _originalVideoLinkProvider.CreateOrUpdateLink(asset.AssetId, details);
    }

    /// <summary>
    /// Schedules an MP4 ingestion inside the asset's ScheduledImport processing state, followed by
    /// an upload job when the asset is marked for upload.
    /// </summary>
    public async Task ContinueLateImportOrStartConvert(
        AssetViewModel assetViewModel,
        Asset asset,
        string sourceFilePath,
        bool? videoOnly,
        bool isTransmux)
    {
        Log.Verbose("Created asset {AssetModelId} for {AssetId}", assetViewModel.Model.Id, assetViewModel.AssetId);

        await assetViewModel.Process(AssetProcessingState.ScheduledImport, async () =>
        {
            var mp4Ingestion = new Mp4IngestionJob(asset.AssetId, asset.Name, sourceFilePath, videoOnly: videoOnly, isTransmux: isTransmux);
            // This second reference is not cleared by the state handler, so it still holds the job
            // when the upload job is built.
            var ingestionJob = mp4Ingestion;
            mp4Ingestion.OnStateChanged += OnMp4IngestionStateChanged;

            void OnMp4IngestionStateChanged(MediaSyncJobState state)
            {
                // Detaches on the first state other than Pausing or Finalizing; nulling the
                // variable makes the null check block a second detach.
                if (state != MediaSyncJobState.Pausing &&
                    state != MediaSyncJobState.Finalizing &&
                    mp4Ingestion != null)
                {
                    mp4Ingestion.OnStateChanged -= OnMp4IngestionStateChanged;
                    mp4Ingestion = null;
                }
            }

            if (_mediaSyncService.RegisterJob(mp4Ingestion))
            {
                await assetViewModel.AddEvent("Import Scheduled ...");
                assetViewModel.AssetOperationsMonitor.RegisterJob(mp4Ingestion);
            }


            // The upload job is built from the ingestion job even if RegisterJob returned false (the
            // handler above clears mp4Ingestion as soon as the job is queued).
            if (asset.Upload)
            {
                var uploadJob = 
                    new UploadLiveAssetJob(asset.AssetId, asset.Name, ingestionJob, new TelemetryVideoMetadata());
                if (_mediaSyncService.RegisterJob(uploadJob))
                {
                    await assetViewModel.AddEvent("Live Upload Scheduled ...");
                    assetViewModel.AssetOperationsMonitor.RegisterJob(uploadJob);
                }
            }
        });
    }

    /// <summary>
    /// Builds an Asset with a fresh GUID string as its id; Length is set only when a value is
    /// passed.
    /// </summary>
    private static Asset CreateAsset(string assetName,
        DateTime recordingDate,
        GameType gameType,
        string assignedGameId,
        object assignedGame,
        bool doUploadToCloud,
        RecordingSource recordingSource,
        TimeSpan? length = default)
    {
        var asset = new Asset
        {
            AssetId = Guid.NewGuid().ToString(),
            Source = recordingSource,
            Name = assetName,
            Created = recordingDate,
            Upload = doUploadToCloud
        };
        if (length.HasValue)
        {
            asset.Length = length.Value;
        }

        // Practice and Exhibition set their flags. Official attaches the game when assignedGame is
        // a Game and otherwise only sets IsGame. NotSet and any other value leave the flags unset.
        switch (gameType)
        {
            case GameType.Practice:
                asset.IsPractice = true;
                break;
            case GameType.Exhibition:
                asset.IsExhibition = true;
                break;
            case GameType.Official:
                if (assignedGame is Game game)
                {
                    asset.SetGame(game);
                }
                else
                {
                    asset.IsGame = true;
                }

                break;
            case GameType.NotSet:
            default:
                break;
        }

        return asset;
    }

    /// <summary>
    /// Returns null both when the analyzer reports no media info and when it throws; the exception
    /// is logged, not rethrown.
    /// </summary>
    private static async Task<TimeSpan?> GetVideoLength(string sourceFilePath,
        IMediaFileAnalyzer mediaFileAnalyzer)
    {
        try
        {
            var mediaInfo = await mediaFileAnalyzer.GetMediaInfo(sourceFilePath);
            return mediaInfo?.Duration;
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Cannot get Video Length {File}", sourceFilePath);
        }

        return default;
    }

    public async Task StopLiveCapture(string assetId)
    {
        // The reason string here is the one passed to the job's Cancel call.
        await RequestIngestionJobAction(assetId, async () => { await StopCaptureAsync("Stop live capture request"); });
    }

    private async Task StopCaptureAsync(string reason)
    {
        Logger.Verbose("Entering StopCaptureAsync with reason = {reason} and _isStoppingCapture = {isStoppingCapture}",
            reason, _isStoppingCapture);

        // Read once, so this call keeps awaiting the same instance after the state handler clears
        // the field. Null means the job has not reached InProgress or Pausing since the last
        // terminal state, so there is nothing to wait for.
        var tmpTcs = _stopCaptureCompleted;
        if (tmpTcs == null)
        {
            return;
        }

        if (_isStoppingCapture)
        {
            // After a concurrent stop finishes, the cleanup has usually cleared _ingestionJob, so
            // this call then returns at the null check.
            await tmpTcs.Task;
        }

        try
        {
            _isStoppingCapture = true;

            var lastJob = _ingestionJob;

            if (lastJob == null)
            {
                Logger.Verbose("Stopping capture with lastJob == null");
                return;
            }

            var assetVm = _assetManager.GetAsset(lastJob.AssetId);
            if (assetVm != null)
            {
                // The event is added only when the asset view model is found; the cancel below
                // runs either way.
                await assetVm.AddEvent(lastJob.Description + " - stopped");
            }
            else
            {
                Logger.Warning("Asset {AssetId} not found", lastJob.AssetId);
            }

            lastJob?.Cancel(false, reason);

            // Completes when HandleOnStateChanged sees a terminal state and calls SetResult.
            await tmpTcs.Task;

            Logger.Verbose("Stop capture completed: " + reason);
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "Unable to stop capture");
            throw;
        }
        finally
        {
            // Reset even when adding the event or cancelling throws, so later stop requests are
            // not held back.
            _isStoppingCapture = false;
        }
    }

    public async Task<IEnumerable<LiveCaptureTask>> GetRunningLiveCaptures()
    {
        try
        {
            // Yields at most one entry, for the current job whether it is paused or not.
            return _ingestionJob switch
            {
                { } job => [new LiveCaptureTask(job.AssetId, new LiveCaptureOptions(job.StartCapturePerformanceMode))],
                _ => []
            };
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "Could not get running live captures");
            return [];
        }
    }

    public async Task PauseLiveCapture(string assetId)
    {
        await RequestIngestionJobAction(assetId, async () => { await PauseCaptureAsync(); });
    }
    private async Task PauseCaptureAsync()
    {
        Logger.Verbose("Entering PauseCaptureAsync");

        var lastJob = _ingestionJob;

        if (lastJob == null)
        {
            Logger.Verbose("Pausing capture with lastJob == null");
            return;
        }

        // Listeners learn of the pause through the PauseChanged handler attached in
        // StartLiveCapture.
        lastJob.Pause();
    }

    public async Task ResumeLiveCapture(string assetId)
    {
        await RequestIngestionJobAction(assetId, async () => { await ResumeCaptureAsync(); });
    }
    public async Task<IEnumerable<LiveCaptureTask>> GetPausedLiveCaptures()
    {
        try
        {
            // Like GetRunningLiveCaptures, but yields the job only when IsPaused is true.
            return _ingestionJob switch
            {
                { IsPaused: true } job => [new LiveCaptureTask(job.AssetId, new LiveCaptureOptions(job.StartCapturePerformanceMode))],
                _ => []
            };
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "Could not get running live captures");
            return [];
        }
    }
    private async Task ResumeCaptureAsync()
    {
        Logger.Verbose("Entering ResumeCaptureAsync");

        var lastJob = _ingestionJob;

        if (lastJob == null)
        {
            Logger.Verbose("Resuming capture with lastJob == null");
            return;
        }

        // Resume mirrors pause: nothing happens when no job is held, and PauseChanged notifies
        // listeners.
        lastJob.Resume();
    }

    /// <summary>
    /// CallerMemberName fills callerName with the calling method, such as StopLiveCapture; it is
    /// used only in the log lines.
    /// </summary>
    private async Task RequestIngestionJobAction(string assetId, Func<Task> action, [CallerMemberName] string callerName = null)
    {
        Logger.Verbose("Requesting {method} with asset {@assetId}.", callerName, assetId);

        if (_ingestionJob == null)
        {
            Logger.Verbose("Cannot {method} because ingestion job is null.", callerName);
            return;
        }

        // Make sure user requests correct capture asset.
        // Otherwise he could silently pause/stop wrong asset.

        if (assetId == _ingestionJob.AssetId)
        {
            await action();
        }
        else
        {
            Logger.Verbose(
                "Cannot {method} because current captured asset is different than the one in the request.", callerName);
        }
    }
}
