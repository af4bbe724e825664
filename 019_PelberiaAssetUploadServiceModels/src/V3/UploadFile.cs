/*
 * One file of a V3 upload: its path, length, checksum, status and live flag and, for multipart
 * files, the S3UploadId, the S3PartSize and the list of parts.
 */
using System.Collections.Generic;

namespace Pelberia.Asset.UploadService.Models.V3
{
    public class UploadFile
    {
        public string Id { get; set; }

        public string RelativeFilePath { get; set; }

        public long Length { get; set; }

        public long Crc { get; set; }

        public UploadStatus Status { get; set; }

        public bool IsLive { get; set; }

        public bool Multipart { get; set; }

        public string S3UploadId { get; set; }

        public long? S3PartSize { get; set; }

        public List<UploadFilePart> Parts { get; set; }
    }
}
