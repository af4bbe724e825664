namespace LanvaLix.Encode
{
    /// <summary>
    /// Links an input segment to its upload file and upload job.
    /// </summary>
    public class UploadFileContext
    {
        /// <summary>
        /// Position of this file within the segmented input.
        /// </summary>
        public int SegmentNumber { get; set; }

        /// <summary>
        /// Identification of the upload file element
        /// </summary>
        public uint UploadFileId { get; set; }

        /// <summary>
        /// Identification of the upload job
        /// </summary>
        public uint UploadJobId { get; set; }
    }
}
