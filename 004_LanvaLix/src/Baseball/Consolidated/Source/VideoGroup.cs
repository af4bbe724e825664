/*
 * Groups video tracks under one owner and data source, together with a camera-angle modifier.
 */
using System.Collections.Generic;

namespace LanvaLix.Baseball.Consolidated.Source
{
    public class VideoGroup
    {
        public OwnerRef Owner { get; set; }
        public Datasource Datasource { get; set; }
        public List<VideoTrack> VideoTracks { get; set; }
        public VideoCameraAngle VideoCameraAngleModifier { get; set; }
    }
}
