/*
 * A video track: an offset in milliseconds, its segments, and the camera angle as both an enum
 * value and a reference.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace LanvaLix.Baseball.Consolidated.Source
{
    public class VideoTrack
    {
        public int TrackOffsetMillis { get; set; }
        public List<VideoTrackSegment> Segments { get; set; }
        public VideoCameraAngle VideoCameraAngle { get; set; }
        public BasicMonikerRef AngleRef { get; set; }
    }
}
