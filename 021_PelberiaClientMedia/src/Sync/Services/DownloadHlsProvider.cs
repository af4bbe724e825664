/*
 * Runs HLS download jobs into either cache or permanent local storage, picking the storage from
 * job.Target. Exists treats a job as done when an original video link exists, or when the asset is
 * fully present locally with its master file. ProcessInternal creates a downloader for each job.
 * Every downloader shares one lazily created HttpClient and one six-slot semaphore. Progress comes
 * from downloader events filtered by asset id and is set to 100 when the download task completes.
 * Transfer stats for non-local video and audio files are then sent, and reverting does nothing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Serilog;
using Serilog.Core;
using Pelberia.Asset.DownloadClient;
using Pelberia.Asset.DownloadClient.CdnStat;
using Pelberia.Client.Media.Core.Contracts;
using Pelberia.Client.Media.Core.Lookup;
using Pelberia.Client.Media.Core.Utilities;
using Pelberia.Client.Media.Exceptions;
using Pelberia.Client.Media.Services;
using Pelberia.Client.Media.Sync.Telemetry;
using Pelberia.Client.Telemetry;
using Pelberia.Data.Web;
using AssetDownloaderRx = Pelberia.Asset.DownloadClient.AssetDownloader2;
using AssetDownloader = Pelberia.Asset.DownloadClient.AssetDownloader;

namespace Pelberia.Client.Media.Sync.Services
{
    public class DownloadHlsProvider : MediaSyncProviderBase<DownloadHyperMediaSyncJob>
    {

        private readonly IRemoteStoragePathBuilder _remoteStoragePathBuilder;
        private readonly ILocalStoragePathBuilder _localStoragePathBuilderCache;
        private readonly ILocalStoragePathBuilder _localStoragePathBuilderPermanent;
        private readonly ILogDownloadStatService _logDownloadStatService;
        private readonly IOriginalVideoLinkProvider _originalVideoLinkProvider;
        private readonly IOnline _online;
        /// <summary>
        /// Initial count of six; the same instance is passed to every downloader this provider
        /// creates.
        /// </summary>
        private readonly SemaphoreSlim _rateLimiter = new SemaphoreSlim(6);
        /// <summary>
        /// Created on first use in GetDownloader and reused for all later jobs.
        /// </summary>
        private HttpClient _client;

        public DownloadHlsProvider(
            IRemoteStoragePathBuilder remoteStoragePathBuilder,
            ILocalStoragePathBuilder localStoragePathBuilderCache,
            ILocalStoragePathBuilder localStoragePathBuilderPermanent,
            ILogDownloadStatService logDownloadStatService,
            IOriginalVideoLinkProvider originalVideoLinkProvider,
            IMediaFileAnalyzer mediaFileAnalyzer,
            IOnline online) : base(mediaFileAnalyzer)
        {
            _remoteStoragePathBuilder = remoteStoragePathBuilder;
            _localStoragePathBuilderCache = localStoragePathBuilderCache;
            _localStoragePathBuilderPermanent = localStoragePathBuilderPermanent;
            _logDownloadStatService = logDownloadStatService;
            _originalVideoLinkProvider = originalVideoLinkProvider;
            _online = online;
        }

        protected override bool CanHandleInternal(DownloadHyperMediaSyncJob job)
        {
            // Exact type comparison, so subclasses of DownloadHyperMediaSyncJob are not handled.
            return job.GetType() == typeof(DownloadHyperMediaSyncJob);
        }

        protected override async Task<bool> Exists(DownloadHyperMediaSyncJob job)
        {
            // A null provider yields false through ?? and falls through to the local check.
            if (_originalVideoLinkProvider?.LinkVideoExists(job.AssetId) ?? false)
            {
                return true;
            }

            // Start and End are cast to long milliseconds. When they are equal, null is passed
            // instead of a range.
            var timeFrame = TimeFrame.FromMilliseconds((long)job.Start, (long)job.End);
            var storagePath = GetLocalStoragePathBuilder(job).GetRootPath();
            try
            {
                const string url = null;
                var downloader = new AssetDownloader(storagePath, default, null);
                var (percent, fragmentGroups, masterFileExists) = await downloader.GetLocalAssetPresencePercent(
                    assetUrl: url,
                    assetId: job.Asset.AssetID,
                    evalLocal: true,
                    timeFrame: job.Start != job.End ? timeFrame : null,
                    desiredBandwidth: (int)job.PreferredVideoQuality);

                // Both conditions are required: 99 percent present, or a missing master file,
                // reports the asset as absent so it gets downloaded.
                return percent == 100 && masterFileExists;
            }
            catch (Exception e)
            {
                // Errors are logged and the method falls through to false, so a failed check leads
                // to a download rather than an exception.
                Log.Warning(e, "Download asset error");
            }

            return false;
        }

        protected override async Task ProcessInternal(DownloadHyperMediaSyncJob job, CancellationToken token)
        {
            // StartActivity can return null, hence every ?. on activity.
            using var activity = OpenTelemetryClient.Instance.StartActivity(
                Keys.Activities.Video.Download, parent: null);
            var downloader = GetDownloader(job);
            var storagePath = GetLocalStoragePathBuilder(job).GetRootPath();
            activity?.SetTag(Keys.Properties.File, storagePath);
            activity?.SetTag(Keys.Properties.AssetId, job.Asset.AssetID);
            // These local functions capture job for the static handlers. The same delegate
            // instances are needed to unsubscribe in finally.
            void Downloader_Downloaded(DownloadTaskBase arg1, DownloadTaskFile arg2)
            {
                DownloadHlsProvider.Downloader_Downloaded(arg1, arg2, job);
            }

            void Downloader_Failed(DownloadTaskBase arg1, DownloadTaskFile arg2)
            {
                DownloadHlsProvider.Downloader_Failed(arg1, arg2, job);
            }

            downloader.Downloaded += Downloader_Downloaded;
            downloader.Failed += Downloader_Failed;
            try
            {
                // Checked after subscribing; finally still detaches the handlers when this throws.
                if (!_online.IsConnected)
                {
                    throw new OfflineMediaSyncException();
                }

                var url = _remoteStoragePathBuilder.GetMasterPlaylistPath(job.Asset.AssetID);
                var timeFrame = TimeFrame.FromMilliseconds((long)job.Start, (long)job.End);
                job.Download = await downloader.DownloadAsset(
                    source: url,
                    timeFrame: job.Start != job.End ? timeFrame : null,
                    videoQuality: job.PreferredVideoQuality,
                    ct: token);
                // DownloadAsset returns the download object stored on the job; awaiting its
                // DownloadTask waits for the files themselves.
                await job.Download.DownloadTask;
                // Overrides the last event-derived value, which integer division may have left
                // below 100.
                job.Progress = 100;
                // Runs inside the try, so a failure while sending stats is also enriched on the
                // activity and rethrown.
                await SendDownloadStat(job, url);
                activity?.SetStatus(ActivityStatusCode.Ok);
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown with status Unset rather than recorded as an error.
                activity?.SetStatus(ActivityStatusCode.Unset);
                throw;
            }
            catch (FileDownloadException e)
            {
                // Tags the HTTP status code, or "unknown" when the exception carries none.
                activity?.EnrichFromException(e, e.StatusCode?.ToString() ?? "unknown");
                throw;
            }
            catch (Exception e)
            {
                activity?.EnrichFromException(e, e.ToStringDemystified());
                throw;
            }
            finally
            {
                downloader.Downloaded -= Downloader_Downloaded;
                downloader.Failed -= Downloader_Failed;
            }
        }

        private async Task SendDownloadStat(DownloadHyperMediaSyncJob job, string url)
        {
            // Only files that have a stat and were not served locally are reported. Video and
            // audio are sent as separate calls that run concurrently; with neither, WhenAll on the
            // empty list completes at once.
            var stats = job.Download.Files
                .Where(f => f.Stat != null && !f.Stat.IsLocal)
                .Select(f => f.Stat)
                .ToList();

            var videoStats = stats
                .Where(s => s.MediaType == ContentDeliveryMediaTypes.Video)
                .ToList();
            var audioStats = stats
                .Where(s => s.MediaType == ContentDeliveryMediaTypes.Audio)
                .ToList();

            var tasks = new List<Task>();
            if (videoStats.Count > 0)
            {
                tasks.Add(_logDownloadStatService.Send(url, videoStats));
            }
            if (audioStats.Count > 0)
            {
                tasks.Add(_logDownloadStatService.Send(url, audioStats));
            }
            await Task.WhenAll(tasks);
        }

        protected override Task RevertInternal(DownloadHyperMediaSyncJob job)
        {
            // Completed task; there is nothing to undo.
            return Task.FromResult(0);
        }

        private static void Downloader_Failed(DownloadTaskBase arg1, DownloadTaskFile arg2, DownloadHyperMediaSyncJob job)
        {
            // Ignores events whose source URI does not contain this job's asset id.
            if (!arg1.Source.AbsoluteUri.Contains(job.AssetId))
            {
                return;
            }
            Log.Logger.Warning("File {Uri} failed to download", arg2.Uri);
        }

        private static void Downloader_Downloaded(DownloadTaskBase arg1, DownloadTaskFile arg2, DownloadHyperMediaSyncJob job)
        {
            if (!arg1.Source.AbsoluteUri.Contains(job.AssetId))
            {
                return;
            }

            // Integer percentage of completed files, for example 3 of 8 completed gives 300 / 8 =
            // 37.
            var progress = 100 * arg1.Files.Count(x => x.Status == DownloadStatus.Completed) / arg1.Files.Count;
            job.Progress = progress;
        }

        private ILocalStoragePathBuilder GetLocalStoragePathBuilder(DownloadHyperMediaSyncJob job)
        {
            // Any Target other than Cache or Permanent throws ArgumentOutOfRangeException.
            return job.Target switch
            {
                DownloadTarget.Cache => _localStoragePathBuilderCache,
                DownloadTarget.Permanent => _localStoragePathBuilderPermanent,
                _ => throw new ArgumentOutOfRangeException()
            };
        }

        private AssetDownloaderRx GetDownloader(DownloadHyperMediaSyncJob job)
        {
            // Assigned only while null, so a single client serves all downloaders.
            _client ??= AssetDownloaderRx.DefaultHttpClientFactory();
            return job.Target switch
            {
                DownloadTarget.Cache => new AssetDownloaderRx(_localStoragePathBuilderCache.GetRootPath(), _rateLimiter, default, _client),
                DownloadTarget.Permanent => new AssetDownloaderRx(_localStoragePathBuilderPermanent.GetRootPath(), _rateLimiter, default, _client),
                _ => throw new ArgumentOutOfRangeException()
            };
        }
    }
}
