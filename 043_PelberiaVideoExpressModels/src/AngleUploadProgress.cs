/*
 * Holds the upload percentage for one angle and team, plus the source of that video; Game carries
 * a list of these.
 */
namespace Pelberia.Video.Express.Models
{
    public enum VideoSource
    {
        /// <summary>
        /// None is 0, so an entry whose VideoSource was never set reads as None.
        /// </summary>
        None,
        Upload,
        LinkedGame,
        LiveAWRE,
        LiveOther,
        TV
    }
    
    public class AngleUploadProgress
    {
        public uint AngleId { get; set; }
        public uint TeamId { get; set; }
        public int Percent { get; set; }
        public VideoSource VideoSource { get; set; }
    }
}
