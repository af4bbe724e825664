/*
 * Describes one media segment. StartTime is stored beside Duration rather than computed here, and
 * a null Bitrate means none was set.
 */
using System;

namespace Pelberia.Media.Formats.HLS
{
    public class HLSMediaSegment
    {
        public string Uri { get; set; }
        public TimeSpan Duration { get; set; }
        public TimeSpan StartTime { get; set; }
        public int? Bitrate { get; set; }
        public string Title { get; set; }
        public bool IsDiscontinuity { get; set; }
    }
}
