/*
 * Creates and restores Mp4Download objects. TryCreateDownload fetches the clip's protobuf index
 * over HTTP and stores it gzip-compressed, together with metadata.json, in a new GUID-named
 * subdirectory of TempDir. It then builds a Vmp4Context from the first video and audio variants
 * and returns a download. RestoreDownloads treats each TempDir subdirectory as one download and
 * rebuilds it from those two files. One SegmentDownloadControl and one HLS context factory are
 * built in the constructor and shared by every download this manager returns. Failures while
 * creating or restoring a download are logged and turned into null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Google.Protobuf;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Polly;
using Pelberia.Vid.Sdk.Model.Vmp4;
using Pelberia.Vid.Vmp4Net.Client.Internal;
using Pelberia.Vid.Vmp4Net.Client.Internal.Utils;
using Pelberia.Vid.Vmp4Net.Core;
using Pelberia.Vid.Vmp4Net.Core.Abstractions;

namespace Pelberia.Vid.Vmp4Net.Client
{
    public class Mp4DownloadManager : IMp4DownloadManager
    {
        private const string Mp4DownloadVersion = "1";
        private const string MetadataJsonFilename = "metadata.json";

        private readonly HttpClient _httpClient;
        private readonly Mp4DownloadManagerOptions _options;
        private readonly ILogger _logger;
        private readonly IHlsContextFactory _hlsContextFactory;
        private readonly SegmentDownloadControl _segmentDownloadControl;

        public Mp4DownloadManager(HttpClient httpClient, Mp4DownloadManagerOptions options, ILogger<Mp4DownloadManager> logger)
        {
            if (string.IsNullOrEmpty(options.TempDir))
                throw new ArgumentException("Required TempDir option has not been specified", nameof(options));
            if (options.MaxParallelSegmentDownloads < 1)
                throw new ArgumentException($"{nameof(options.MaxParallelSegmentDownloads)} has invalid value {options.MaxParallelSegmentDownloads}", nameof(options));

            _httpClient = httpClient;
            _options = options;
            _logger = logger;

            // By default, any exception is retried forever, with waits from
            // PolicyUtils.Pow2SleepDurationProvider given one second and one minute. A supplied
            // policy replaces this entirely, including the warning log.
            var retryPolicy = _options.SegmentDownloadRetryPolicy ?? Policy
                .Handle<Exception>()
                .WaitAndRetryForeverAsync(
                    PolicyUtils.Pow2SleepDurationProvider(TimeSpan.FromSeconds(1), TimeSpan.FromMinutes(1)),
                    (ex, i, ts, ctx) =>
                    {
                        // skip logging if it is network error. IsNetworkAvailable will handle this.
                        if (!PolicyUtils.IsIoException(ex))
                            _logger.LogWarning(ex, "Segment download error ({RetryCount})", i);
                        // The retry callback must return a Task, so an already completed one is
                        // returned.
                        return Task.CompletedTask;
                    });

            _segmentDownloadControl = new SegmentDownloadControl(_options.MaxParallelSegmentDownloads,
                                        _options.SegmentReadTimeout, retryPolicy);

            // The default factory reuses the same HttpClient and delivery-token callback.
            _hlsContextFactory = _options.HlsContextFactory ?? new HlsContextFactoryDelivery(new HlsContextFactoryDeliveryOptions
            {
                AkamaiHttpClient = httpClient,
                GetDeliveryToken = options.GetDeliveryToken
            });
        }

        public async Task<IMp4Download> TryCreateDownload(string clipUrl, string filename, CancellationToken cancellationToken = default(CancellationToken))
        {
            // A fresh GUID directory per call keeps two downloads of the same clip from sharing
            // status files. The filename is made absolute now, so restoring later does not depend
            // on the current directory.
            var downloadTempDir = Path.Combine(_options.TempDir, Guid.NewGuid().ToString());
            filename = Path.GetFullPath(filename);

            try
            {
                _logger.LogInformation("Creating download: ClipUrl='{ClipUrl}', DownloadTempDir='{DownloadTempDir}', Filename={Filename}",
                    clipUrl, downloadTempDir, filename);

                // A path ending in ".mp4" is asked for as ".vmp4x", so "/a/b.mp4" becomes
                // "/a/b.vmp4x"; any other path is requested unchanged.
                var clipIdxUri = GetVmp4IndexClipUri(clipUrl);
                var req = new HttpRequestMessage(HttpMethod.Get, clipIdxUri);
                req.Headers.Accept.Clear();
                req.Headers.Accept.ParseAdd("application/x-protobuf; messageType=\"synergy.model.vmp4.Vmp4Index\"");
                req.Headers.AcceptEncoding.ParseAdd("gzip");

                if (_options.GetDeliveryToken != null)
                {
                    var token = await _options.GetDeliveryToken();
                    if (token != null)
                        req.Headers.Add("Authorization", "Bearer " + token);
                }

                // Reading only the headers first lets the status and content type be checked
                // before the body is buffered.
                using (var rsp = await _httpClient.SendAsync(req, HttpCompletionOption.ResponseHeadersRead, cancellationToken))
                {
                    if (!rsp.IsSuccessStatusCode)
                    {
                        _logger.LogError("Clip '{ClipUrl}' vmp4 index request failed with error {HttpStatus}",
                            clipUrl, rsp.StatusCode);
                        // Nothing has been written to disk yet, so returning null needs no
                        // cleanup.
                        return null;
                    }

                    var contentType = rsp.Content.Headers.ContentType.ToString();
                    // The comparison is an exact string match, so an equivalent header formatted
                    // differently is rejected. A missing Content-Type throws and ends in the catch
                    // below.
                    if (contentType != "application/x-protobuf; messageType=\"synergy.model.vmp4.Vmp4Index\"")
                    {
                        _logger.LogError("Clip '{ClipUrl}' vmp4 index response content-type {ContentType} is not supported",
                            clipUrl, contentType);
                        return null;
                    }

                    // This one flag decides both how the bytes are stored and how they are parsed.
                    var isRspGzip = rsp.Content.Headers.ContentEncoding.Contains("gzip");
                    var metadata = new Mp4DownloadMetadata
                    {
                        Version = Mp4DownloadVersion,
                        ClipUrl = clipUrl,
                        Filename = filename,
                        IndexFilename = "clip.vmp4x.gz",
                        StatusFilename = "status"
                    };

                    // The whole index is buffered in memory, and this read does not take the
                    // cancellation token.
                    var indexBytes = await rsp.Content.ReadAsByteArrayAsync();

                    var indexFilename = Path.Combine(downloadTempDir, metadata.IndexFilename);
                    Directory.CreateDirectory(downloadTempDir);
                    using (var indexFileStream = new FileStream(indexFilename, FileMode.Create, FileAccess.Write, FileShare.None, 4096, true))
                    {
                        if (isRspGzip)
                        {
                            // An already gzipped body is stored as is; otherwise it is compressed,
                            // so the file always matches its ".gz" name.
                            await indexFileStream.WriteAsync(indexBytes, 0, indexBytes.Length, cancellationToken);
                        }
                        else
                        {
                            // leaveOpen keeps the file stream usable for the final flush, and
                            // disposing the GZipStream writes its trailer.
                            using (var compressor = new GZipStream(indexFileStream, CompressionMode.Compress, leaveOpen: true))
                            {
                                await compressor.WriteAsync(indexBytes, 0, indexBytes.Length, cancellationToken);
                                await compressor.FlushAsync(cancellationToken);
                            }
                        }

                        await indexFileStream.FlushAsync(cancellationToken);
                    }

                    // The index is parsed from the bytes in memory, decompressing when needed,
                    // rather than read back from the file.
                    var memStream = new MemoryStream(indexBytes);
                    using (var indexBufferStream = isRspGzip ? (Stream) new GZipStream(memStream, CompressionMode.Decompress) : memStream)
                    {
                        var index = Vmp4Index.Parser.ParseFrom(indexBufferStream);
                        var context = GetVmp4Context(index);
                        var hlsContext = GetHlsContext(metadata);

                        // Mp4Download compares the output file length to this value before
                        // resuming.
                        metadata.Size = context.TotalSize;

                        var metadataJson = JsonConvert.SerializeObject(metadata, new JsonSerializerSettings
                        {
                            Formatting = Formatting.Indented,
                        });
                        // Both this file and the index must exist for RestoreDownloads; if writing
                        // fails, the catch removes the directory.
                        File.WriteAllText(Path.Combine(downloadTempDir, MetadataJsonFilename), metadataJson);

                        // The new directory has no status file yet, so the download starts at 0%.
                        var download = new Mp4Download(hlsContext, context, metadata, _segmentDownloadControl,
                            downloadTempDir, _options.FlushToDiskInterval, _options.StalledDownloadTimeout, _logger);

                        return download;
                    }
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Clip '{ClipUrl}' download failed", clipUrl);
                // Removing the partial directory keeps RestoreDownloads from finding a broken
                // download there later.
                TryCleanupDownloadDirectory(downloadTempDir);

                return null;
            }
        }

        public List<IMp4Download> RestoreDownloads()
        {
            var downloads = new List<IMp4Download>();
            // A subdirectory that cannot be restored is logged and skipped, so one bad directory
            // does not stop the others.
            foreach (var dir in Directory.EnumerateDirectories(_options.TempDir))
            {
                var download = TryRestoreDownload(dir);
                if (download != null)
                    downloads.Add(download);
            }

            return downloads;
        }

        private IMp4Download TryRestoreDownload(string dir)
        {
            try
            {
                var metadata = JsonConvert.DeserializeObject<Mp4DownloadMetadata>(File.ReadAllText(Path.Combine(dir, MetadataJsonFilename)));
                // A record with missing fields is turned into an exception so that the catch logs
                // and skips it.
                if (!metadata.IsValid())
                    throw new Exception("Download metadata are invalid");

                // The ".gz" suffix decides whether to decompress, matching the name
                // TryCreateDownload writes.
                using (var funcStream = File.OpenRead(Path.Combine(dir, metadata.IndexFilename)))
                using (var indexBufferStream = !metadata.IndexFilename.EndsWith(".gz")
                    ? (Stream) funcStream
                    : new GZipStream(funcStream, CompressionMode.Decompress))
                {
                    var index = Vmp4Index.Parser.ParseFrom(indexBufferStream);
                    var context = GetVmp4Context(index);

                    // The existing directory becomes TempDir, so the Mp4Download constructor reads
                    // its status file and restores Progress.
                    return new Mp4Download(GetHlsContext(metadata), context, metadata, _segmentDownloadControl,
                        dir, _options.FlushToDiskInterval, _options.StalledDownloadTimeout, _logger);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to restore download from {DownloadTempDir}", dir);
                return null;
            }
        }

        private void TryCleanupDownloadDirectory(string downloadTempDir)
        {
            try
            {
                if (Directory.Exists(downloadTempDir))
                    Directory.Delete(downloadTempDir, true);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Download directory {DownloadTempDir} cleanup failed", downloadTempDir);
            }
        }

        private IHlsContext GetHlsContext(Mp4DownloadMetadata metadata)
        {
            return _hlsContextFactory.CreateContext(metadata.ClipUrl);
        }

        private static Uri GetVmp4IndexClipUri(string clipUrl)
        {
            var ub = new UriBuilder(clipUrl);
            if (ub.Path.EndsWith(".mp4"))
                ub.Path = ub.Path.Substring(0, ub.Path.Length - ".mp4".Length) + ".vmp4x";
            return ub.Uri;
        }

        private static Vmp4Context GetVmp4Context(Vmp4Index index)
        {
            // Only the first audio variant, which is optional, and the first video variant, which
            // is required, are used. An index without video throws, and both callers turn that
            // into null.
            var vmp4IndexVariantAudio = index.Content.Vmp4IndexPrimary.VariantAudios.FirstOrDefault();
            var audioVariantSlice = vmp4IndexVariantAudio != null ? new AudioVariantSlice(vmp4IndexVariantAudio) : null;

            var vmp4IndexVariantVideo = index.Content.Vmp4IndexPrimary.VariantVideos.FirstOrDefault();
            if (vmp4IndexVariantVideo == null)
                throw new Exception("Index has no video variant");

            var videoVariantSlice = new VideoVariantSlice(vmp4IndexVariantVideo);
            return new Vmp4Context(audioVariantSlice, videoVariantSlice);
        }
    }
}
