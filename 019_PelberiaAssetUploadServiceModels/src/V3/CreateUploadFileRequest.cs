/*
 * Opens a file in a V3 upload, with an optional checksum and, for multipart files, an optional
 * part size.
 */
namespace Pelberia.Asset.UploadService.Models.V3
{
    public class CreateUploadFileRequest
    {
        public string RelativeFilePath { get; set; }

        public long Length { get; set; }

        public long? Crc { get; set; }

        public bool IsLive { get; set; }

        public bool Multipart { get; set; }

        public long? PartSize { get; set; }
    }
}
