/*
 * Returns the id given to a newly started upload.
 */
namespace Pelberia.Asset.UploadService.Models
{
    public class UploadStartResponse
    {
        public string UploadId { get; set; }
    }
}
