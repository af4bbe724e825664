/*
 * Completes a file by passing the checksum of the whole file.
 */
namespace Pelberia.Asset.UploadService.Models.V3
{
    public class CompleteUploadFileRequest
    {
        public long Crc { get; set; }
    }
}
