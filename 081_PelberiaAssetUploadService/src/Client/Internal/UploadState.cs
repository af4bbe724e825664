namespace Pelberia.Asset.UploadService.Client.Internal
{
    /// <summary>
    /// Lifecycle of a single file: a file is queued, then in progress, then finished, in that
    /// order.
    /// </summary>
    internal enum UploadState
    {
        /// <summary>
        /// Upload is waiting to be started
        /// </summary>
        Queued,

        /// <summary>
        /// Upload is in progress
        /// </summary>
        InProgress,

        /// <summary>
        /// Upload is finished
        /// </summary>
        Finished,
    }
}
