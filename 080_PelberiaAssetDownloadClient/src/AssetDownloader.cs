/*
 * Downloads media assets into an output folder. A plain file is fetched directly. An HLS master
 * playlist is parsed instead: its media and variant playlists are fetched, and the segment URIs
 * they list are queued for download. Two background loops share the object's state: DownloadLoop
 * drains the queue of (task, file) pairs and raises Downloaded or Failed for each file, while
 * LiveDownloadPollingLoop re-fetches the master playlists of live tasks at an interval and queues
 * only segments it has not seen before. StartDownload starts either loop only when it is not
 * already running, and one lock guards the pause flag and the swapping of both queues. Separately,
 * GetLocalAssetPresencePercent compares the segments listed in a local or remote playlist with the
 * files on disk to report how much of an asset is present.
 */
using Pelberia.Media.Formats.HLS;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Serilog;
using Polly;

namespace Pelberia.Asset.DownloadClient
{
    public class AssetDownloader
    {
        /// <summary>
        /// Captures the first GUID-shaped run (8, 4, 4, 4 and 12 hex digits, hyphens optional, any
        /// case) in a path. GetLocalPath keeps the path from that ID onward, so every file of one
        /// asset lands under a folder named by the ID.
        /// </summary>
        private static readonly Regex _assetIdRegex =
                    new Regex(@".*?([A-F0-9]{8}-?(?:[A-F0-9]{4}[-]?){3}[A-F0-9]{12})", RegexOptions.IgnoreCase);

        /// <summary>
        /// Read and written under _lock. Both loops check it at the top of each iteration and exit
        /// when it is set, so pausing never interrupts a file that is already downloading.
        /// </summary>
        private bool _isPaused;
        /// <summary>
        /// Default bandwidth for GetLocalAssetPresencePercent. GetTracks uses it to narrow the
        /// variants when a master lists more than one.
        /// </summary>
        private const int _mediumQuality = 3500000;
        private const string _hls = "hls";
        private const string _masterM3U8 = "master.m3u8";
        private readonly object _lock = new object();
        private readonly TimeSpan _liveHlsPollInterval;
        /// <summary>
        /// Lifetime given to _cts each time polling starts; it is reapplied through CancelAfter
        /// whenever a poll finds new files.
        /// </summary>
        private readonly TimeSpan _cancelationTimeout;
        /// <summary>
        /// Timed token source checked by the polling loop; StartDownload disposes it and creates a
        /// new one each time a polling loop starts.
        /// </summary>
        private CancellationTokenSource _cts;
        private HttpClient _client;
        private Task _downloadTask;
        /// <summary>
        /// Pending downloads as (owning task, file) pairs. Cancel and CancelAll replace the
        /// instance instead of clearing it, so code that reads the field gets whichever queue is
        /// current.
        /// </summary>
        private ConcurrentQueue<(DownloadTaskBase task, DownloadTaskFile file)> _queueDownloadTaskFiles = new ConcurrentQueue<(DownloadTaskBase task, DownloadTaskFile file)>();
        /// <summary>
        /// Live tasks waiting for their next poll. Each polling iteration dequeues one task and
        /// puts it back until it is finalized, so live tasks are polled in turn.
        /// </summary>
        private ConcurrentQueue<DownloadLiveTask> _downloadLiveTasks = new ConcurrentQueue<DownloadLiveTask>();
        private Task _livePollingTask;
        /// <summary>
        /// Only a downloaded file with one of these extensions is parsed as a playlist; any other
        /// file is treated as a finished single resource.
        /// </summary>
        private HashSet<string> _playlistExtensions = new HashSet<string>() { ".m3u8" };
        private static readonly char[] _slash = { '\\', '/' };

        /// <summary>
        /// Used when the constructor receives no client; it follows redirects and goes through the
        /// authentication handler.
        /// </summary>
        private static Func<HttpClient> defaultHttpClientFactory = () => new HttpClient(new VideoAuthenticationHttpClientHandler { AllowAutoRedirect = true });

        public static Func<HttpClient> DefaultHttpClientFactory
        {
            get { return defaultHttpClientFactory; }
            // Null is rejected so the constructor can always call the factory without a check.
            set { defaultHttpClientFactory = value ?? throw new ArgumentNullException(nameof(value)); }
        }

        public string OutputFolder { get; }

        public event Action<DownloadTaskBase, DownloadTaskFile> Downloaded;

        public event Action<DownloadTaskBase, DownloadTaskFile> Failed;

        public AssetDownloader(string outputFolder, TimeSpan segmentsPollSleep = default(TimeSpan),
            HttpClient httpClient = null)
        {
            // A supplied client is used as is; otherwise the factory that is current at
            // construction time creates one.
            _client = httpClient ?? DefaultHttpClientFactory();
            // Zero, which is also the default argument, becomes 30 seconds, so an explicit zero
            // interval cannot be requested.
            _liveHlsPollInterval = segmentsPollSleep != default(TimeSpan) ? segmentsPollSleep : TimeSpan.FromSeconds(30);
            _cancelationTimeout = TimeSpan.FromMinutes(5);
            OutputFolder = outputFolder;
            // The folder is created up front because GetLocalPath builds every local path under
            // it.
            Directory.CreateDirectory(outputFolder);
        }

