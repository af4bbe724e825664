/*
 * Opens one part of a file with its byte offset, length and checksum.
 */
namespace Pelberia.Asset.UploadService.Models.V3
{
    public class CreateUploadFilePartRequest
    {
        public long Offset { get; set; }

        public long Length { get; set; }

        public long Crc { get; set; }
    }
}
