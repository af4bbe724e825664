/*
 * One part of a file: its status, byte offset and length, checksum, and the S3PartEtag that
 * CompleteUploadFilePartRequest also carries.
 */
namespace Pelberia.Asset.UploadService.Models.V3
{
    public class UploadFilePart
    {

        public string Id { get; set; }
        
        public UploadStatus Status { get; set; }

        public long Offset { get; set; }

        public long Length { get; set; }

        public long Crc { get; set; }

        public string S3PartEtag { get; set; }
    }
}
