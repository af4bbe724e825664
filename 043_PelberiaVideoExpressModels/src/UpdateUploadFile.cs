/*
 * Progress report for one upload file, including ActualSize, which UploadFile keeps beside its
 * declared FileSize.
 */
namespace Pelberia.Video.Express.Models
{
    public class UpdateUploadFile
    {
        public bool Complete { get; set; }
        public uint Percent { get; set; }
        public ulong ActualSize { get; set; }
        public double Bitrate { get; set; }
    }
}