        /// <summary>
        /// Download HLS, non-HLS resources to local storage
        /// </summary>
        /// <param name="source">full path to a resource </param>
        /// <param name="timeFrame">TimeFrame for which the resource will be downloaded</param>
        /// <param name="videoQuality">If the resource (video) is available in different qualities, 
        /// this param signals if low, medium (by default) or high quality should be downloaded</param>
        /// <returns>Task of type DownloadTaskBase</returns>
        public async Task<DownloadTaskBase> DownloadAsset(string source, TimeFrame timeFrame = null, VideoQuality? videoQuality = VideoQuality.Medium)
        {
            // An inverted time frame yields null and an error log here, while
            // GetLocalAssetPresencePercent throws for the same input.
            if (timeFrame != null && timeFrame.StartTime > timeFrame.EndTime)
            {
                Log.Error("TimeFrame invalid. StartTime should be less than EndTime");
                return null;
            }

            HlsFinalization hlsFin = new HlsFinalization();
            // UriBuilder also accepts text without a scheme and assumes http in that case.
            var uri = new UriBuilder(source).Uri;
            // Forced, so a master playlist already on disk is replaced by the current remote copy.
            // A null or empty result means the HTTP request failed.
            string f = await DownloadFile(uri, true);
            if (string.IsNullOrEmpty(f))
            {
                Log.Error("Unable to download file from {Uri}", uri);
                return null;
            }

            // For anything other than a playlist, DownloadFile has already stored the file, so the
            // task is returned without being queued or starting the loops.
            if (!_playlistExtensions.Contains(Path.GetExtension(f)))
                return DownloadTask.NonPlayList(uri, OutputFolder, timeFrame);

            Log.Debug("File is master playlist");
            string content = File.ReadAllText(f);
            // Content that parses as a media playlist rather than a master ends here with null.
            HLSMasterPlaylist masterPlaylist = new HLSSerializer().Deserialize(content) as HLSMasterPlaylist;

            if (masterPlaylist == null)
            {
                Log.Error("Downloaded file is not master playlist");
                return null;
            }

            // A null quality keeps every variant; otherwise the filter narrows the variants before
            // their tracks are gathered.
            if (videoQuality != null)
                masterPlaylist = masterPlaylist.ApplyVideoQualityFilter((VideoQuality)videoQuality);

            // Nothing has been processed yet, so the list starts empty. A DownloadLiveTask later
            // reuses its own ProcessedFiles list so that repeat polls skip segments already
            // queued.
            var files = await ProcessMasterPlaylist(uri, masterPlaylist, hlsFin, new List<Uri>(), timeFrame);
            // hlsFin now holds how many tracks reported being final. AddTask queues every file
            // and, if the factory returned a DownloadLiveTask, registers it for polling.
            var task = DownloadTaskBase.GetDownloadTask(uri, OutputFolder, timeFrame, files, hlsFin, videoQuality);

            Log.Information("Return {taskName} segment playlist finalized: {isFinalized}", task.GetType().Name, HlsFinalization.IsHlsFinalized(hlsFin));
            AddTask(task);
            return task;
        }

        private async Task<List<DownloadTaskFile>> ProcessMasterPlaylist(Uri uri, HLSMasterPlaylist masterPlaylist, HlsFinalization hlsFin, List<Uri> processedFiles, TimeFrame timeFrame)
        {
            hlsFin.ExpectedFinalSegments = (masterPlaylist.Variants.Count + masterPlaylist.Medias.Count);
            hlsFin.FinalizedSegmentsCount = 0;
            var root = uri.OriginalString.Replace(_masterM3U8, string.Empty);
            var tracks = masterPlaylist.Medias.Select(x => x.Uri)
                .Union(masterPlaylist.Variants.Select(x => x.Uri))
                .Select(x => root + x)
                .ToList();
            Log.Debug("Found {Count} tracks in {Uri}", tracks.Count, uri);

            // Tracks are fetched concurrently and always re-downloaded, so a live playlist's
            // newest segments are seen. Each track calls the callback at most once: either its
            // playlist is final, or its segments already reach the end of the time frame.
            var tasks = tracks.Select(x => GetTrackSegments(x, () => { hlsFin.FinalizedSegmentsCount++; }, timeFrame, forceDownload: true));
            var lists = await Task.WhenAll(tasks);
            // Segments are interleaved across tracks rather than concatenated, so the downloads of
            // all tracks advance together.
            var allSegments = MergeSegmentLists(lists);
            // processedFiles holds URIs queued on earlier polls; skipping them is what keeps a
            // live poll from queueing the same segment twice.
            var filteredSegments = allSegments.Where(x => !processedFiles.Contains(x));
            var files = filteredSegments.Select(x => new DownloadTaskFile { Status = DownloadStatus.NotStarted, Uri = x }).ToList();
            Log.Debug("Found {Count} files for download", files.Count);
            return files;
        }

        /// <summary>
        /// Pause currently on-going downloads for all assets.
        /// </summary>
        public void Pause()
        {
            // Only sets the flag. Running loops see it on their next iteration and end, and a
            // later Resume starts them again.
            lock (_lock)
                _isPaused = true;
        }

