namespace Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Model
{
    /// <summary>
    /// Defines the processing state of an asset.
    /// </summary>
    public enum AssetProcessingState
    {
        /// <summary>
        /// There is no processing of the asset.
        /// </summary>
        None = 0,

        /// <summary>
        /// There was en error processing the asset.
        /// </summary>
        Error = 1,

        /// <summary>
        /// The asset is currently resolving and creating local file.
        /// </summary>
        Resolving = 2,

        /// <summary>
        /// The asset is currently downloading from a remote location.
        /// </summary>
        Downloading = 4,

        /// <summary>
        /// The asset is currently uploading to a remote location.
        /// </summary>
        Uploading = 5,

        /// <summary>
        /// The asset is currently being deleted.
        /// </summary>
        Deleting = 6,

        /// <summary>
        /// The state when asset file has been transferred completely to a local file from a source file.
        /// </summary>
        Saving = 3,

        /// <summary>
        /// The asset is currently enqueued for download.
        /// </summary>
        ScheduledDownload = 7,

        /// <summary>
        /// The asset is currently enqueued for upload.
        /// </summary>
        ScheduledUpload = 8,

        /// <summary>
        /// The asset is currently enqueued for resolving and creating local file.
        /// </summary>
        ScheduledResolving = 9,

        /// <summary>
        /// The asset is the local file enqueued for being imported into e.g. iMovie.
        /// </summary>
        ScheduledImport = 10,

        /// <summary>
        /// The asset is the local file being imported into e.g. iMovie.
        /// </summary>
        Importing = 11,

        LiveStream = 12,
    }
}
