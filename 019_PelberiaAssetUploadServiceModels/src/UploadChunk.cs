/*
 * Describes one byte range of a file: its start, its length, its checksum and its status.
 */
using System.ComponentModel.DataAnnotations;

namespace Pelberia.Asset.UploadService.Models
{
    public class UploadChunk
    {
        /// <summary>
        /// Required never fails on a non-nullable long, so only Range checks anything here:
        /// negative values are rejected and zero passes.
        /// </summary>
        [Required]
        [Range(0, long.MaxValue)]
        public long Offset { get; set; }

        [Required]
        [Range(0, long.MaxValue)]
        public long ByteLength { get; set; }

        [Required]
        public long Crc { get; set; }

        public UploadStatus Status { get; set; }
    }
}
