/*
 * Downloads an HLS asset into a local folder that mirrors its CDN path from the asset ID onward.
 * Initalize must run first: it fetches the master playlist and can trim it to one variant. It then
 * fetches every media playlist in parallel, picks segments (optionally within a TimeFrame, plus
 * the earliest few) and interleaves them into _files. DownloadAsync then fetches each entry still
 * NotStarted and raises DownloadStatusChanged around each one. Non-final media playlists are
 * recorded in _liveLists, which drives IsLive and lets ResetLive delete those copies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.IO;
using Pelberia.Asset.DownloadClient.CdnStat;
using Pelberia.Media.Formats.HLS;
using Serilog;

namespace Pelberia.Asset.DownloadClient
{
    public class HlsDownloader : IDownloader
    {
        /// <summary>
        /// Remove after transition over prefixes: begin
        /// </summary>
        private static readonly char[] _slash = { '\\', '/' };

        /// <summary>
        /// Lazily matches from the start of the path through the first 8-4-4-4-12 hex group
        /// (hyphens optional), so replacing one match swaps that whole prefix plus the ID for the
        /// asset ID.
        /// </summary>
        private static readonly Regex _assetIdRegex =
            new Regex(".*?([0-9A-F]{8}-?(?:[0-9A-F]{4}[-]?){3}[0-9A-F]{12})", RegexOptions.IgnoreCase);

        /// <summary>
        /// Remove after transition over prefixes: end
        /// </summary>
        private const string _masterM3U8 = "master.m3u8";

        /// <summary>
        /// GetTrackSegments puts this in place of a playlist's file name, then substitutes each
        /// segment URI into it to build that segment's full URL.
        /// </summary>
        private const string _replaceToken = "[~~~~]"; //special token for url comparance

        private readonly HttpClient _client;
        /// <summary>
        /// Handed to every FileDownloader this instance creates, whether for the master, a media
        /// playlist or a segment.
        /// </summary>
        private readonly SemaphoreSlim _rateLimiter; //for each hls downloader
        private readonly string _downloadUri;
        private readonly string _outputFolder;
        private readonly string _assetId;
        private readonly TimeFrame _timeFrame;
        private readonly VideoQuality? _videoQuality;
        /// <summary>
        /// Set once by Initalize: segment entries in interleaved order, then media playlist
        /// entries, then the master playlist last.
        /// </summary>
        private volatile List<DownloadTaskFile> _files;
        /// <summary>
        /// Created empty by Initalize, appended to under a lock by concurrent GetTrackSegments
        /// calls, and set to null by ResetLive.
        /// </summary>
        private volatile List<string> _liveLists; //locations of live lists

        // HLS segments parameters
        public static int PrefetchStartSegments { get; set; } = 3;

        public List<DownloadTaskFile> Files => _files;

        /// <summary>
        /// True once Initalize has met at least one non-final media playlist, until ResetLive
        /// clears the list.
        /// </summary>
        public bool IsLive => _liveLists != null && _liveLists.Count > 0;

        /// <summary>
        /// A null videoQuality skips variant filtering and keeps every variant.
        /// </summary>
        public HlsDownloader(HttpClient client, SemaphoreSlim rateLimiter, string downloadUri, string outputFolder, string assetId, TimeFrame timeFrame = null, VideoQuality? videoQuality = VideoQuality.Medium)
        {
            _client = client;
            _rateLimiter = rateLimiter;
            _downloadUri = downloadUri;
            _outputFolder = outputFolder;
            _assetId = assetId;
            _timeFrame = timeFrame;
            _videoQuality = videoQuality;
        }

        public event Action<DownloadTaskFile> DownloadStatusChanged;


        /// <summary>
        /// The list is detached before deleting, so IsLive turns false at once; each delete failure
        /// is swallowed, so one bad file doesn't stop the rest.
        /// </summary>
        public void ResetLive()
        {
            var liveLists = _liveLists;
            _liveLists = null;
            if (liveLists != null)
                liveLists.ForEach(f => { try { System.IO.File.Delete(f); } catch {} });
        }

        public async Task Initalize(CancellationToken ct = default(CancellationToken))
        {
            // Must exist before ProcessMasterPlaylist runs, because GetTrackSegments locks on it
            // and appends to it.
            _liveLists = new List<string>();

            //start master playlist download
            var uri = new UriBuilder(_downloadUri).Uri;
            // The master is read back from this path, so the download must land in its directory
            // under the same file name.
            var masterFile = GetLocalPath(uri, _assetId);

            // First, we need to resolve the final, actual endpoint. 
            var resolved = await DeliveryResolverCache.Resolve(_client, _downloadUri);

            var fileDownloader = new FileDownloader(_client, _rateLimiter, resolved, Path.GetDirectoryName(masterFile));

            var stat = await fileDownloader.DownloadAsync(ct);
            stat.MediaType = ContentDeliveryMediaTypes.HLSPlaylist;

            HLSMasterPlaylist masterPlayList;
            try
            {
                masterPlayList = (HLSMasterPlaylist)new HLSSerializer().Deserialize(File.ReadAllText(masterFile));
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException($"Unable to read the master play list file {uri}", ex);
            }

            if (_videoQuality.HasValue)
            {
                // Only the chosen variant's playlist and segments are fetched after this, though
                // every Medias entry is still fetched.
                masterPlayList = masterPlayList.ApplyVideoQualityFilter(_videoQuality.Value);
            }

            // get other tracks
            var segments =  await ProcessMasterPlaylist(uri, _assetId, ct, masterPlayList, new List<Uri>(), _timeFrame);
            // Status is recomputed from disk, so files already present from an earlier run start
            // as Completed and DownloadAsync skips them.
            _files = segments.Select(s =>
            {
                var destination = GetLocalPath(s.Uri, _assetId);
                //once again not threadsafe but Initalize should be called only once
                var segmentDownloader = new FileDownloader(_client, _rateLimiter, s.Uri, Path.GetDirectoryName(destination));
                return new DownloadTaskFile
                {
                    Uri = s.Uri,
                    Status = segmentDownloader.IsDownloaded() ? DownloadStatus.Completed : DownloadStatus.NotStarted,
                    Stat = s.Stat
                };
            }).ToList();
            
            // Marked Completed because it was fetched above, so DownloadAsync never refetches it.
            _files.Add(new DownloadTaskFile
            { // add master playlist
                Stat = stat,
                Status = DownloadStatus.Completed,
                Uri = uri
            });
            
        }

        public async Task<DownloadStat> DownloadAsync(
            CancellationToken ct = default(CancellationToken),
            IProgress<int> progress = null)
        {
            if (_files == null) throw new InvalidOperationException("Initialize should called first");

            // All pending files start at once. Only NotStarted entries are picked, so Failed or
            // Canceled ones from an earlier call are not retried.
            await Task.WhenAll(_files.Where(dt => dt.Status == DownloadStatus.NotStarted).Select(async dt =>
                {
                    // A cancellation seen before a file starts marks it Canceled without raising
                    // DownloadStatusChanged.
                    if (ct.IsCancellationRequested)
                    {
                        dt.Status = DownloadStatus.Canceled;
                        return;
                    }
                    var destination = GetLocalPath(dt.Uri, _assetId);
                    var fileDownloader = new FileDownloader(_client, _rateLimiter, dt.Uri, Path.GetDirectoryName(destination));
                    dt.Status = DownloadStatus.InProgress;
                    DownloadStatusChanged?.Invoke(dt);
                    try
                    {
                        dt.Stat = await fileDownloader.DownloadAsync(ct);
                        dt.Stat.MediaType = ContentDeliveryMediaTypes.HLSSegment;
                        dt.Status = ct.IsCancellationRequested ? DownloadStatus.Canceled : DownloadStatus.Completed;

                        DownloadStatusChanged?.Invoke(dt);
                    }
                    catch
                    {
                        dt.Status = ct.IsCancellationRequested ? DownloadStatus.Canceled : DownloadStatus.Failed;
                        DownloadStatusChanged?.Invoke(dt);
                        // Rethrowing faults Task.WhenAll, while the other files keep running and
                        // still update their status.
                        throw;
                    }
                })
            );
            // Per-file stats stay on each DownloadTaskFile.Stat; no aggregate is returned.
            return null;
        }

        /// <summary>
        /// Keeps the path from the asset ID onward under _outputFolder. For LocalPath
        /// /cdn/x/ABC/hls/seg1.ts and asset ID ABC, the result is _outputFolder/ABC/hls/seg1.ts.
        /// </summary>
        private string GetLocalPath(Uri uri, string assetId)
        {
            var path = uri.LocalPath;
            var i = path.IndexOf(assetId, StringComparison.Ordinal);

            // This is a temporary fix to overcome the newly introduced prefixes, once prefix removed this code will not be needed
            if (i < 0)
            {
                // The single match runs from the path start through the first GUID-like group, so
                // /p/<guid>/a.ts becomes <assetId>/a.ts, where IndexOf then finds the ID at 0.
                path = _assetIdRegex.Replace(path, assetId, 1);
                i = path.IndexOf(assetId, StringComparison.Ordinal);
                if (i < 0)
                    throw new FormatException("Asset ID not found");
            }

            path = path.Substring(i);
            // Forward slashes become the platform separator so Path.Combine yields a native path.
            path = path.TrimStart(_slash).Replace(_slash[1], Path.DirectorySeparatorChar);
            return Path.Combine(_outputFolder, path);
        }

        /// <summary>
        /// Returns the absolute segment URLs to fetch for one media playlist, plus that playlist's
        /// own download stat.
        /// </summary>
        private async Task<Tuple<List<Uri>, DownloadStat>> GetTrackSegments(
            string trackUri, string assetId, CancellationToken ct, TimeFrame timeFrame = null)
        {
            //get the playlist if needed
            var uri = new UriBuilder(trackUri).Uri;
            var destination = GetLocalPath(uri, assetId);
            HLSMediaPlaylist mediaPlaylist = null;
            // Stays false when there is no local copy or the copy parses as a final playlist.
            var isForceDownload = false;

            // Check if there is a local file and that it is also valid and not finalized.
            if (File.Exists(destination))
            {
                var content = File.ReadAllText(destination);
                try
                {
                    mediaPlaylist = (HLSMediaPlaylist)new HLSSerializer().Deserialize(content);
                    
                    // If file is valid, then we can go on and make sense out of the playlist segments
                    if (!mediaPlaylist.IsFinal)
                    {
                        // Yet, if its not final, we need to force the updating of the file, as it isn't.  
                        isForceDownload = true;
                    }
                }
                catch (Exception)
                {
                    isForceDownload = true;
                }
            }

            // isForceDownload is true only for a local copy that is unreadable or not final.
            var fileDownloader = new FileDownloader(_client, _rateLimiter, trackUri, Path.GetDirectoryName(destination), isForceDownload);
            var stat = await fileDownloader.DownloadAsync(ct);
            stat.MediaType = ContentDeliveryMediaTypes.HLSPlaylist;

            try
            {
                // The playlist is re-parsed from disk after the download, whatever the earlier
                // check found.
                mediaPlaylist = (HLSMediaPlaylist)new HLSSerializer().Deserialize(File.ReadAllText(destination));
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException($"Unable to read the media play list file {uri}", ex);
            }

            if (!mediaPlaylist.IsFinal)
            {
                // ProcessMasterPlaylist runs tracks concurrently and List<T> isn't thread-safe, so
                // appends must be locked.
                lock (_liveLists)
                {
                    _liveLists.Add(destination);
                }
            }

            var root = uri.OriginalString.Replace(uri.Segments.Last(), _replaceToken);

            List<HLSMediaSegment> selectedSegments = null;

            if (timeFrame != null)
            {
                // Sorting makes Take pick the earliest segments even if the playlist lists them
                // out of order.
                selectedSegments = mediaPlaylist.Segments.OrderBy(seg => seg.StartTime).ToList();
                var preFetchSegments = selectedSegments.Take(PrefetchStartSegments);

                // Keeps segments overlapping the widened frame. With 10 s segments, a 60–120 s
                // frame and zero safe zones, segments starting 50 through 120 are kept.
                selectedSegments = selectedSegments.Where(seg => timeFrame.StartTime - Constants.HlsSegmentSafeZoneBefore <= seg.StartTime + seg.Duration
                                                        && seg.StartTime <= timeFrame.EndTime + Constants.HlsSegmentSafeZoneAfter).ToList();

                var lastSegment = selectedSegments.LastOrDefault();

                // This branch only logs; the selection is unchanged.
                if (lastSegment != null && !mediaPlaylist.IsFinal &&
                    (lastSegment.StartTime + lastSegment.Duration >= timeFrame.EndTime))
                {
                    Log.Debug(
                        "Found time-frame segments in media playlist. Signaling segment isFinal for {0}", uri);
                }
                // In the example above, segments starting at 0, 10 and 20 are put in front, in
                // order, giving 0, 10, 20, then 50 through 120.
                selectedSegments.InsertRange(0, preFetchSegments.Where(s => !selectedSegments.Contains(s)));
            }
            else // If no time-frame is specified, download all segments
            {
                // Every segment is returned, in playlist order.
                selectedSegments = mediaPlaylist.Segments;
            }
            
            return new Tuple<List<Uri>, DownloadStat>(selectedSegments.Select(x =>
            {
                var urlFix = root.Replace(_replaceToken, x.Uri);
                return new Uri(urlFix);//must be here, not outside of lambda! due to lambda multithreading async nature
            }).ToList(), stat);
        }

        /// <summary>
        /// Fetches all track playlists of a master in parallel. Returns NotStarted entries for
        /// their interleaved segments, followed by Completed entries for the playlists themselves.
        /// </summary>
        private async Task<List<DownloadTaskFile>> ProcessMasterPlaylist(
            Uri uri, string assetId, CancellationToken ct, HLSMasterPlaylist masterPlaylist, List<Uri> processedFiles, TimeFrame timeFrame)
        {
            // First, we need to resolve the final, actual endpoint. 
            var resolved = await DeliveryResolverCache.Resolve(_client, uri.OriginalString);

            var root = resolved;
            // Each track URI replaces master.m3u8 in the resolved URL, so .../ABC/master.m3u8 with
            // video/index.m3u8 gives .../ABC/video/index.m3u8. Union drops a URI shared by a media
            // and a variant.
            var tracks = masterPlaylist.Medias.Select(x => x.Uri)
                                        .Union(masterPlaylist.Variants.Select(x => x.Uri))
                                        .Select(x => root.Replace(_masterM3U8, x))
                                        .ToList();
            Log.Debug("Found {Count} tracks in {Uri}", tracks.Count, uri);

            var tasks = tracks.Select(async x =>
            {
                var item = await GetTrackSegments(x, assetId, ct, timeFrame);
                var turi = new UriBuilder(x).Uri;
                return new Tuple<List<Uri>, DownloadTaskFile>(item.Item1, new DownloadTaskFile
                {
                    Stat = item.Item2,
                    Status = DownloadStatus.Completed,
                    Uri = turi
                });
            }).ToList();

            // One failed track playlist faults the whole call before any Result is read.
            await Task.WhenAll(tasks);

            var results = tasks.Select(t => t.Result.Item2);
            var segmentLists = tasks.Select(t => t.Result.Item1);
            // Each track keeps its own order while segments from different tracks alternate.
            var mergedSegments = MergeSegmentLists(segmentLists);

            // URIs in processedFiles are skipped; duplicates across tracks are not removed here.
            var segments = mergedSegments.Where(x => !processedFiles.Contains(x))
                        .Select(x => new DownloadTaskFile
                        {
                            Status = DownloadStatus.NotStarted,
                            Uri = x
                        }).ToList();
            Log.Debug("Found {Count} files for download", segments.Count);
            segments.AddRange(results);
            return segments;
        }

        /// <summary>
        /// Combines N int arrays into a single array retaining relative order
        /// </summary>
        /// <param name="lists">Array of int arrays ordered by index</param>
        /// <returns>Flat array containing numbers from all lists ordered by index of the arrays</returns>
        private static K[] MergeSegmentLists<K>(IEnumerable<List<K>> lists)
        {
            // Round-robin merge: head cycles over the lists and skips exhausted ones. For
            // [a1,a2,a3] and [b1], the result is a1, b1, a2, a3.
            var listArray = lists.ToArray();
            var total = listArray.Sum(x => x.Count);
            var result = new K[total];
            var positions = new int[listArray.Count()];
            var limits = listArray.Select(x => x.Count).ToArray();

            var k = 0;
            var head = 0;
            // The inner skip loop always ends, because k < total means some list still has items.
            // With no lists, or only empty ones, total is 0 and nothing runs.
            while (k < total)
            {
                while (positions[head] == limits[head]) head = (head + 1) % positions.Length;

                result[k] = listArray[head][positions[head]++];
                head = (head + 1) % positions.Length;
                k++;
            }

            return result;
        }
    }
}
