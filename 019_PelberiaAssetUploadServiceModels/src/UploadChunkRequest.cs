/*
 * Request to send one chunk of a file within an upload, giving the chunk's position, size and
 * checksum and whether it ends the file.
 */
using System.ComponentModel.DataAnnotations;

namespace Pelberia.Asset.UploadService.Models
{
    public class UploadChunkRequest : UploadRequestBase
    {
        /// <summary>
        /// Nullable, so the whole-file length and checksum may be left out of a chunk request.
        /// </summary>
        public long? FileLength { get; set; }

        public long? FileCrc { get; set; }

        [Required]
        public long Offset { get; set; }

        [Required]
        public long ChunkLength { get; set; }

        [Required]
        public long ChunkCrc { get; set; }

        /// <summary>
        /// Required cannot tell false from unset, so an omitted flag reads as not final.
        /// </summary>
        [Required]
        public bool IsFinalChunk { get; set; }
    }
}
