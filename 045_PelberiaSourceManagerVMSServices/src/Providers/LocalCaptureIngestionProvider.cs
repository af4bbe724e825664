/*
 * Runs a local capture job from start to end: it picks the capture kind, starts the session,
 * registers the asset and waits for the encoder to exit. A finally block then disconnects the
 * session and stores the capture's length and disk size on the asset. A non-null encoder error
 * becomes a fatal LocalCaptureIngestionException, while cancellation ends the job without an
 * exception. While the capture runs, pause requests go from the job to the session and memory
 * usage goes from the session to the job. The first preview URLs go to the live preview manager.
 */
using System.ComponentModel;
using Serilog;
using Pelberia.Client.Media;
using Pelberia.Client.Media.Core.Lookup;
using Pelberia.Client.Media.Core.Utilities;
using Pelberia.Client.Media.Exceptions;
using Pelberia.Client.Media.Services;
using Pelberia.SourceManager.VMS.Services.Interfaces;
using Pelberia.SourceManager.VMS.Services.Jobs;
using Pelberia.Vid.Sdk.Model.Common;

namespace Pelberia.SourceManager.VMS.Services.Providers;

/// <summary>
/// Puts the encoder error's message, stack trace and type into its text and reports itself as
/// fatal.
/// </summary>
internal class LocalCaptureIngestionException(string resultMessage, string resultStackTrace, ErrorType resultType) : MediaSyncException($"Result: {resultMessage}, Stack: {resultStackTrace}, Type: {resultType}")
{
    public override bool IsFatal => true;
    public override string FriendlyMessage => $"Local capture ingestion error";
}

public class LocalCaptureIngestionProvider : MediaSyncProviderBase<LocalCaptureIngestionJob>
{
    private readonly ILocalCapture _localCapture;
    private readonly ILocalStoragePathBuilder _localStoragePathBuilder;
    private readonly IAssetUpdaterService _assetUpdaterService;
    private readonly ILivePreviewManager? _livePreviewManager;

    public LocalCaptureIngestionProvider(
        ILocalCapture localCapture,
        IAssetUpdaterService assetUpdaterService,
        ILocalStoragePathBuilderFactory localStoragePathBuilderFactory,
        ILivePreviewManager? livePreviewManager,
        IMediaFileAnalyzer mediaFileAnalyzer
        
    )
        : base(mediaFileAnalyzer)
    {
        _localCapture = localCapture;
        // Built with permanent storage, the same root the capture writes to, so the length and
        // size are read from the captured files.
        _localStoragePathBuilder = localStoragePathBuilderFactory.Create(permanent: true);
        _assetUpdaterService = assetUpdaterService;
        _livePreviewManager = livePreviewManager;
    }

    /// <summary>
    /// Compares exact runtime types, so a job of a type derived from LocalCaptureIngestionJob is
    /// not handled.
    /// </summary>
    protected override bool CanHandleInternal(LocalCaptureIngestionJob job) =>
        job.GetType() == typeof(LocalCaptureIngestionJob);

    protected override Task<bool> Exists(LocalCaptureIngestionJob job) => Task.FromResult(false);

    protected override async Task ProcessInternal(LocalCaptureIngestionJob job, CancellationToken token)
    {
        job.NoRetry();
        // Preview starts unless the job asked for performance mode. Device and server URL fields
        // are dereferenced with null-forgiving operators, so they must be set for the matching
        // type. An unknown type throws before any session exists.
        var session = job.LocalCaptureType switch
        {
            LocalCaptureType.LowFrictionVideo => _localCapture.StartLfv(job.CaptureDevice!, job.AudioCaptureDevice!, job.AssetId, job.AssetTitle,
                startPreview: !job.StartCapturePerformanceMode, token),
            LocalCaptureType.RtmpServer => _localCapture.StartRtmpServer(job.AssetId, job.AssetTitle,
                startPreview: !job.StartCapturePerformanceMode, token),
            LocalCaptureType.NetworkClient => _localCapture.StartRtmpClient(job.RemoteServerUrl!, job.AssetId,
                job.AssetTitle, startPreview: !job.StartCapturePerformanceMode, token),
            _ => throw new InvalidEnumArgumentException(nameof(job.LocalCaptureType), (int)job.LocalCaptureType,
                typeof(LocalCaptureType))
        };
        
        // Start Job and wait for finish
        session.StartProcess();


        session.PreviewUrlsCreated += OnStarted;
        job.MemoryUsage = session.MemoryUsage;
        job.PauseChanged += OnPauseChanged;

        Error? result;

        try
        {
            // Registering before the wait lets the final UpdateAsset find the asset; if the data
            // provider returns nothing, that update only logs a warning.
            await _assetUpdaterService.RegisterAsset(job.AssetId);
            // Cancelling the token cancels this Task, and the resulting TaskCanceledException
            // derives from OperationCanceledException, which the first catch swallows.
            result = await session.Task;
            // A null result means the encoder exited without error.
            if (result is not null) throw new LocalCaptureIngestionException(result.Message, result.StackTrace, result.Type);
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception)
        {
            throw;
        }
        finally
        {
            job.PauseChanged -= OnPauseChanged;
            job.MemoryUsage = null;
            // Disconnect awaits the monitor's Stop, so the encoder process has been stopped before
            // the files are measured.
            await session.Disconnect().ConfigureAwait(false);

            //Store length
            var length = await GetVideoLength(_localStoragePathBuilder.GetMasterPlaylistPath(job.AssetId));
            var size = _localStoragePathBuilder.GetAssetSizeOnDisk(job.AssetId);

            // The change is queued for the asset updater's background processor rather than
            // applied here; when no length is found, the asset keeps its old length.
            _assetUpdaterService.UpdateAsset(job.AssetId, asset =>
            {
                asset.SizeOnDisk = size;
                if (length != null)
                {
                    asset.Length = length.Value;
                }
            });
        }

        return;

        void OnStarted(object? sender, IPreviewUrlsSet? url)
        {
            // Unsubscribing itself means only the first preview URL set reaches the live preview
            // manager; failures of that call are logged, not thrown.
            session.PreviewUrlsCreated -= OnStarted;
            _livePreviewManager?.HandleCaptureStarted(session.Monitor, url)
                .Forget(e => { Log.Error(e, "Capture started event failed"); });
        }

        void OnPauseChanged(object? sender, PauseEventArgs args)
        {
            // Pause and resume go straight to the session's monitor.
            if (args.IsPaused)
            {
                session?.Monitor?.Pause();
            }
            else
            {
                session?.Monitor?.Resume();
            }
        }
    }

    protected override Task RevertInternal(LocalCaptureIngestionJob job) => Task.CompletedTask;
}