        /// <summary>
        /// Resume paused downloads for all assets.
        /// </summary>
        public void Resume()
        {
            lock (_lock)
            {
                _isPaused = false;
                // Because paused loops have exited, this call is what restarts them. It starts
                // only the loops that are not running.
                StartDownload();
            }
        }

        /// <summary>
        /// Cancel pending or ongoing download for specific asset.
        /// </summary>
        /// <param name="task">Task descriptor.</param>
        public void Cancel(DownloadTaskBase task)
        {
            // The current queues are captured before empty ones are swapped in under the lock.
            // Every captured entry not owned by the task (matched by reference) is then moved into
            // the new queues in its original order. Entries added to the new queues in the
            // meantime stay, and a file DownloadLoop has already dequeued still finishes and
            // raises its event.
            ConcurrentQueue<(DownloadTaskBase task, DownloadTaskFile file)> queueDownloadTaskFiles = _queueDownloadTaskFiles;
            ConcurrentQueue<DownloadLiveTask> downloadLiveTasks = _downloadLiveTasks;
            lock (_lock)
            {
                _queueDownloadTaskFiles = new ConcurrentQueue<(DownloadTaskBase task, DownloadTaskFile file)>();
                _downloadLiveTasks = new ConcurrentQueue<DownloadLiveTask>();
            }

            while (queueDownloadTaskFiles.TryDequeue(out var df))
            {
                if (!ReferenceEquals(df.task, task))
                    _queueDownloadTaskFiles.Enqueue(df);
            }

            while (downloadLiveTasks.TryDequeue(out var av))
            {
                if (!ReferenceEquals(av, task))
                    _downloadLiveTasks.Enqueue(av);
            }
        }

        /// <summary>
        /// Cancel all pending downloads for all assets.
        /// </summary>
        public void CancelAll()
        {
            // With both queues emptied, each loop stops the next time it checks for work. A file
            // that is mid-download still completes.
            lock (_lock)
            {
                _queueDownloadTaskFiles = new ConcurrentQueue<(DownloadTaskBase task, DownloadTaskFile file)>();
                _downloadLiveTasks = new ConcurrentQueue<DownloadLiveTask>();
            }
        }

        /// <summary>
        /// Evaluates the local storage for downloads to see if there is any progress, based on a specific stream variant (resolution). 
        /// </summary>
        /// <param name="assetUrl">Source url for master playlist</param>
        /// <param name="assetId">asset Id (GUID string) for master playlist</param>
        /// <param name="timeFrame">Optional timeFrame</param>
        /// <param name="desiredBandwidth">Stream variant bandwith to evaluate. Default should be sufficient in most cases.</param>
        /// <returns>Tuple with local segments download progress, array of segment information for variants present locally, and isFinal for current downloads.</returns>
        public async Task<(float localSegmentsPercent, SegmentGroup[] localSegments, bool isFinal)> GetLocalAssetPresencePercent(string assetUrl, string assetId, bool evalLocal, TimeFrame timeFrame = null, int desiredBandwidth = _mediumQuality)
        {
            // The local master is expected at OutputFolder/assetId/hls/master.m3u8, which matches
            // what GetLocalPath produces when the remote URI contains assetId/hls/master.m3u8.
            if (timeFrame != null && timeFrame.StartTime > timeFrame.EndTime)
            {
                Log.Warning("TimeFrame invalid. StartTime should be less than EndTime");
                throw new Exception("TimeFrame invalid. StartTime should be less than EndTime");
            }
            var localSegmentsPercent = 0f;
            var isFinal = false;
            SegmentGroup[] localSegments = null;
            var localHlsMaster = Path.Combine(OutputFolder, assetId, _hls, _masterM3U8);
            // The trailing separator lets EvalRemote build segment paths by plain concatenation.
            var localHlsRoot = Path.GetDirectoryName(localHlsMaster) + Path.DirectorySeparatorChar;
            var masterPlaylistExists = File.Exists(localHlsMaster);

            // With no URL, local evaluation requested and no local master, the method returns 0,
            // null and false without reading anything.
            if (string.IsNullOrWhiteSpace(assetUrl) && evalLocal && !masterPlaylistExists)
            {
                return (localSegmentsPercent, localSegments, isFinal);
            }
            // The local branch reads playlists from disk and the remote branch reads them over
            // HTTP; both then check for segment files on the local disk. On any exception the
            // result keeps its initial values of 0, null and false.
            if (evalLocal)
            {
                try
                {
                    (localSegmentsPercent, localSegments, isFinal) = await EvalLocal(timeFrame, localHlsMaster, localSegmentsPercent, localHlsRoot, desiredBandwidth);
                }
                catch (Exception unknownEx)
                {
                    Log.Warning(unknownEx, "Unable to calculate local segments percent");
                }
            }
            else
            {
                try
                {
                    (localSegmentsPercent, localSegments, isFinal) = await EvalRemote(assetUrl, timeFrame, localSegmentsPercent, localHlsRoot, desiredBandwidth);
                }
                catch (Exception unknownEx)
                {
                    Log.Warning(unknownEx, "Unable to calculate local segments percent");
                }
            }
            Log.Debug("Found {localSegmentsPercent}% tracks of HLS:{assetId} in {localHlsRoot}", localSegmentsPercent, assetId, localHlsRoot);

            return (localSegmentsPercent, localSegments, isFinal);
        }

