/*
 * Carries one upload's id, source, destination, overall status and its file records, each of which
 * lists its own chunks.
 */
using System.Collections.Generic;

namespace Pelberia.Asset.UploadService.Models
{
    public class GetUploadResponse
    {
        public string UploadId { get; set; }
        public string Source { get; set; }
        public string Destination { get; set; }
        public UploadStatus Status { get; set; }
        public List<UploadFile> Files { get; set; }
    }
}
