/*
 * Announces a file within an upload with its total length and checksum.
 */
namespace Pelberia.Asset.UploadService.Models
{
    public class UploadFileRequest : UploadRequestBase
    {
        public long Length { get; set; }

        public long Crc { get; set; }
    }
}
