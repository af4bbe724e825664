using Pelberia.Data.Entities;

namespace LanvaLix.Local
{
    /// <summary>
	/// An entry in the downloads table denoting the state of each file/content to be downloaded.
    /// The entry must contain ALL information necessary to enable downloading retries from atleast
    /// the last available lossless moment in the download.
	/// </summary>
    public sealed class FileDownloadEntry : BaseDataEntity
    {
        /// <summary>
        /// The record key; Id returns it, so every entry needs a unique download id.
        /// </summary>
        public string? DownloadId { get; set; }

        public string? GameId { get; set; }

        /// <summary>
        /// Gets or sets the asset id.  The asset id relates the download entry to an asset in the 
        /// sense that this download entry was created by, pointing to, a downloadable file that 
        /// is already part of the parent game asset tracking. Therefore, all game assets containing 
        /// downloadable files, will be tracked BOTH in their particular game asset table AND additionally 
        /// they will be tracked in the FileDownloadEntry table as well, with all the information
        /// necessary to restart the download operation at any time.
        /// </summary>
        /// <value>The asset id.</value>
        public string? AssetId { get; set; }

        public string? FileId { get; set; }

        /// <summary>
        /// The URI, folder path and progress together let a download restart after the app closes,
        /// without reading the asset tables.
        /// </summary>
        public string? DownloadUri { get; set; }

        /// <summary>
        /// The status and completed flag are stored separately and are not kept in sync here.
        /// </summary>
        public int DownloadStatus { get; set; }

        public float DownloadProgress { get; set; }

        public bool DownloadCompleted { get; set; }

        public string? OutputFolderPath { get; set; }

        public override string? Id => DownloadId;

        public override string GetDescriptor() => $"DownloadId:'{DownloadId}' FileId:'{FileId}'";
    }
}
