/*
 * One video track: a list of segments, a camera angle and a separate angle reference; nothing here
 * keeps the enum and the reference in sync.
 */
using System.Collections.Generic;
using LanvaLix.Baseball.Consolidated.Source;

namespace Pelberia.Baseball.DataContracts.Source
{
    public class VideoTrack
    {
        public List<VideoTrackSegment> Segments {
            get;
            set;
        }

        public VideoCameraAngle VideoCameraAngle {
            get;
            set;
        }

        public BasicMonikerRef AngleRef {
            get;
            set;
        }
    }
}