        /// <summary>
        /// Fetches the remote master, selects tracks with GetTracks, and fetches each media
        /// playlist concurrently. Every listed segment becomes the local path it would occupy under
        /// localHlsRoot. Segments are then grouped by position across tracks, and a group counts as
        /// present only when every variant's file exists. An assetUrl of null throws here, and the
        /// caller logs it.
        /// </summary>
        private async Task<(float localSegmentsPercent, SegmentGroup[] localSegments, bool isFinal)> EvalRemote(string assetUrl, TimeFrame timeFrame, float localSegmentsPercent, string localHlsRoot, int desiredBandwidth)
        {
            SegmentGroup[] localFileSegments = null;
            bool isFinal = false;
            var playlistUri = new UriBuilder(assetUrl ?? throw new ArgumentNullException(nameof(assetUrl))).Uri;

            var inputStream = await GetDownloadContentStream(playlistUri);
            var hlsSerializer = new HLSSerializer();
            var reader = new StreamReader(inputStream);
            string content = await reader.ReadToEndAsync();
            var masterPlaylist = hlsSerializer.Deserialize(content);

            Log.Debug("File is remote master playlist");

            HLSMasterPlaylist remoteMasterPlaylist;
            // Content that is not a master playlist returns the incoming percent, a null array and
            // false.
            if ((remoteMasterPlaylist = masterPlaylist as HLSMasterPlaylist) != null)
            {
                var root = playlistUri.OriginalString.Replace(_masterM3U8, string.Empty);
                var tasks = GetTracks(remoteMasterPlaylist, desiredBandwidth)
                    .Select(x => (stream: x, path: root + x))
                    .ToList()
                    .Select(x => GetHlsSegments(GetDownloadContentStream(new Uri(x.path)), timeFrame)
                                .ContinueWith(y =>
                                {
                                    // Each track's continuation writes this shared flag, so the
                                    // result reflects the track whose continuation ran last.
                                    isFinal = y.Result.isFinal;
                                    // The segment's path is the track path relative to root, minus
                                    // its file name, with separators converted, under
                                    // localHlsRoot. For example, track v1/index.m3u8 with segment
                                    // s0.ts gives localHlsRoot + "v1" + separator + "s0.ts".
                                    return y.Result.hlsSegment.Select(z => new Segment
                                    {
                                        Path = localHlsRoot + Path.GetDirectoryName(x.path.Replace(root, "").TrimEnd('/').Replace('/', Path.DirectorySeparatorChar)) + Path.DirectorySeparatorChar + z.Uri,
                                        Duration = z.Duration.TotalMilliseconds,
                                        StreamId = x.stream
                                    }).ToList();
                                }));

                var segmentLists = await Task.WhenAll(tasks);

                localFileSegments = GetSegmentGroupByVariant(segmentLists);

                foreach (var remoteLocalSegmentMap in localFileSegments.SelectMany(x => x.Variants))
                {
                    remoteLocalSegmentMap.FileExists = File.Exists(remoteLocalSegmentMap.Path);
                }
                // A group counts only if all of its variants exist, so a segment present for one
                // track but missing for another does not count.
                int filesPresent = localFileSegments.Count(x => x.Variants.Count(y => y.FileExists) == x.Variants.Count);

                // Gives a percentage rounded to three decimals; for example, 3 complete groups out
                // of 8 gives 37.5.
                localSegmentsPercent = filesPresent == 0 ? 0 : (float)Math.Round(((decimal)filesPresent / localFileSegments.Count()) * 100, 3);

            }
            return (localSegmentsPercent, localFileSegments, isFinal);
        }

