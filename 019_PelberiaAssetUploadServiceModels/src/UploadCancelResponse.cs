/*
 * Returns the upload's status after a cancel request.
 */
namespace Pelberia.Asset.UploadService.Models
{
    public class UploadCancelResponse
    {
        public UploadStatus UploadStatus { get; set; }
    }
}
