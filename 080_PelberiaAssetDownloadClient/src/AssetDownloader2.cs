/*
 * Starts and tracks asset downloads into one output folder, taking an HLS path for sources ending
 * in .m3u8 and a single-file path otherwise. Each start call builds a task object, gives it a
 * cancellation source fed by the caller's token, registers it in a concurrent map of active
 * downloads under its Id, and runs the work on the thread pool. Both paths pass the shared
 * HttpClient and semaphore to the downloaders they create. Progress and failures leave through the
 * Downloaded and Failed events, and Cancel or CancelAll stop tasks that are still in the map.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.Caching;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Serilog;

namespace Pelberia.Asset.DownloadClient
{
    public class AssetDownloader2
    {
        /// <summary>
        /// Redirects are not followed automatically, so redirect responses come back to the caller
        /// as they are.
        /// </summary>
        private static Func<HttpClient> _defaultHttpClientFactory = () => new HttpClient(new VideoAuthenticationHttpClientHandler()
        {
            AllowAutoRedirect = false
        });

        public static Func<HttpClient> DefaultHttpClientFactory
        {
            get => _defaultHttpClientFactory;
            // Null is rejected so the constructor's fallback can always call the factory.
            set => _defaultHttpClientFactory = value ?? throw new ArgumentNullException(nameof(value));
        }

        private const int _mediumQuality = 3500000;

        private const string _hls = "hls";

        private const string _masterM3U8 = "master.m3u8";

        private readonly TimeSpan _liveHlsPollInterval;

        private HttpClient _client;

        private readonly SemaphoreSlim _rateLimiter;

        private static readonly HashSet<string> _playlistExtensions = new HashSet<string>() { ".m3u8" };

        /// <summary>
        /// Captures the first GUID-shaped run in the path: 8 hex digits, three groups of 4 each
        /// optionally followed by a hyphen, then 12, matched case-insensitively; the lazy prefix
        /// makes the earliest occurrence win.
        /// </summary>
        private static readonly Regex _assetIdRegex = new Regex(@".*?([0-9A-F]{8}-?(?:[0-9A-F]{4}[-]?){3}[0-9A-F]{12})", RegexOptions.IgnoreCase);

        /// <summary>
        /// Index 1 is '/', which TryGetAssetId swaps for the platform separator.
        /// </summary>
        private static readonly char[] _slash = new char[] { '\\', '/' };

        public string OutputFolder { get; }

        public event Action<DownloadTaskBase, DownloadTaskFile> Downloaded;

        public event Action<DownloadTaskBase, DownloadTaskFile> Failed;

        /// <summary>
        /// Keyed by DownloadTaskBase.Id; a task stays here from its start until its delegate or
        /// continuation removes it, or Cancel takes it out.
        /// </summary>
        private readonly ConcurrentDictionary<string, DownloadTaskBase> _activeDownloads = new ConcurrentDictionary<string, DownloadTaskBase>();

        public AssetDownloader2(string outputFolder,
                                SemaphoreSlim rateLimiter = null,
                                TimeSpan segmentsPollSleep = default(TimeSpan),
                                HttpClient httpClient = null)
        {
            _client = httpClient ?? DefaultHttpClientFactory();
            // A zero TimeSpan, the parameter's default, falls back to a 30-second live poll
            // interval.
            _liveHlsPollInterval = (segmentsPollSleep != default(TimeSpan)) ? segmentsPollSleep : TimeSpan.FromSeconds(30);
            this.OutputFolder = outputFolder;
            // Without a shared limiter, each instance gets its own semaphore that admits 10
            // concurrent holders.
            this._rateLimiter = rateLimiter ?? new SemaphoreSlim(10, 10);
            DirectorEx.EnsureDirectory(outputFolder);
        }

        public static bool IsHlsDownload(string source)
        {
            // A case-sensitive suffix check on the whole string, so "a.m3u8?x=1" or "a.M3U8" goes
            // the regular path.
            return _playlistExtensions.Any(ext => source.EndsWith(ext));
        }

        public async Task<DownloadTaskBase> DownloadAsset(string source,
                                                           TimeFrame timeFrame = null,
                                                           VideoQuality? videoQuality = VideoQuality.Medium,
                                                           CancellationToken ct = default(CancellationToken))
        {
            // Trimming comes before the extension check, so trailing whitespace does not hide an
            // .m3u8 suffix; a null source throws here.
            source = source.Trim();
            // HLS download
            if (IsHlsDownload(source))
                return await StartHlsDownload(source, ct, timeFrame, videoQuality);

            // Regular (non HLS) download
            return StartRegularDownload(source, ct);
        }

        private async Task<DownloadTaskBase> StartHlsDownload(string source, CancellationToken ct, TimeFrame timeFrame, VideoQuality? videoQuality)
        {
            // Equal start and end times pass; only a start after the end is rejected, before any
            // request is made.
            if (timeFrame != null && timeFrame.StartTime > timeFrame.EndTime)
                throw new InvalidOperationException("TimeFrame invalid. StartTime should be less than EndTime");
            var uri = new UriBuilder(source).Uri;
            // HLS output needs an asset id taken from the URI path; without one the call fails
            // before any task is registered.
            var assetId = TryGetAssetId(uri);
            if (string.IsNullOrEmpty(assetId))
                throw new InvalidOperationException($"Unable to extract the asset id from the {uri}");

            DownloadTask dldTask = new DownloadTask()
            {
                Source = uri,
                OutputPath = OutputFolder
            };

            // cts is the internal source that OnStatusChanged cancels; linked follows it, and the
            // caller's token reaches linked through the registration below, so either side stops
            // the work.
            CancellationTokenSource cts = new CancellationTokenSource();
            CancellationTokenSource linked = CancellationTokenSource.CreateLinkedTokenSource(cts.Token);
            // The caller's token is followed through a registration that is released when the
            // task ends.
            CancellationTokenRegistration ctRegistration = ct.Register(linked.Cancel);
            dldTask.Cancellation = linked;

            HlsDownloader hlsDownloader = new HlsDownloader(_client, _rateLimiter, source, OutputFolder, assetId, timeFrame, videoQuality);
            try
            {
                // If initialization fails, the registration is released and the exception goes to
                // the caller; the task was never added to the map.
                await hlsDownloader.Initalize(dldTask.Cancellation.Token);
            }
            catch
            {
                ctRegistration.Dispose();
                throw;
            }
            // The file list is copied into a new list owned by the task.
            dldTask.Files = new List<DownloadTaskFile>(hlsDownloader.Files);
            _activeDownloads.TryAdd(dldTask.Id, dldTask);
            dldTask.DownloadTask = Task.Run(async () =>
            {
                try
                {
                    // The first file is reported as soon as the playlist is known, before
                    // downloading starts.
                    if (dldTask.Files.Count > 0)
                        this.Downloaded?.Invoke(dldTask, dldTask.Files[0]);

                    void OnStatusChanged(DownloadTaskFile fe)
                    {
                        // A failed or canceled file cancels cts, which cancels the linked source
                        // and so stops the whole task; every status change is still forwarded as
                        // Downloaded.
                        if ((fe.Status == DownloadStatus.Failed ||  fe.Status == DownloadStatus.Canceled) && cts.Token.CanBeCanceled)
                            cts.Cancel();

                        Downloaded?.Invoke(dldTask, fe);
                    }
                    hlsDownloader.DownloadStatusChanged += OnStatusChanged;

                    await hlsDownloader.DownloadAsync(dldTask.Cancellation.Token);
                    // A bounded time frame is downloaded once; only open-ended streams enter the
                    // live polling loop.
                    if (timeFrame != null)
                        return;

                    // Each pass waits the poll interval, builds a fresh downloader, re-reads the
                    // playlist and downloads again, until the stream stops being live or the task
                    // is canceled; with the default 30 s interval, new segments are picked up
                    // about every 30 s plus download time.
                    while (!dldTask.Cancellation.Token.IsCancellationRequested && hlsDownloader.IsLive)
                    {
                        // Sleep before polling
                        hlsDownloader.ResetLive();
                        // Cancellation during the wait throws OperationCanceledException, which
                        // ends the loop.
                        await Task.Delay(_liveHlsPollInterval, dldTask.Cancellation.Token);
                        // re-initialize for live, because there might be new fragments which we don't yet pick-up
                        hlsDownloader = new HlsDownloader(_client, _rateLimiter, source, OutputFolder, assetId, timeFrame, videoQuality);
                        hlsDownloader.DownloadStatusChanged += OnStatusChanged;
                        await hlsDownloader.Initalize(dldTask.Cancellation.Token);
                        await hlsDownloader.DownloadAsync(dldTask.Cancellation.Token);
                    }
                }
                catch (OperationCanceledException)
                {
                    // Cancellation is rethrown without raising Failed, so it is not reported as a
                    // failure.
                    throw;
                }
                catch (Exception ex)
                {
                    // Failed receives a new entry carrying the source URI, not the segment that
                    // broke.
                    Failed?.Invoke(dldTask, new DownloadTaskFile { Status = DownloadStatus.Failed, Uri = uri });
                    Log.Warning(ex, $"HLS download error {source}");
                    throw;
                }
                finally
                {
                    _activeDownloads.TryRemove(dldTask.Id, out var item);
                }
            }, dldTask.Cancellation.Token);

            // Registration happens before Task.Run; the continuation also removes a task whose
            // delegate never ran and releases the link to the caller's token.
            dldTask.DownloadTask.ContinueWith(t =>
            {
                _activeDownloads.TryRemove(dldTask.Id, out var item);
                ctRegistration.Dispose();
            }, TaskScheduler.Default);
            return dldTask;
        }

        private DownloadTaskBase StartRegularDownload(string source, CancellationToken ct)
        {
            var uri = new UriBuilder(source).Uri;
            // The task starts with one file entry already marked Completed; its Stat is filled in
            // only after the download succeeds.
            var dldTask = DownloadTask.NonPlayList(uri, OutputFolder, null);
            FileDownloader fileDownloader = new FileDownloader(_client, _rateLimiter, source, OutputFolder);

            CancellationTokenSource cts = new CancellationTokenSource();
            CancellationTokenSource linked = CancellationTokenSource.CreateLinkedTokenSource(cts.Token);
            // Same token wiring as the HLS path, but nothing here cancels cts itself.
            CancellationTokenRegistration ctRegistration = ct.Register(linked.Cancel);
            dldTask.Cancellation = linked;
            // Registered before Task.Run so Cancel can reach the task even before its delegate
            // starts.
            _activeDownloads.TryAdd(dldTask.Id, dldTask);
            dldTask.DownloadTask = Task.Run(async () =>
            {
                try
                {
                    Pelberia.Asset.DownloadClient.CdnStat.DownloadStat stat = await fileDownloader.DownloadAsync(dldTask.Cancellation.Token);
                    // The downloader's stat is tagged as non-playlist media before it is attached
                    // to the single file entry.
                    stat.MediaType = Pelberia.Asset.DownloadClient.CdnStat.ContentDeliveryMediaTypes.Other;
                    dldTask.Files[0].Stat = stat;
                    // Success raises Downloaded with a new Completed entry rather than the entry
                    // held in Files.
                    Downloaded?.Invoke(dldTask, new DownloadTaskFile() { Status = DownloadStatus.Completed, Uri = uri });
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    Failed?.Invoke(dldTask, new DownloadTaskFile() { Status = DownloadStatus.Failed, Uri = uri });
                    Log.Warning(ex, $"HLS download error {source}");
                    throw;
                }
                finally
                {
                    _activeDownloads.TryRemove(dldTask.Id, out var item);
                }
            }, dldTask.Cancellation.Token);

            // As in the HLS path, the continuation covers a delegate that never ran and disposes
            // the registration.
            dldTask.DownloadTask.ContinueWith(t =>
            {
                _activeDownloads.TryRemove(dldTask.Id, out var item);
                ctRegistration.Dispose();
            }, TaskScheduler.Default);
            return dldTask;
        }

        public void Cancel(DownloadTaskBase task)
        {
            // Removal comes first, so a task that already finished or was already canceled is
            // ignored, and a repeated call does nothing.
            if (_activeDownloads.TryRemove(task.Id, out var item))
                item.Cancellation.Cancel();
        }

        public void CancelAll()
        {
            // The snapshot lets Cancel remove entries from the map during the loop.
            var items = _activeDownloads.Values.ToArray();
            foreach (var item in items)
                Cancel(item);
        }

        private static string TryGetAssetId(Uri uri)
        {
            // Leading slashes are stripped and '/' becomes the platform separator before matching;
            // e.g. "/cdn/<guid>/master.m3u8" is matched as "cdn<sep><guid><sep>master.m3u8".
            if (TryGetAssetId(uri.LocalPath.TrimStart(_slash)
                                                .Replace(_slash[1], Path.DirectorySeparatorChar), out var assetId))
            {
                return assetId;
            }

            return null;
        }

        private static bool TryGetAssetId(string filePath, out string assetId)
        {
            assetId = null;
            var m = _assetIdRegex.Match(filePath);
            if (!m.Success || m.Groups.Count != 2)
                return false;
            // Group 1 holds the id as written in the path, with hyphens and letter case unchanged.
            assetId = m.Groups[1].Value;
            return true;
        }
    }
}
