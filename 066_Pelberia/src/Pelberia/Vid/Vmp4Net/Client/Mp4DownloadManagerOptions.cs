using System;
using System.Threading.Tasks;
using Polly;
using Pelberia.Vid.Vmp4Net.Core.Abstractions;

namespace Pelberia.Vid.Vmp4Net.Client
{
    /// <summary>
    /// Settings read once by Mp4DownloadManager's constructor, which rejects an empty TempDir or a
    /// parallel limit below 1.
    /// </summary>
    public class Mp4DownloadManagerOptions
    {
        /// <summary>
        ///     TempDir for holding in-progress download temp files.
        /// </summary>
        public string TempDir { get; set; }

        /// <summary>
        ///     Max number of parallel segment downloads allowed. Values less than 1 are not allowed
        /// </summary>
        public int MaxParallelSegmentDownloads { get; set; } = 1;

        /// <summary>
        ///     Interval for flushing downloaded segments to disk.
        /// </summary>
        public TimeSpan FlushToDiskInterval { get; set; } = TimeSpan.FromSeconds(1);

        /// <summary>
        ///     A timeout for a stalled download. If there are no frame completion for this
        ///     interval then Mp4Download.IsStalled is set.
        /// </summary>
        public TimeSpan StalledDownloadTimeout { get; set; } = TimeSpan.FromMinutes(1);

        /// <summary>
        ///     A Polly policy applied to a segment download. When a public HttpClient
        ///     is injected with a Polly policy a policy may be set to null to use client's policy.
        ///     If policy not set then `Polly.Policy.WaitAndRetryForeverAsync(...)` is used.
        /// </summary>
        public AsyncPolicy SegmentDownloadRetryPolicy { get; set; }

        /// <summary>
        ///     Optional callback for getting Akamai JWT token for delivery.
        ///     May be set to null. The token will be put to "Authorization: Bearer" HTTP header.
        /// </summary>
        public Func<Task<string>> GetDeliveryToken { get; set; }

        /// <summary>
        ///     Optional context factory for resolving CC (closed caption) files.
        ///     You may set it to null to use default internal factory with default parameters.
        /// </summary>
        public IHlsContextFactory HlsContextFactory { get; set; }

        /// <summary>
        ///     Optional timeout in milliseconds for reading a segment from the response stream.
        /// </summary>
        public int SegmentReadTimeout { get; set; } = 30000;
    }
}
