using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

namespace LanvaLix.Baseball.Consolidated.Source
{
    public class VideoVariant
    {
        /// <summary>
        /// Bitrate of this video variant (bits per second)
        /// </summary>
        public int AvgBitRate { get; set; }

        /// <summary>
        /// Relative path of the endpoint to get the video from
        /// </summary>
        public string EndpointRelativePath { get; set; }

        /// <summary>
        /// Video quality (qualitative classifier)
        /// </summary>
        public VideoQuality VideoQuality { get; set; }

        /// <summary>
        /// Pixel size of this variant.
        /// </summary>
        public VideoResolution Resolution { get; set; }
    }
}
