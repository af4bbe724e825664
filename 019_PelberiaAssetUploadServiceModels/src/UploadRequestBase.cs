/*
 * Shared fields of per-file requests: the upload id, a relative file path of at least three
 * characters, and whether this file is the last.
 */
using System.ComponentModel.DataAnnotations;

namespace Pelberia.Asset.UploadService.Models
{
    public abstract class UploadRequestBase
    {
        [Required]
        public string UploadId { get; set; }

        [Required]
        [MinLength(3)]
        public string RelativeFilePath { get; set; }

        [Required]
        public bool IsFinalFile { get; set; }
    }
}
