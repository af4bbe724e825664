/*
 * Carries only an upload's overall status, without any file or chunk detail.
 */
namespace Pelberia.Asset.UploadService.Models
{
    public class GetUploadStatusResponse
    {
        public UploadStatus Status { get; set; }
    }
}