        /// <summary>
        /// Works like EvalRemote but reads the master and media playlists from under localHlsRoot.
        /// A media playlist that cannot be opened or parsed counts as missing and contributes no
        /// segments. The share of complete segment groups is then scaled by the share of media
        /// playlists found, rather than by 100.
        /// </summary>
        private async Task<(float localSegmentsPercent, SegmentGroup[] localSegments, bool isFinal)> EvalLocal(TimeFrame timeFrame, string localHlsMaster, float localSegmentsPercent, string localHlsRoot, int desiredBandwidth)
        {
            SegmentGroup[] localFileSegments = null;
            bool isFinal = false;
            HLSPlaylist masterPlaylist;
            using (var localStream = File.Open(localHlsMaster, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                var localHlsSerializer = new HLSSerializer();
                using (var localReader = new StreamReader(localStream))
                {
                    string content = await localReader.ReadToEndAsync();

                    masterPlaylist = localHlsSerializer.Deserialize(content);
                }
            }

            Log.Debug("File is local master playlist");

            HLSMasterPlaylist localMasterPlaylist;
            if ((localMasterPlaylist = masterPlaylist as HLSMasterPlaylist) != null)
            {
                var mediaPlaylists = GetTracks(localMasterPlaylist, desiredBandwidth)
                    .Select(x => (stream: x, path: Path.Combine(localHlsRoot, x.Replace('/', Path.DirectorySeparatorChar))))
                    .ToList();

                var missingMediaPlaylist = 0L;
                var foundMediaPlaylist = 0L;
                // The lambdas may run concurrently, so the found and missing counters are updated
                // with Interlocked.
                var segmentLists = await Task.WhenAll(mediaPlaylists.Select(async x =>
                {
                    try
                    {
                        using (var localStream = File.Open(x.path, FileMode.Open, FileAccess.Read, FileShare.Read))
                        {
                            var segments = await GetHlsSegments(Task.FromResult<Stream>(localStream), timeFrame);
                            isFinal = segments.isFinal;
                            var result = segments.hlsSegment
                                .Select(y => new Segment
                                {
                                    Path = Path.Combine(Path.GetDirectoryName(x.path) + Path.DirectorySeparatorChar, y.Uri.Replace('/', Path.DirectorySeparatorChar)),
                                    Duration = y.Duration.TotalMilliseconds,
                                    StreamId = x.stream
                                })
                                .ToList();
                            Interlocked.Increment(ref foundMediaPlaylist);
                            return result;
                        }
                    }
                    catch
                    {
                        Interlocked.Increment(ref missingMediaPlaylist);
                        return new List<Segment>();
                    }
                }));
                localFileSegments = GetSegmentGroupByVariant(segmentLists);

                foreach (var remoteLocalSegmentMap in localFileSegments.SelectMany(x => x.Variants))
                {
                    remoteLocalSegmentMap.FileExists = File.Exists(remoteLocalSegmentMap.Path);
                }
                int filesPresent = localFileSegments.Count(x => x.Variants.Count(y => y.FileExists) == x.Variants.Count);

                // The share of playlists found is truncated to an integer percent. For example, 1
                // found and 1 missing gives 50, 2 found and 1 missing gives 66.
                var success = missingMediaPlaylist == 0
                            ? 100
                            : (int)(100 * (foundMediaPlaylist / (decimal)(missingMediaPlaylist + foundMediaPlaylist)));

                // If no group is complete, the incoming percent (0 from the caller) is returned.
                // Otherwise, for example, 4 complete groups of 5 with success 50 gives 0.8 × 50 =
                // 40.
                if (filesPresent > 0)
                {
                    localSegmentsPercent = (float)Math.Round((filesPresent / (decimal)localFileSegments.Count()) * success, 3);
                }
            }
            return (localSegmentsPercent, localFileSegments, isFinal);
        }

        /// <summary>
        /// Filters by bandwidth only when the master lists more than one variant, so a single
        /// variant is always kept. Returns media and variant URIs as written in the playlist,
        /// usually relative, with duplicates removed.
        /// </summary>
        private static List<string> GetTracks(HLSMasterPlaylist masterPlaylist, int desiredBandwidth)
        {
            if (masterPlaylist.Variants.Count > 1)
            {
                masterPlaylist = masterPlaylist.ApplyVideoQualityFilter(desiredBandwidth);
            }
            return masterPlaylist.Medias.Select(x => x.Uri).Union(masterPlaylist.Variants.Select(x => x.Uri)).ToList();
        }

        /// <summary>
        /// Queues every file of the task. The task is registered for polling once, only if it is a
        /// DownloadLiveTask and not already present in the live queue. Then both loops are started
        /// if they are idle.
        /// </summary>
        private void AddTask(DownloadTaskBase task)
        {
            foreach (var file in task.Files)
                _queueDownloadTaskFiles.Enqueue((task, file));

            if (!_downloadLiveTasks.Contains(task))
            {
                DownloadLiveTask liveTask = task as DownloadLiveTask;
                if (liveTask != null)
                    _downloadLiveTasks.Enqueue(liveTask);
            }
            StartDownload();
        }

        /// <summary>
        /// Called from AddTask, Resume, the download loop's continuation and the polling loop. A
        /// loop is started only when its field is null, so at most one of each is started through
        /// this method.
        /// </summary>
        private void StartDownload()
        {
            if (_downloadTask == null)
            {
                _downloadTask = DownloadLoop();
                // Clears the field under the lock and restarts if work remains and downloads are
                // not paused. This covers files that were enqueued after the loop last found the
                // queue empty.
                _downloadTask.ContinueWith(_ =>
                {
                    Log.Debug("Downloading stopped.");
                    lock (_lock)
                    {
                        _downloadTask = null;
                        if (!_isPaused && _queueDownloadTaskFiles.Any())
                            StartDownload();
                    }
                });
            }

            if (_livePollingTask == null)
            {
                // The previous polling loop has ended, so its source is released.
                _cts?.Dispose();
                // The token cancels itself five minutes after creation unless CancelAfter pushes
                // the deadline back.
                _cts = new CancellationTokenSource(_cancelationTimeout);
                _livePollingTask = LiveDownloadPollingLoop();
                // Only clears the field; polling starts again the next time StartDownload runs.
                _livePollingTask.ContinueWith(_ =>
                {
                    Log.Debug("Live hls polling stopped.");
                    _livePollingTask = null;
                });
            }
        }

        /// <summary>
        /// Downloads a media playlist to disk and parses it. When a time frame is given, only
        /// segments that overlap it are kept: a segment stays if it ends at or after StartTime and
        /// starts at or before EndTime. For example, with a frame of 10–20 s, a segment starting at
        /// 8 s lasting 4 s is kept, and one starting at 21 s is dropped. The result is a list of
        /// absolute segment URIs, or an empty list if the download fails or the content is not a
        /// media playlist.
        /// </summary>
        private async Task<List<Uri>> GetTrackSegments(string trackUri, Action isFinalSegment = null, TimeFrame timeFrame = null, bool forceDownload = false)
        {
            Uri trackUri1 = new UriBuilder(trackUri).Uri;
            string localPath = await DownloadFile(trackUri1, forceDownload);
            if (string.IsNullOrWhiteSpace(localPath))
                return new List<Uri>();

            string content = File.ReadAllText(localPath);
            HLSMediaPlaylist masterPlaylist = new HLSSerializer().Deserialize(content) as HLSMediaPlaylist;

            if (masterPlaylist == null)
                return Enumerable.Empty<Uri>().ToList();

            var root = trackUri1.OriginalString.Replace(trackUri1.Segments.Last(), string.Empty);
            if (masterPlaylist.IsFinal)
                isFinalSegment?.Invoke();

            var segments = masterPlaylist.Segments.ToList();
            if (timeFrame != null)
            {
                segments = segments.Where(seg => timeFrame.StartTime <= seg.StartTime + seg.Duration && seg.StartTime <= timeFrame.EndTime).ToList();
                var lastSegment = segments.LastOrDefault();
                // For a live playlist that is not final, a last kept segment reaching the frame's
                // end means the frame is fully listed, so the track is signalled as final anyway.
                if (lastSegment != null && !masterPlaylist.IsFinal && lastSegment.StartTime + lastSegment.Duration >= timeFrame.EndTime)
                {
                    Log.Debug("Found time-frame segments in media playlist. Signaling segment isFinal for {0}", trackUri1);
                    isFinalSegment?.Invoke();
                }
            }
            return segments.Select(x => new Uri(root + x.Uri)).ToList();
        }

        /// <summary>
        /// Takes a pending stream, so callers can pass either an HTTP body or a file opened on
        /// disk. It applies the same overlap filter as GetTrackSegments and returns an empty list
        /// with false for content that is not a media playlist.
        /// </summary>
        private async Task<(List<HLSMediaSegment> hlsSegment, bool isFinal)> GetHlsSegments(Task<Stream> GetStream, TimeFrame timeFrame = null)
        {
            var reader = new StreamReader(await GetStream);
            string content = await reader.ReadToEndAsync();

            var hlsSerializer = new HLSSerializer();
            HLSMediaPlaylist mediaPlaylist = hlsSerializer.Deserialize(content) as HLSMediaPlaylist;
            if (mediaPlaylist != null)
            {
                var segments = mediaPlaylist.Segments.AsEnumerable();
                if (timeFrame != null)
                {
                    segments = segments.Where(seg => timeFrame.StartTime <= seg.StartTime + seg.Duration && seg.StartTime <= timeFrame.EndTime);
                }
                return (segments.ToList(), mediaPlaylist.IsFinal);
            }
            return (Enumerable.Empty<HLSMediaSegment>().ToList(), false);
        }

        /// <summary>
        /// Writes into a ".tmp" file and then moves it into place, so the final path never holds a
        /// partially written body. An existing file is returned without any request unless
        /// forceDownload is set. Null means the download failed.
        /// </summary>
        private async Task<string> DownloadFile(Uri uri, bool forceDownload = false)
        {
            string localPath = GetLocalPath(uri), tempPath = localPath + ".tmp";
            if (File.Exists(localPath) && !forceDownload)
                return localPath;

            if (!await DownloadTempFile(uri, tempPath))
                return null;

            // The old copy is deleted first because File.Move without an overwrite flag throws
            // when the destination exists.
            if (File.Exists(localPath) && File.Exists(tempPath))
                File.Delete(localPath);

            // The move is retried up to five times on IOException, waiting 0.1, 0.4, 0.9, 1.6 and
            // 2.5 seconds (attempt² × 0.1). These waits block the calling thread.
            if (File.Exists(tempPath))
                Policy.Handle<IOException>()
                .WaitAndRetry(5, retryAttempt => TimeSpan.FromSeconds(retryAttempt * retryAttempt * 0.1))
                .Execute(() => File.Move(tempPath, localPath));
            return localPath;
        }

        /// <summary>
        /// Maps a URI path into OutputFolder. If the path contains an asset ID, everything from the
        /// ID onward is kept, for example /vod/&lt;id&gt;/hls/v1/s0.ts becomes
        /// OutputFolder/&lt;id&gt;/hls/v1/s0.ts. Otherwise only the file name is kept, directly in
        /// OutputFolder.
        /// </summary>
        private string GetLocalPath(Uri uri)
        {
            var localPath = uri.LocalPath.TrimStart(_slash).Replace(_slash[1], Path.DirectorySeparatorChar);
            if (TryGetAssetId(localPath, out var assetId))
            {
                localPath = localPath.Substring(localPath.IndexOf(assetId, StringComparison.Ordinal));
            }
            else
            {
                localPath = Path.GetFileName(localPath);
            }
            return Path.Combine(OutputFolder, localPath);
        }

        /// <summary>
        /// Streams the response body straight to disk through a 16 KB asynchronous file stream
        /// without buffering it in memory first. It returns true only after the whole body has been
        /// copied.
        /// </summary>
        private async Task<bool> DownloadTempFile(Uri uri, string path)
        {
            try
            {
                using (var response = await _client.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead))
                {
                    // Status codes of 400 and above count as failure. Lower codes are written to disk.
                    if (response.StatusCode >= HttpStatusCode.BadRequest)
                        return false;
                    EnsureDirectory(Path.GetDirectoryName(path));
                    using (var stream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Read, 16 * 1024, true))
                    {
                        await response.Content.CopyToAsync(stream);
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                // When the message reports the file as in use, false is returned and the temporary
                // file is left alone. For any other error the partial file is deleted.
                if (ex.Message.Contains("The process cannot access the file"))
                {
                    Log.Error("Error writing to {path}. Cancel.", path);
                    return false;
                }
                Log.Error(ex, "Error downloading {Uri}", uri);
                File.Delete(path);
            }
            return false;
        }

        /// <summary>
        /// Exceptions are logged and rethrown so the callers in GetLocalAssetPresencePercent can
        /// catch them.
        /// </summary>
        private async Task<Stream> GetDownloadContentStream(Uri uri)
        {
            try
            {
                var response = await _client.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead);
                return await response.Content.ReadAsStreamAsync();
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error downloading {uri}", uri);
                throw;
            }
        }

