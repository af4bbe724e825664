/*
 * Reports a status change for a download job, with an optional video status, upload job and
 * destination.
 */
namespace Pelberia.Video.Express.Models
{
    public class DownloadStatusUpdate
    {
        public uint DownloadJobId { get; set; }
        /// <summary>
        /// Null means no status supplied, which is distinct from Unknown (0).
        /// </summary>
        public GameVideoStatus? GameVideoStatus { get; set; }
        public uint? UploadJobId { get; set; }
        public string Destination { get; set; }
    }
}
