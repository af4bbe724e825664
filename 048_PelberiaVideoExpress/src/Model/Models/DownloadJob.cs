namespace Pelberia.VideoExpress.Model.Models {
    using System;

    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using Extensions;

    /// <summary>
    ///     Represents a complete download instance that contains a <see cref="DownloadConfiguration" /> which represents a
    ///     single user supplied download.
    /// </summary>
    public class DownloadJob {
        /// <summary>
        ///     Maintains the <see cref="ConcurrentDictionary{TKey,TValue}" /> that tracks all of the
        ///     <see cref="DownloadJobFile" /> files added to this job.
        /// </summary>
        ConcurrentDictionary<string, DownloadJobFile> files = new ConcurrentDictionary<string, DownloadJobFile>();

        /// <summary>
        ///     Tracks the download speed based off the downloaded byte counts of the files.
        /// </summary>
        SpeedLog log = new SpeedLog();

        /// <summary>
        ///     Get the <see cref="DownloadConfiguration" /> that defines the download parameters for this
        ///     <see cref="DownloadJob" />.
        /// </summary>
        public DownloadConfiguration Config { get; set; }

        /// <summary>
        ///     Gets a read only collection of all of the <see cref="Files" /> that have been added to this
        ///     <see cref="DownloadJob" />.
        /// </summary>
        public IEnumerable<DownloadJobFile> Files { get { return this.files.Select(x => x.Value); } }

        /// <summary>
        /// Changed only through Interlocked.Increment in AddFiles.
        /// </summary>
        int fileCount;

        /// <summary>
        ///     Thread safe count of <see cref="DownloadJobFile" /> files the <see cref="Files" /> property.
        /// </summary>
        public int FileCount {
            get => this.fileCount;
        }

        /// <summary>
        ///     Each time this is called, validates the total incremented count with the delta time to calculate the current
        ///     average Mbps for this instance.
        /// </summary>
        public void CheckProgress() {
            // Samples the cumulative bytes downloaded across all files; the speed log turns
            // successive samples into a rate.
            this.log.Add(this.Files.Sum(x => x.DownloadedBytes));
            this.Mbps = this.log.Mbps;
            // A null speed counts as 0, so MaxMbps never drops.
            this.MaxMbps = Math.Max(this.Mbps ?? 0, this.MaxMbps);
        }

        /// <summary>
        ///     Command issued to stop any current and all future downloads.
        /// </summary>
        public CancellationToken CancellationToken { get { return this.CancellationTokenSource.Token; } }

        /// <summary>
        ///     Thread safe <see cref="ConcurrentDictionary{TKey,TValue}.TryAdd" /> of all of the <see cref="DownloadFile" />
        ///     files in <paramref name="f" />. Only returns files that were actually added.
        /// </summary>
        /// <param name="f">A collection of <see cref="DownloadFile" /> to try to add.</param>
        /// <returns>The newly added files.</returns>
        public IEnumerable<DownloadJobFile> AddFiles(IEnumerable<DownloadFile> f) {
            return this.AddFiles(f.Select(x => new DownloadJobFile {
                Job = this,
                File = x
            }));
        }

        /// <summary>
        ///     Thread safe <see cref="ConcurrentDictionary{TKey,TValue}.TryAdd" /> of <paramref name="f" /> based on their
        ///     <see cref="DownloadFile.LocalName" />. Only returns files that were actually added.
        /// </summary>
        /// <param name="f">A collection of <see cref="DownloadJobFile" />.</param>
        /// <returns>The newly added files.</returns>
        public IEnumerable<DownloadJobFile> AddFiles(IEnumerable<DownloadJobFile> f) {
            var added = new List<DownloadJobFile>();
            foreach (var downloadJobFile in f) {
                // Files are keyed by LocalName, so a second file with the same name is silently
                // skipped and not counted.
                if (!this.files.TryAdd(downloadJobFile.LocalName, downloadJobFile)) {
                    continue;
                }

                Interlocked.Increment(ref this.fileCount);
                // Adds run immediately; the returned list holds only the files added by this call.
                added.Add(downloadJobFile);
            }

            return added;
        }

        /// <summary>
        ///     Last Mbps result from <see cref="CheckProgress" />.
        /// </summary>
        public double? Mbps { get; private set; }

        public double MaxMbps { get; private set; }

        /// <summary>
        ///     Aggregates progress values from <see cref="DownloadJobFile.RemoteBytes" /> and checked disk bytes.
        /// </summary>
        public DownloadProgress Progress {
            get {
                var p = new DownloadProgress { Mbps = this.Mbps };
                foreach (var f in this.Files) {
                    // Progress uses bytes on disk rather than bytes downloaded in this session.
                    p.CompletedBytes += f.LocalBytes;
                    p.TotalBytes += f.RemoteBytes;
                }
                return p;
            }
        }

        /// <summary>
        ///     Cancels the <see cref="CancellationToken" /> and so stops this download job.
        /// </summary>
        public void Cancel() {
            this.CancellationTokenSource.Cancel();
        }

        /// <summary>
        ///     Cancellation token used to stop all downloads.
        /// </summary>
        CancellationTokenSource CancellationTokenSource { get; set; } = new CancellationTokenSource();

        public override string ToString() { return $"{this.Config}-({this.FileCount} files)"; }

        /// <summary>
        ///     Tracks the ongoing download speed in ~Mbps.
        /// </summary>
        class SpeedLog : RingBuffer<Sample> {
            /// <summary>
            ///     Initializes a new instance of the <see cref="SpeedLog" /> class.
            /// </summary>
            public SpeedLog()
                : base(5) { }

            /// <summary>
            /// Spans oldest to newest sample of the five kept; with fewer than two samples the
            /// values are 0.
            /// </summary>
            public long TotalBytes => this.n > 1 ? this.Last.bytes - this.First.bytes : 0;
            public double TotalSeconds => this.n > 1 ? (this.Last.time - this.First.time).TotalSeconds : 0;

            /// <summary>
            ///     Gets the calculated Mbps given the log profile.
            /// </summary>
            public double? Mbps {
                // Needs a full buffer of 5 samples. Example: 10,000,000 bytes over 4 s is 2.5
                // MB/s, times 8 gives 20 Mbps.
                get => this.n < 5
                    ? null
                    : Math.Round(8 * (this.TotalBytes / this.TotalSeconds / 1000000),
                        2,
                        MidpointRounding.AwayFromZero);
            }

            /// <summary>
            ///     Adds a new sample to this Mbps calculation.
            ///     Defers to <see cref="DateTime.UtcNow" /> if
            ///     <paramref name="time" /> is not specified.
            /// </summary>
            /// <param name="bytes">The incremented bytes.</param>
            /// <param name="time">Optionally, the time the measurement was taken.</param>
            public void Add(long bytes, DateTime? time = null) {
                this.Add(new Sample { bytes = bytes, time = time ?? DateTime.UtcNow });
            }
        }

        class Sample {
            public long bytes;
            public DateTime time;

            public override string ToString() { return $"{this.bytes} at {this.time}"; }
        }
    }
}
