using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Asset.UploadService.Client
{
    /// <summary>
    /// The order of members fixes the numeric values, with Paused being 0 and the default;
    /// reordering changes any stored or compared integer values.
    /// </summary>
    public enum AssetUploadStatus
    {
        /// <summary>
        /// Upload is paused
        /// </summary>
        Paused,

        /// <summary>
        /// Upload is beeing processed in backround
        /// </summary>
        Started,

        /// <summary>
        /// Upload is completed
        /// </summary>
        Completed,

        /// <summary>
        /// Upload is stopped
        /// </summary>
        Stopped,

        /// <summary>
        /// Upload is cancelled
        /// </summary>
        Cancelled,

        /// <summary>
        /// Upload is faild
        /// </summary>
        Failed,

        /// <summary>
        /// Upload is disposed
        /// </summary>
        Disposed,
    }

    /// <summary>
    /// This is a collection of files that are uploaded the upload service as a single unit.<br/>
    /// You can start, stop, pause, dispose uploads.<br/>
    /// </summary>
    public interface IAssetUpload : IDisposable
    {
        /// <summary>
        /// Unique Id of the upload
        /// </summary>
        string Id { get; }

        /// <summary>
        /// The definition that you have passed while creating/adding the upload
        /// </summary>
        AssetUploadDefinition Definition { get; }

        /// <summary>
        /// Status of upload
        /// </summary>
        AssetUploadStatus Status { get; }

        /// <summary>
        /// True if upload status is <see cref="AssetUploadStatus.Paused"/>
        /// </summary>
        bool IsPaused { get; }

        /// <summary>
        /// True if upload status is <see cref="AssetUploadStatus.Started"/>
        /// </summary>
        bool IsStarted { get; }

        /// <summary>
        /// True if upload status is <see cref="AssetUploadStatus.Stopped"/>
        /// </summary>
        bool IsStopped { get; }

        /// <summary>
        /// True if upload status is <see cref="AssetUploadStatus.Completed"/>
        /// </summary>
        bool IsCompleted { get; }

        /// <summary>
        /// True if upload status is <see cref="AssetUploadStatus.Cancelled"/>
        /// </summary>
        bool IsCancelled { get; }

        /// <summary>
        /// True if upload status is <see cref="AssetUploadStatus.Disposed"/>
        /// </summary>
        bool IsDisposed { get; }

        /// <summary>
        /// True if it's a live upload
        /// </summary>
        bool IsLive { get; }

        /// <summary>
        /// This task completes when upload is finished. It Throws exception if upload is faild. If it is cancelled by <see cref="Cancel"/> method it completes without error.
        /// </summary>
        Task Completed { get; }


        /// <summary>
        /// Estimation of total bytes
        /// </summary>
        long TotalBytes { get; }

        /// <summary>
        /// Uploaded bytes of all files
        /// </summary>
        long UploadedBytes { get; }

        /// <summary>
        /// Progress ratio (UploadedBytes / TotalBytes)
        /// </summary>
        double Progress { get; }

        /// <summary>
        /// Same as <see cref="Progress"/> but mutiplied by 100
        /// </summary>
        int ProgressPercent { get; }

        /// <summary>
        /// Number of files that are waiting to be uploaded
        /// </summary>
        int FileQueueCount { get; }

        /// <summary>
        /// Current upload speed (Mbps)
        /// </summary>
        double UploadSpeedMbps { get; }

        /// <summary>
        /// Average session upload speed (Mbps)
        /// </summary>
        double SessionUploadSpeedMbps { get; }

        /// <summary>
        /// This event raises when the upload status is changed.
        /// </summary>
        event Action<StatusChangedEventArgs> StatusChanged;

        /// <summary>
        /// This event raises when upload progress is changed.
        /// </summary>
        event Action<ProgressChangedEventArgs> ProgressChanged;

        /// <summary>
        /// This event raises when a file is added to the files collection.
        /// </summary>
        event Action<FileAddedEventArgs> FileAdded;

        /// <summary>
        /// This event raises when a file upload is started.
        /// </summary>
        event Action<FileUploadStartedEventArgs> FileUploadStarted;

        /// <summary>
        /// This event raises when a file upload progress is changed.
        /// </summary>
        event Action<FileUploadProgressChangedEventArgs> FileUploadProgressChanged;

        /// <summary>
        /// This event raises when a file upload is completed.
        /// </summary>
        event Action<FileUploadedCompletedEventArgs> FileUploadCompleted;

        /// <summary>
        /// This event raises when upload speed changes
        /// </summary>
        event Action<UploadSpeedChangedEventArgs> UploadSpeedChanged;

        /// <summary>
        /// This event raises when a background exception is occured while the upload is in progress. 
        /// You must listen to this event only for reporting error to the user,
        /// because all exceptions including connection errors are handled inside the package and it will retry on background automatically.
        /// </summary>
        event Action<Exception> Error;

        /// <summary>
        /// Starts background processor for uploading
        /// </summary>
        void Start();

        /// <summary>
        /// Pause background processor .
        /// </summary>
        void Pause(bool cancelInProgressTasks = false);

        /// <summary>
        /// Stop background processor and cancel all in progress tasks
        /// </summary>
        void Stop();

        /// <summary>
        /// Cancel the upload. Will call the service with cancellation request. All the files will be unusable.
        /// </summary>
        Task Cancel(CancellationToken cancellationToken);

        /// <summary>
        /// Notifies the upload service that all files are uploaded and can be used in AMS.<br/>
        /// <b>Warning:</b><br/>
        /// Don't call this method before uploading all files (i.e. <see cref="AssetUploadStatus.Completed"/>), unless your upload service usage pattern is Live.
        /// </summary>
        void CompleteLiveUpload();

        /// <summary>
        /// for internal usage!
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        Task<bool> TryAdvance(CancellationToken cancellationToken);
    }
}
