/*
 * Reports the status of the upload, of the file and of the chunk after one chunk is received.
 */
namespace Pelberia.Asset.UploadService.Models
{
    public class UploadChunkResponse
    {
        public UploadStatus UploadStatus { get; set; }

        public UploadStatus FileStatus { get; set; }

        public UploadStatus ChunkStatus { get; set; }
    }
}
