namespace Pelberia.Editor.Infrastructure.SourceManager.Mvvm.ViewModel
{
    /// <summary>
    /// Defines the status of a local asset.
    /// </summary>
    public enum LocalAssetStatus
    {
        /// <summary>
        /// That the local asset is not available.
        /// </summary>
        NotAvailable,

        /// <summary>
        /// That some of the local asset is available.
        /// </summary>
        Partial,

        /// <summary>
        /// That some of the local asset is available from cache (and not a local file).
        /// </summary>
        PartialCache,

        /// <summary>
        /// That the local asset is complete.
        /// </summary>
        Complete,

        /// <summary>
        /// That the local asset is complete in cache.
        /// </summary>
        CompleteCache,

        /// <summary>
        /// That the local file is an unedited source file in the original video format.
        /// </summary>
        OriginalVideo,
        /// <summary>
        /// That the local asset is being imported (converted) from its original video.
        /// </summary>
        Importing,
        /// <summary>
        /// Another name of OriginalVideo.
        /// </summary>
        Original = OriginalVideo
    }
}
