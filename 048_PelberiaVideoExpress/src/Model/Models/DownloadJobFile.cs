namespace Pelberia.VideoExpress.Model.Models {
    using System;
    using System.Linq;
    using Extensions;
    using Serilog;
    using System.Threading;
    using System.Threading.Tasks;
    using Pelberia.VideoExpress.Services;

    /// <summary>
    ///     Represents a single download file for a given job. Tracks completion, progress, last time checked, bytes
    ///     downloaded, etc.
    /// </summary>
    public class DownloadJobFile : IDownloadRange {
        /// <summary>
        /// A completed task means not paused; a fresh incomplete source is swapped in to pause.
        /// </summary>
        TaskCompletionSource<bool> _PausedTask =
            new TaskCompletionSource<bool>(TaskCreationOptions
                                               .RunContinuationsAsynchronously);

        /// <summary>
        ///     Gets or sets the <see cref="DownloadJob" /> that owns this instance. Used to provide access to the Job
        ///     <see cref="CancellationToken" />.
        /// </summary>
        public DownloadJob Job { get; set; }

        /// <summary>
        ///     Gets or sets the <see cref="DownloadFile" /> that contains most of the metadata for this instance.
        /// </summary>
        public DownloadFile File { get; set; }

        /// <summary>
        ///     Gets or sets the <see cref="System.Threading.Tasks.Task" /> that represents the fire and forget download command.
        /// </summary>
        public Task Task { get; set; }

        /// <summary>
        ///     Gets the LastChecked time from the <see cref="ByteCounter" />.
        /// </summary>
        public DateTime LastRead {
            get => this.Counter.LastRead;
            set => this.Counter.LastRead = value;
        }

        /// <summary>
        /// Resuming starts at the bytes already on disk and ends at the remote size.
        /// </summary>
        public long RangeStart => this.LocalBytes;
        public long RangeEnd => this.RemoteBytes;

        public long LocalBytes {
            get => this.Counter.LocalBytes;
            set => this.Counter.LocalBytes = value;
        }

        public long DownloadedBytes => this.Counter.DownloadedBytes;

        /// <summary>
        ///     Gets the value of <see cref="File" /> / <see cref="DownloadFile.FileSize" />.
        /// </summary>
        public long RemoteBytes => this.File.FileSize;

        /// <summary>
        ///     Gets the difference between <see cref="LocalBytes" /> and <see cref="RemoteBytes" />.
        /// </summary>
        public long BytesLeft => this.RemoteBytes - this.LocalBytes;

        /// <summary>
        ///     Gets whether <see cref="LocalBytes" /> equals <see cref="RemoteBytes" />.
        /// </summary>
        public bool Complete => this.LocalBytes == this.RemoteBytes;

        /// <summary>
        /// Gets or sets the hash of this file
        /// </summary>
        public string Hash { get; set; }

        /// <summary>
        ///     Gets the value of <see cref="DownloadJob.CancellationToken" />.
        /// </summary>
        public bool Cancelled => this.Job?.CancellationToken.IsCancellationRequested == true;

        /// <summary>
        ///     Gets the value of <see cref="File" /> /
        ///     <see cref="DownloadFile.LocalName" />.
        /// </summary>
        public string LocalName => !this.File.LocalName.IsNullOrWhiteSpace()
            ? this.File?.LocalName?.AfterLast("/")
            : this.File?.RemotePath?.Split(
                      new[]
                      {
                          '\\',
                          '/'
                      }).
                  Last();

        /// <summary>
        ///     Gets the value of <see cref="DownloadJob.Config" /> / <see cref="DownloadConfiguration.DownloadJobID" />.
        /// </summary>
        public int? JobID => this.Job?.Config?.DownloadJobID;

        /// <summary>
        ///     Gets the Url from <see cref="DownloadFile.GetUrl" />.
        /// </summary>
        public string Url => this.File.GetUrl.Invoke();

        /// <summary>
        /// Null when the URL is not a valid absolute URI, instead of throwing.
        /// </summary>
        public Uri Uri => Uri.TryCreate(this.Url, UriKind.Absolute, out var uri) ? uri : null;

        ByteCounter Counter = new ByteCounter();

        /// <summary>
        ///     Increments the bytes in the <see cref="Counter" />.
        /// </summary>
        /// <param name="bytes">The count of bytes to be added.</param>
        /// <param name="downloaded">Increment the <see cref="DownloadedBytes" />?</param>
        /// <param name="ondisk">Increment the <see cref="LocalBytes" />?</param>
        public void IncrementBytes(int bytes, bool downloaded, bool ondisk) {
            this.Counter.IncrementBytes(bytes, downloaded, ondisk);
        }

        public event EventHandler PausedChanged;

        /// <summary>
        ///     Tells the downloader if it should pause reads for off disk data
        /// </summary>
        public bool Paused {
            get => !this._PausedTask.Task.IsCompleted;
            set {
                // Setting the current state again neither logs nor raises PausedChanged.
                if (value == this.Paused) {
                    return;
                }

                if (!value) {
                    // Completing the task releases every waiter in Pause.
                    this._PausedTask.TrySetResult(false);
                } else {
                    Log.Verbose($"{this.JobID}/{this.LocalName}: {(value ? "Paused" : "UnPaused")}");

                    var tcs = this._PausedTask;
                    var newTCS = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
                    // The swap only happens if no other thread replaced the source first.
                    var oldTCS = Interlocked.CompareExchange(ref this._PausedTask, newTCS, tcs);
                    if (!ReferenceEquals(tcs, oldTCS)) {
                        tcs.TrySetResult(false);
                    }
                }
                this.PausedChanged?.Invoke(this, new EventArgs());
            }
        }

        public async Task Pause() {
            // Loops because a pause can be set again after the awaited task completes; the 50 ms
            // delay keeps it from spinning on a completed task.
            while (this.Paused) {
                await this._PausedTask.Task;
                if (this.Paused) {
                    await Task.Delay(50);
                }
            }
        }

        public override string ToString() {
            return $"{this.LocalName} / ({this.LocalBytes}/{this.File?.FileSize}) / {this.Task?.Status}";
        }
    }
}