        private static void EnsureDirectory(string dir)
        {
            if (!Directory.Exists(dir))
                Directory.CreateDirectory(dir);
        }

        /// <summary>
        /// Merges the lists round-robin, taking one item from each list in turn and skipping lists
        /// that are exhausted. For example, [a1,a2,a3] and [b1] give a1,b1,a2,a3. The inner skip
        /// always ends because the outer condition guarantees that an item remains somewhere. With
        /// no items at all, the loop never runs and an empty array is returned.
        /// </summary>
        private static K[] MergeSegmentLists<K>(IEnumerable<List<K>> lists)
        {
            var listArray = lists.ToArray();
            var capacity = listArray.Sum(x => x.Count);
            var mergedSegments = new K[capacity];
            var readCounter = new int[listArray.Count()];
            var totalCounter = listArray.Select(x => x.Count).ToArray();
            for (int mergedCounter = 0, i = 0; mergedCounter < capacity; i = ++i % readCounter.Length)
            {
                while (readCounter[i] == totalCounter[i]) { i = ++i % readCounter.Length; };
                mergedSegments[mergedCounter++] = listArray[i][readCounter[i]++];
            }

            return mergedSegments;
        }

        /// <summary>
        /// Group i holds the i-th segment of every list long enough to have one. For example, lists
        /// of 3 and 2 segments give 3 groups with 2, 2 and 1 variants. An empty sequence of lists
        /// makes Max throw.
        /// </summary>
        private static SegmentGroup[] GetSegmentGroupByVariant(IEnumerable<List<Segment>> lists)
        {
            var listArray = lists.ToArray();
            var max = listArray.Max(a => a.Count);
            var segmentGroups = new SegmentGroup[max];
            var arrCount = listArray.Count();
            var i = 0;
            var j = 0;
            while (i < max)
            {
                segmentGroups[i] = new SegmentGroup();
                while (j < arrCount)
                {
                    if (listArray[j].Count > i)
                    {
                        segmentGroups[i].Variants.Add(listArray[j][i]);
                    }
                    j++;
                }
                i++;
                j = 0;
            }

            return segmentGroups;
        }

