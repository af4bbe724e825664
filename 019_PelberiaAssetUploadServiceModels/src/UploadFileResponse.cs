/*
 * Reports the upload and file status after a file request.
 */
namespace Pelberia.Asset.UploadService.Models
{
    public class UploadFileResponse
    {
        public UploadStatus UploadStatus { get; set; }
        public UploadStatus FileStatus { get; set; }
    }
}
