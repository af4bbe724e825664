/*
 * Tracks the uploads of one session and moves the started ones forward on background workers.
 * Create registers a new upload with the upload service when no id is given, then hands it to Add.
 * Add builds the upload, stores it in a shared list under a lock and starts the workers on first
 * use. Each worker scans a snapshot of that list and asks every started upload to take one step,
 * sleeping briefly when nothing moved or after a failed step. Dispose cancels the shared token
 * that every worker loop and delay watches.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Refit;
using Pelberia.Asset.UploadService.Client.Internal;
using Pelberia.Asset.UploadService.Client.Internal.Utils;
using Pelberia.Asset.UploadService.Models.V3;

namespace Pelberia.Asset.UploadService.Client
{
    /// <summary>
    /// Keeps the uploads of this session and advances the started ones in the background: as many
    /// workers as <see cref="UploadManagerOptions.MaxParallelUploadRequests"/>, each taking one
    /// step of an upload at a time and retrying after an error.
    /// </summary>
    public sealed class UploadManager : IInternalUploadManager, IDisposable
    {
        /// <summary>
        /// A worker waits IdleDelay when no upload moved in a whole scan, and ErrorDelay after a
        /// step throws, before going on.
        /// </summary>
        private static readonly TimeSpan IdleDelay = TimeSpan.FromMilliseconds(200);
        private static readonly TimeSpan ErrorDelay = TimeSpan.FromSeconds(5);

        private readonly ILogger<UploadManager> _logger;
        private readonly Lazy<IUploadService> _uploadService;
        private readonly IAmazonS3Service _s3;
        private readonly List<IAssetUpload> _uploads = new List<IAssetUpload>();
        private readonly CancellationTokenSource _cancellation = new CancellationTokenSource();
        private readonly object _lock = new object();
        private Task[]? _workers;

        public UploadManager(UploadManagerOptions options, ILogger<UploadManager> logger)
        {
            Options = options;
            _logger = logger;
            // CreateUploadService runs on the first Value access, not here; Lazy caches an
            // exception thrown by the factory, so a missing Url fails every later access too.
            _uploadService = new Lazy<IUploadService>(CreateUploadService);
            _s3 = new AmazonS3Service(new HttpClient());
        }

        public UploadManagerOptions Options { get; }

        /// <summary>
        /// Precondition: the upload service address must be set. Even with an UploadId, Add reads
        /// the lazy service.
        /// </summary>
        public async Task<IAssetUpload> Create(UploadConfiguration configuration, CancellationToken cancellationToken = default)
        {
            if (configuration.UploadId == null)
            {
                var upload = await _uploadService.Value.CreateUpload(
                    new CreateUploadRequest
                    {
                        UploadType = configuration.UploadType,
                        AssetId = configuration.AssetId,
                        Destination = configuration.Destination,
                        UploadJobId = configuration.UploadJobId,
                        IsLive = configuration.IsLive,
                    },
                    cancellationToken);
                // The id is written back into the caller's configuration, so Build below and any
                // later use of it see the id.
                configuration.UploadId = upload.Id;
            }

            return Add(configuration.Build(), restore: false);
        }

        public IAssetUpload Add(AssetUploadDefinition definition, bool restore)
        {
            // Uploads made here share this manager, the one S3 client and the one service client.
            var upload = new AssetUpload(definition, restore, new DefaultUploadStrategy(), this, _uploadService.Value, _s3, _logger);

            lock (_lock)
            {
                _uploads.Add(upload);
                // Workers start on the first Add and are never restarted. A count of 0 or below
                // still gives one worker, for example 4 gives four Task.Run loops.
                _workers ??= Enumerable.Range(0, Math.Max(1, Options.MaxParallelUploadRequests))
                    .Select(_ => Task.Run(Work))
                    .ToArray();
            }

            // Saving runs outside the lock, and a failure is only logged.
            if (Options.SaveUploadDefinitions)
                SaveUploadDefinition(definition);

            _logger.LogInformation("Upload {UploadId} added, restore={Restore}", definition.UploadId, restore);
            return upload;
        }

        public Task<IAssetUpload> CreateHlsUpload(string assetId, string hlsPath, bool isLive = false, IReadOnlyDictionary<string, string> metadata = null, CancellationToken cancellationToken = default)
        {
            // The playlist's folder holds the segments, so the whole folder goes up.
            var folder = Directory.Exists(hlsPath) ? hlsPath : Path.GetDirectoryName(hlsPath)!;
            // For "/media/show/index.m3u8" the folder is "/media/show", and every file under it,
            // at any depth, is added.
            var configuration = new UploadConfiguration
            {
                UploadType = UploadType.HlsAsset,
                AssetId = assetId,
                IsLive = isLive,
            }
                .SetMetadata(metadata)
                .AddDirectory(folder, "*", SearchOption.AllDirectories, string.Empty, isLive);

            return Create(configuration, cancellationToken);
        }

        /// <summary>
        /// Returns a copy made under the lock, so callers and workers can iterate while Add runs.
        /// </summary>
        public List<IAssetUpload> GetUploads()
        {
            lock (_lock)
                return _uploads.ToList();
        }

        /// <summary>
        /// The filter runs while the lock is held.
        /// </summary>
        public List<IAssetUpload> GetUploads(Func<AssetUploadDefinition, bool> filter)
        {
            lock (_lock)
                return _uploads.Where(u => filter(u.Definition)).ToList();
        }

        public void SaveUploadDefinition(AssetUploadDefinition definition)
        {
            try
            {
                Directory.CreateDirectory(Options.WorkDir);
                // Each definition goes to WorkDir/<UploadId>.json, and a later save of the same id
                // replaces the file.
                File.WriteAllText(
                    Path.Combine(Options.WorkDir, definition.UploadId + ".json"),
                    JsonSerializer.Serialize(definition));
            }
            catch (Exception error)
            {
                _logger.LogWarning(error, "Saving upload definition {UploadId} failed", definition.UploadId);
            }
        }

        private IUploadService CreateUploadService()
        {
            if (string.IsNullOrEmpty(Options.UploadApi.Url))
                throw new InvalidOperationException("The upload service address (UploadApi.Url) is not set");

            var getter = Options.UploadApi.AuthTokenGetter;
            var settings = new RefitSettings();
            // Refit asks the getter for the header value of every request, and its Task is wrapped
            // as the ValueTask Refit expects.
            if (getter != null)
                settings.AuthorizationHeaderValueGetter = (request, ct) => new ValueTask<string>(getter(request, ct));

            return RestService.For<IUploadService>(Options.UploadApi.Url, settings);
        }

        /// <summary>
        /// The loop ends only when the token is cancelled. A step that throws after cancellation is
        /// not caught and ends the worker.
        /// </summary>
        private async Task Work()
        {
            var token = _cancellation.Token;

            while (!token.IsCancellationRequested)
            {
                var advanced = false;

                // After a successful step the scan restarts from the start of a fresh snapshot, so
                // uploads earlier in the list are served first.
                foreach (var upload in GetUploads())
                {
                    if (!upload.IsStarted)
                        continue;

                    try
                    {
                        if (await upload.TryAdvance(token))
                        {
                            advanced = true;
                            break;
                        }
                    }
                    catch (Exception error) when (!token.IsCancellationRequested)
                    {
                        // The upload reported it through its Error event; the step is tried again.
                        _logger.LogWarning(error, "Upload {UploadId}: step failed, retrying", upload.Id);
                        // After the wait the scan moves on to the next upload. The failed one is
                        // tried again on the next pass.
                        await Delay(ErrorDelay, token);
                    }
                }

                if (!advanced)
                    await Delay(IdleDelay, token);
            }
        }

        /// <summary>
        /// Swallowing cancellation lets the loop condition end the worker instead of an exception.
        /// </summary>
        private static async Task Delay(TimeSpan delay, CancellationToken token)
        {
            try
            {
                await Task.Delay(delay, token);
            }
            catch (OperationCanceledException)
            {
            }
        }

        public void Dispose()
        {
            // Cancelling before disposing makes pending delays return and stops workers from
            // starting new scans.
            _cancellation.Cancel();
            foreach (var upload in GetUploads())
                upload.Dispose();
        }
    }
}
