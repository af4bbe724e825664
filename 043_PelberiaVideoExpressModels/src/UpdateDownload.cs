/*
 * Progress report for a download job: percent done, a success flag and the bitrate.
 */
namespace Pelberia.Video.Express.Models
{
    public class UpdateDownload
    {
        public int JobProgressPercent { get; set; }
        public bool JobSuccess { get; set; }
        public double Bitrate { get; set; }
    }
}
