/*
 * Binds one angle to the list of video sources available for it.
 */
using System.Collections.Generic;

namespace LanvaLix.Assets
{
    public class VideoAngle
    {
        public BasicMonikerRef Angle { get; set; }
        public List<VideoSource> VideoSources { get; set; }
    }
}
