using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Asset.UploadService.Client
{
    /// <summary>
    /// Settings of an <see cref="UploadManager"/>: where definitions are kept, how many requests run
    /// at once, when files go in parts and of what size, and the upload service to call.
    /// </summary>
    public class UploadManagerOptions
    {
        /// <summary>Folder of the saved upload definitions.</summary>
        public string WorkDir { get; set; } = Path.Combine(Path.GetTempPath(), "Uploads");

        public bool SaveUploadDefinitions { get; set; } = true;

        public int MaxParallelUploadRequests { get; set; } = 4;

        /// <summary>Part size of a multipart file, in MB.</summary>
        public int MultipartChunkSizeMb { get; set; } = 16;

        /// <summary>A file longer than this (MB) is sent in parts.</summary>
        public int MultipartThresholdMb { get; set; } = 16;

        public TimeSpan UploadSpeedTrackingInterval { get; set; } = TimeSpan.FromSeconds(10);

        public TimeSpan UploadSpeedUpdateInterval { get; set; } = TimeSpan.FromSeconds(1);

        public TimeSpan PollingFileWatcherPeriod { get; set; } = TimeSpan.FromSeconds(1);

        public UploadApiOptions UploadApi { get; } = new UploadApiOptions();

        public HlsUploadOptions HlsUpload { get; } = new HlsUploadOptions();
    }

    public class UploadApiOptions
    {
        public string Url { get; set; }

        /// <summary>Gives the bearer token of each request to the upload service.</summary>
        public Func<HttpRequestMessage, CancellationToken, Task<string>> AuthTokenGetter { get; set; }
    }

    public class HlsUploadOptions
    {
        public TimeSpan MaxLiveUploadPlaylistInterval { get; set; } = TimeSpan.FromMinutes(10);

        public TimeSpan MinLiveUploadVmp4IndexInterval { get; set; } = TimeSpan.FromMinutes(30);
    }
}
