/*
 * Ingests a local MP4 file as an asset by running an encoder process into local storage. It
 * registers the asset and starts the encoder with event handlers attached. When the process exits,
 * it records size and length on success. On failure or cancellation it deletes the partial "hls"
 * directory. A failed transmux marks the stored original-video link for transcoding. Exists treats
 * an asset as present only when every segment is local and final, and Cancel kills the process
 * through the token registration.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Serilog;
using Pelberia.Asset.DownloadClient;
using Pelberia.Asset.EncodeClient;
using Pelberia.Client;
using Pelberia.Client.Media;
using Pelberia.Client.Media.Core.Contracts;
using Pelberia.Client.Media.Core.Lookup;
using Pelberia.Client.Media.Core.Utilities;
using Pelberia.Client.Media.Services;
using LanvaLix.Assets;
using Pelberia.SourceManager.VMS.Services.Jobs;
namespace Pelberia.SourceManager.VMS.Services.Providers
{
    public class Mp4IngestionProvider : MediaSyncProviderBase<Mp4IngestionJob>
    {
        private readonly ILocalStoragePathBuilder _localStoragePathBuilder;
        private readonly IAssetUpdaterService _assetUpdaterService;
        private readonly IOriginalVideoLinkProvider _originalVideoLinkProvider;
        private readonly string _vidSdkLogLevel;
        private readonly IEncodeClientProvider _encodeClientProvider;
        private readonly IFileSystemHelper _fileSystemHelper;
        public Mp4IngestionProvider(
            ILocalStoragePathBuilderFactory localStoragePathBuilderFactory,
            IAssetUpdaterService assetUpdaterService,
            string vidSdkLogLevel,
            IMediaFileAnalyzer mediaFileAnalyzer,
            IEncodeClientProvider encodeClientProvider,
            IFileSystemHelper fileSystemHelper,
            IOriginalVideoLinkProvider originalVideoLinkProvider = null) : base(mediaFileAnalyzer)
        {
            // This one builder supplies every path used here: the output root, master playlist,
            // asset size and cleanup directory.
            _localStoragePathBuilder = localStoragePathBuilderFactory.Create(true);
            _assetUpdaterService = assetUpdaterService;
            _originalVideoLinkProvider = originalVideoLinkProvider;
            _vidSdkLogLevel = vidSdkLogLevel;
            _encodeClientProvider = encodeClientProvider;
            _fileSystemHelper = fileSystemHelper;
        }
        protected override bool CanHandleInternal(Mp4IngestionJob job)
        {
            // The check is on the exact type, so jobs whose type only derives from Mp4IngestionJob
            // are not handled.
            return job.GetType() == typeof(Mp4IngestionJob);
        }
        protected override async Task<bool> Exists(Mp4IngestionJob job)
        {
            bool assetExists;
            string outputLocation = _localStoragePathBuilder.GetRootPath();
            try
            {
                var downloader = new AssetDownloader(
                outputLocation,
                TimeSpan.Zero);
                var localAsset = await downloader.GetLocalAssetPresencePercent(null, job.AssetId, true, null);
                // Both conditions must hold. For example, 100 percent of segments that are not yet
                // final still counts as absent.
                assetExists = localAsset.localSegmentsPercent == 100 && localAsset.isFinal;
            }
            catch (Exception e)
            {
                // Any lookup error is logged and treated as "does not exist" instead of failing
                // the job.
                Log.Error(e, "Job Exists failed");
                assetExists = false;
            }
            return assetExists;
        }
        protected override async Task ProcessInternal(Mp4IngestionJob job, CancellationToken token)
        {
            // Registration comes first; if it throws, the method exits before NoRetry is called or
            // the encoder starts.
            await _assetUpdaterService.RegisterAsset(job.AssetId);
            job.NoRetry();
            string outputLocation = _localStoragePathBuilder.GetRootPath();
            var monitor = _encodeClientProvider.EncodeMp4(
                job.LocalFilePath,
                job.AssetId,
                outputLocation,
                job.IsTransmux,
                _vidSdkLogLevel,
                job.AssetTitle,
                videoOnly: job.VideoOnly,
                variant: EncodingConstants.ImportEncodingVariant);
            // Handlers are attached before StartProcess so that events raised once the process
            // runs reach them.
            monitor.ProgressChanged += (_, args) => job.Progress = args.Percent;
            monitor.LineReceived += (_, e) => Log.Information("VidSDK: {Line}", e.Line);
            monitor.StatsReceived += (_, e) => Log.Information("VidSdk Stats: {Stats}", e.Stats?.ToString());
            monitor.Exited += (_, e) =>
            {
                if (!e.Success)
                {
                    Log.Warning("VidSdk Error: {Error}", e.Error?.ToString());
                }
            };
            var task = monitor.StartProcess();
            // Cancelling kills the process. Forget routes a kill failure to the log instead of
            // throwing inside the token callback.
            token.Register(() => monitor.Kill().Forget(ex => Log.Error(ex, "Monitor kill failed")));
            try
            {
                await task;
                // A cancellation requested while the process ran ends as cancelled, even if the
                // encode succeeded, so the output is cleaned up.
                token.ThrowIfCancellationRequested();
                // A null result counts as a failure, the same as Success being false.
                if (task.Result?.Success != true)
                {
                    Log.Warning("Conversion failed: {ExitCode} {Error}", task.Result?.ExitCode, task.Result?.Error);
                    if (job.IsTransmux)
                    {
                        Log.Warning("Transmux failed, switching to Transcode");
                        // The optional link provider is skipped when it was not supplied.
                        // Otherwise it flags the stored link so the asset is transcoded instead of
                        // transmuxed.
                        _originalVideoLinkProvider?.UpdateLink(job.AssetId, d => d.IsTransmux = false);
                    }
                    // This exception is caught by the general handler below, which cleans up, logs
                    // and rethrows it.
                    throw new InvalidOperationException("VidSdk process failed");
                }
                Log.Logger.Information("{MP4} ingestion for asset {Mp4AssetGood} succeeded", job.LocalFilePath, job.AssetId);
                _originalVideoLinkProvider?.DeleteLink(job.AssetId);
                // A null length leaves asset.Length unchanged. The size is always written, even
                // when it is 0.
                var length = await GetVideoLength(_localStoragePathBuilder.GetMasterPlaylistPath(job.AssetId));
                
                long size = _localStoragePathBuilder.GetAssetSizeOnDisk(job.AssetId);
                _assetUpdaterService.UpdateAsset(job.AssetId, asset =>
                    {
                        asset.SizeOnDisk = size;
                        if (length != null)
                        {
                            asset.Length = length.Value;
                        }
                    });
            }
            catch (OperationCanceledException ct)
            {
                // Cancellation rethrows a new OperationCanceledException that keeps the original
                // as its inner exception.
                Log.Logger.Information("{MP4} ingestion for asset {Mp4AssetCancelled} is cancelled", job.LocalFilePath, job.AssetId);
                Cleanup(job);
                throw new OperationCanceledException("Import canceled.", ct);
            }
            catch (Exception e)
            {
                Cleanup(job);
                Log.Logger.Information(e, "{MP4} ingestion for asset {Mp4AssetFailed} failed", job.LocalFilePath, job.AssetId);
                throw;
            }
            finally
            {
                // The monitor is stopped on every path, after any cleanup in the catch blocks has
                // run.
                await monitor.Stop();
            }
            // Reached only after a successful ingestion, because both catch blocks rethrow.
            string assetDir = Path.Combine(outputLocation, job.AssetId);
            Log.Information("Asset {Src} created", assetDir);
        }
        protected override Task RevertInternal(Mp4IngestionJob job)
        {
            Cleanup(job);
            return Task.CompletedTask;
        }
        private void Cleanup(Mp4IngestionJob job)
        {
            // Only the "hls" subdirectory under the asset path is removed, not the whole asset
            // directory.
            var tempDirPath = Path.Combine(_localStoragePathBuilder.GetPath(job.AssetId), "hls");
            try
            {
                Log.Information("Canceled or broken import directory cleanup {Dir}", tempDirPath);
                _fileSystemHelper.DirectoryDelete(tempDirPath);
            }
            catch (Exception e)
            {
                // Failures are only logged, so Cleanup never replaces the exception that is
                // already propagating from ProcessInternal.
                Log.Warning(e, "Unable to cleanup directory {Dir}", tempDirPath);
            }
        }
    }
}