        /// <summary>
        /// The pattern has exactly one capture group, so a successful match has two groups. Because
        /// of the lazy prefix, the ID returned is the first one in the path, with its original
        /// case.
        /// </summary>
        private static bool TryGetAssetId(string filePath, out string assetId)
        {
            assetId = null;
            Match match = _assetIdRegex.Match(filePath);
            if (!match.Success || match.Groups.Count != 2)
            {
                return false;
            }

            assetId = match.Groups[1].Value;
            return true;
        }

        /// <summary>
        /// Runs while live tasks are queued. Each iteration handles one task: it checks for pause
        /// and timeout, re-downloads the task's master, queues segments not yet processed, starts
        /// the download loop, and puts the task back unless it is finalized. The sleep comes after
        /// every task, so with N live tasks each one is polled roughly every N intervals.
        /// </summary>
        private async Task LiveDownloadPollingLoop()
        {
            var method = "Live download polling";
            Log.Debug("{me} Start loop ...", method);
            while (_downloadLiveTasks.Any())
            {
                Log.Debug("{me} iteration start", method);
                lock (_lock)
                {
                    if (_isPaused)
                    {
                        Log.Debug("{me} Pausing ...", method);
                        break;
                    }
                }

                // The token gets a fresh 5-minute timeout each time polling starts. When it fires,
                // all pending work is dropped and the loop ends on its next check.
                if (_cts.Token.IsCancellationRequested)
                {
                    Log.Information("{me} Cancellation due to {timeout} seconds timeout.", method, _cancelationTimeout.TotalSeconds);
                    // Empties both queues, so the TryDequeue below fails and the loop ends.
                    CancelAll();
                }
                // Gives up the thread briefly before touching the live queue again.
                await Task.Delay(1);
                if (!_downloadLiveTasks.TryDequeue(out var downloadLiveTask))
                    break;
                Log.Debug("{me} - {source}", method, downloadLiveTask.Source);
                string localPath = await DownloadFile(downloadLiveTask.Source, forceDownload: true);
                if (string.IsNullOrEmpty(localPath))
                {
                    Log.Error("{me} Unable to download file from {Uri}", method, downloadLiveTask.Source);
                    // Ends the whole polling loop. The task has already been dequeued, so it is
                    // not polled again.
                    return;
                }
                string content = File.ReadAllText(localPath);
                HLSMasterPlaylist masterPlaylist = new HLSSerializer().Deserialize(content) as HLSMasterPlaylist;

                if (masterPlaylist == null)
                {
                    Log.Error("{me} Downloaded file is not master playlist", method);
                    // The task is already out of the live queue; this also removes its pending
                    // files from the download queue.
                    Cancel(downloadLiveTask);
                }
                else
                {
                    if (downloadLiveTask.VideoQuality != null)
                        masterPlaylist = masterPlaylist.ApplyVideoQualityFilter((VideoQuality)downloadLiveTask.VideoQuality);

                    var newFiles = await ProcessMasterPlaylist(downloadLiveTask.Source,
                                        masterPlaylist,
                                        downloadLiveTask.HlsFinalization,
                                        downloadLiveTask.ProcessedFiles,
                                        downloadLiveTask.TimeFrame);
                    // Recording the URIs here makes the next poll's ProcessMasterPlaylist skip
                    // them.
                    downloadLiveTask.ProcessedFiles.AddRange(newFiles.Select(x => x.Uri));
                    downloadLiveTask.Files.AddRange(newFiles);

                    if (newFiles.Any())
                    {
                        foreach (var newFile in newFiles)
                            _queueDownloadTaskFiles.Enqueue((downloadLiveTask, newFile));
                        StartDownload();
                    }
                    if (newFiles.Count > 0)
                    {
                        // New segments push the timeout back, so polling ends only after a full
                        // timeout period with no new files.
                        _cts.CancelAfter(_cancelationTimeout);
                    }

                    // A task that is not yet finalized goes to the back of the queue for another
                    // poll.
                    if (!downloadLiveTask.IsFinalized)
                        _downloadLiveTasks.Enqueue(downloadLiveTask);
                }

                Log.Debug("{me} Sleeping for {0} seconds", method, _liveHlsPollInterval.TotalSeconds);
                await Task.Delay(_liveHlsPollInterval);
            }
            Log.Debug("{me} end loop ...", method);
        }

