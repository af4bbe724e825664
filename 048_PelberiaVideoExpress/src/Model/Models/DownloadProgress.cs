namespace Pelberia.VideoExpress.Model.Models {
    /// <summary>
    ///     Simple nonactive container that takes a snapshot of downloading progress without affecting it.
    /// </summary>
    public class DownloadProgress {
        /// <summary>
        ///     Gets or sets the DownloadJobID this is associated with.
        /// </summary>
        public int DownloadJobID { get; set; }

        /// <summary>
        ///     Gets or sets the total completed bytes that have been downloaded from all files in this job.
        /// </summary>
        public long CompletedBytes { get; set; }

        /// <summary>
        ///     Gets or sets the total bytes that will be downloaded for all files in this job.
        /// </summary>
        public long TotalBytes { get; set; }

        /// <summary>
        ///     Gets or sets the current calculated download speed for this job.
        /// </summary>
        public double? Mbps { get; set; }

        /// <summary>
        ///     Gets the PercentComplete based on <see cref="CompletedBytes" /> and <see cref="TotalBytes" />.
        /// </summary>
        public double PercentComplete => this.TotalBytes == 0 ? 0.0 : 100.0 * ((double)this.CompletedBytes / this.TotalBytes);
    }
}
