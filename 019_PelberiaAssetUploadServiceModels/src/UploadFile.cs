/*
 * Tracks one file of an upload: its path, optional length and checksum, its status and the chunks
 * received for it.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Pelberia.Asset.UploadService.Models
{
    public class UploadFile
    {
        public string RelativeFilePath { get; set; }

        /// <summary>
        /// Range skips validation when Length is null; a value that is set must not be negative.
        /// </summary>
        [Range(0, long.MaxValue)]
        public long? Length { get; set; }

        public long? Crc { get; set; }

        public UploadStatus Status { get; set; }

        public List<UploadChunk> Chunks { get; set; }
    }
}