        /// <summary>
        /// Downloads queued files one at a time. Without forcing, files already on disk are not
        /// fetched again, but they still count as completed. Each file's status is set before its
        /// event is raised on this loop, and the loop exits when the queue is empty or downloads
        /// are paused.
        /// </summary>
        private async Task DownloadLoop()
        {
            var method = "Download Loop";
            Log.Debug("{me} Start loop ...", method);
            Log.Debug("Preparing to download...");
            while (_queueDownloadTaskFiles.Any())
            {
                lock (_lock)
                {
                    if (_isPaused)
                    {
                        Log.Debug("Pausing downloads");
                        break;
                    }
                }

                if (_queueDownloadTaskFiles.TryDequeue(out var download))
                {
                    Log.Debug("Downloading file {File}", download.file.Uri);
                    // Null from DownloadFile means the request failed or returned a status of 400
                    // or above.
                    if (await DownloadFile(new UriBuilder(download.file.Uri).Uri) == null)
                    {
                        download.file.Status = DownloadStatus.Failed;
                        Failed?.Invoke(download.task, download.file);
                    }
                    else
                    {
                        download.file.Status = DownloadStatus.Completed;
                        Downloaded?.Invoke(download.task, download.file);
                    }
                }
                await Task.Delay(1);
            }
            Log.Debug("{me} End loop ...", method);
        }

        /// <summary>
        /// One segment of one track as mapped to disk: Path is the local file, StreamId is the
        /// track URI as listed in the master, and Duration is in milliseconds. FileExists is filled
        /// in after grouping.
        /// </summary>
        public class Segment
        {
            public string Path { get; set; }
            public bool FileExists { get; set; }
            public double Duration { get; set; }
            public string StreamId { get; set; }
        }

        /// <summary>
        /// Holds the segments found at the same position across tracks; the evaluators count a
        /// group as present only when all of its variants exist.
        /// </summary>
        public class SegmentGroup
        {
            public SegmentGroup()
            {
                Variants = new List<Segment>();
            }
            public List<Segment> Variants { get; set; }
        }
    }
}
