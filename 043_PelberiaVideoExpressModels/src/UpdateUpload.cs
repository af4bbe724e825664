/*
 * Progress report for a whole upload, keyed by the string UploadId and not by a numeric id.
 */
namespace Pelberia.Video.Express.Models
{
    public class UpdateUpload
    {
        public string UploadId { get; set; }
        public bool Complete { get; set; }
        public uint Percent { get; set; }
        public double Bitrate { get; set; }
    }
}
